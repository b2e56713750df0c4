using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// HART over a serial port: a Bell 202 modem (ConnectionType.BEL202) or an RS-485 line
    /// (ConnectionType.RS485). Settings from the connection properties: PORT, BAUDRATE (1200),
    /// PARITY (Odd), STOP_BITS (1) and TOGGLES_RTS (the modem sends while RTS is raised).
    /// Frames are built and checked with HartFrame. A device is addressed by its polling address
    /// (short frame) until its command 0 reply gives its unique identifier; from then on it is
    /// addressed by that long address, command 0 itself always going short.
    /// </summary>
    public class HartSerialChannel : HartChannel
    {
        private const int DefaultPreambles = 5;
        private const int BitsPerCharacter = 11;

        private readonly Dictionary<int, byte[]> _UniqueIdentifiers = new Dictionary<int, byte[]>();
        private SerialPort _Port;
        private Stream _Stream;
        private bool _TogglesRts;
        private int _ReplyTimeout;
        private int _CharacterMicroseconds;

        public HartSerialChannel(ILogger logger)
            : base(logger)
        {
        }

        protected int BaudRate
        {
            get
            {
                string baudRate = ConnectionProperties.GetFailSafeString(ConnectionParams.BAUD_RATE);
                return string.IsNullOrEmpty(baudRate) ? 1200 : Convert.ToInt32(baudRate);
            }
        }

        public override void Initialize(NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(connectionProperties, "connectionProperties");
            base.Initialize(connectionProperties);

            string togglesRts = connectionProperties.GetFailSafeString(ConnectionParams.TOGGLES_RTS);
            _TogglesRts = togglesRts == "1" || string.Equals(togglesRts, "true", StringComparison.OrdinalIgnoreCase);

            // A reply must start within about 41 character times (slave turnaround plus the
            // secondary master's wait), and no less than half a second.
            _CharacterMicroseconds = BitsPerCharacter * 1000000 / BaudRate;
            _ReplyTimeout = Math.Max(500, 41 * _CharacterMicroseconds / 1000);
        }

        /// <summary>
        /// Opens the port; the channel reports Bad when it cannot be had.
        /// </summary>
        public override StatusCode Connect(out DiagnosticInfo diagnosticInfo)
        {
            try
            {
                EnsureOpen();
                diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
                return StatusCode.Good;
            }
            catch (Exception ex)
            {
                _Log.Exception("HartSerialChannel::Connect: cannot open " + ConnectionProperties.GetFailSafeString(ConnectionParams.PORT), ex);
                diagnosticInfo = new DiagnosticInfo(StatusCode.Bad, ex.Message);
                return StatusCode.Bad;
            }
        }

        /// <summary>
        /// Opens the serial port and returns the stream the frames go over.
        /// </summary>
        protected virtual Stream OpenStream()
        {
            StopBits stopBits = ConnectionProperties.GetFailSafeString(ConnectionParams.STOP_BITS) == "2" ? StopBits.Two : StopBits.One;
            Parity parity = Parity.Odd;
            string parityText = ConnectionProperties.GetFailSafeString(ConnectionParams.PARITY);
            if (!string.IsNullOrEmpty(parityText))
            {
                parity = (Parity)Enum.Parse(typeof(Parity), parityText, true);
            }

            _Port = new SerialPort(ConnectionProperties.GetFailSafeString(ConnectionParams.PORT), BaudRate, parity, 8, stopBits);
            _Port.Handshake = Handshake.None;
            _Port.ReadTimeout = _ReplyTimeout;
            _Port.WriteTimeout = _ReplyTimeout;
            _Port.Open();
            return _Port.BaseStream;
        }

        protected virtual void CloseStream()
        {
            if (_Stream != null)
            {
                _Stream.Dispose();
                _Stream = null;
            }
            if (_Port != null)
            {
                _Port.Close();
                _Port = null;
            }
        }

        private void EnsureOpen()
        {
            lock (_UniqueIdentifiers)
            {
                if (_Stream == null)
                {
                    _Stream = OpenStream();
                    _Stream.ReadTimeout = _ReplyTimeout;
                }
            }
        }

        protected override void OnStopped()
        {
            lock (_UniqueIdentifiers)
            {
                CloseStream();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                OnStopped();
            }
        }

        protected override byte[] Transact(IHartDataSource dataSource, byte command, byte[] data, int attempts, out string error)
        {
            error = null;
            EnsureOpen();

            int pollingAddress = GetPollingAddress(dataSource);
            HartMasterType masterType = GetMasterType(dataSource);
            byte[] uniqueIdentifier = null;
            if (command != 0)
            {
                _UniqueIdentifiers.TryGetValue(pollingAddress, out uniqueIdentifier);
            }

            HartFrame request = new HartFrame(uniqueIdentifier != null ? HartFrameType.Long : HartFrameType.Short);
            request.Delimiter = (uniqueIdentifier != null) ? HartDelimiter.MasterToSlaveLong : HartDelimiter.MasterToSlave;
            request.PreampleCount = DefaultPreambles;
            request.MasterType = masterType;
            request.PollingAddress = (byte)pollingAddress;
            if (uniqueIdentifier != null)
            {
                request.ManufactureID = (byte)(uniqueIdentifier[0] & 0x3F);
                request.DeviceTypeCode = uniqueIdentifier[1];
                request.DeviceID = (uniqueIdentifier[2] << 16) | (uniqueIdentifier[3] << 8) | uniqueIdentifier[4];
            }
            request.Command = command;
            request.Data = data;
            long expectedAddress = (uniqueIdentifier != null)
                ? ((long)(uniqueIdentifier[0] & 0x3F) << 32) | ((long)uniqueIdentifier[1] << 24) | (long)request.DeviceID
                : pollingAddress;
            byte[] frame = request.Pack(masterType);

            for (int attempt = 0; attempt < attempts; attempt++)
            {
                Send(frame);
                HartFrame reply = Receive(command, uniqueIdentifier != null, expectedAddress, out error);
                if (reply == null)
                {
                    continue;
                }

                if (command == 0 && reply.Data != null && reply.Data.Length >= 14 && reply.Data[0] == 0)
                {
                    // Command 0 reply: 254, manufacturer id, device type, ..., device id in bytes 9-11
                    // (after the two status bytes).
                    _UniqueIdentifiers[pollingAddress] = new byte[] { reply.Data[3], reply.Data[4], reply.Data[11], reply.Data[12], reply.Data[13] };
                }
                return reply.Data ?? new byte[0];
            }
            return null;
        }

        private void Send(byte[] frame)
        {
            if (_TogglesRts && _Port != null)
            {
                _Port.RtsEnable = true;
            }

            _Stream.Write(frame, 0, frame.Length);
            _Stream.Flush();

            if (_TogglesRts && _Port != null)
            {
                // RTS drops once the last character has left the port.
                while (_Port.BytesToWrite > 0)
                {
                    Thread.Sleep(1);
                }
                Thread.Sleep(Math.Max(1, _CharacterMicroseconds / 1000));
                _Port.RtsEnable = false;
            }
        }

        /// <summary>
        /// Reads until a slave-to-master frame for this command and address comes, skipping
        /// preambles, burst frames and frames for other devices. Returns null on timeout or on a
        /// check byte error.
        /// </summary>
        private HartFrame Receive(byte command, bool longAddress, long expectedAddress, out string error)
        {
            error = null;
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[256];
            while (true)
            {
                int read;
                try
                {
                    read = _Stream.Read(chunk, 0, chunk.Length);
                }
                catch (TimeoutException)
                {
                    error = "No response from the HART device";
                    return null;
                }
                if (read <= 0)
                {
                    error = "The HART line is closed";
                    return null;
                }
                for (int i = 0; i < read; i++)
                {
                    buffer.Add(chunk[i]);
                }

                int frameLength;
                int start = FindFrame(buffer, out frameLength);
                if (start < 0)
                {
                    continue;
                }

                byte[] frameBytes = buffer.GetRange(start, frameLength).ToArray();
                buffer.RemoveRange(0, start + frameLength);

                HartFrame reply = new HartFrame();
                reply.Unpack(frameBytes);
                if (reply.CheckSumError)
                {
                    error = "HART reply with check byte error";
                    return null;
                }

                bool isReply = reply.Delimiter == (longAddress ? HartDelimiter.SlaveToMasterLong : HartDelimiter.SlaveToMaster);
                long mask = longAddress ? 0x3FFFFFFFFF : 0x3F;
                if (isReply && reply.Command == command && (reply.Address & mask) == expectedAddress)
                {
                    return reply;
                }
            }
        }

        /// <summary>
        /// Finds the first whole frame in the buffer: start at a delimiter after the preambles,
        /// length from the address size and byte count. Returns -1 while it is incomplete.
        /// </summary>
        private static int FindFrame(List<byte> buffer, out int frameLength)
        {
            frameLength = 0;
            // Preambles (0xFF) and line noise before a delimiter are skipped.
            int start = 0;
            while (start < buffer.Count && !IsDelimiter(buffer[start]))
            {
                start++;
            }
            if (start >= buffer.Count)
            {
                return -1;
            }

            int addressLength = ((buffer[start] & (byte)HartDelimiter.LongFrameMask) != 0)
                ? HartConstant._LONG_ADDRESS_LENGTH : HartConstant._SHORT_ADDRESS_LENGTH;
            int header = HartConstant._DELIMITER_LENGTH + addressLength + HartConstant._COMMAND_LENGTH + HartConstant._BYTE_COUNTE_LENGTH;
            if (buffer.Count - start < header)
            {
                return -1;
            }

            frameLength = header + buffer[start + header - 1] + HartConstant._CHECKSUM_LENGTH;
            return (buffer.Count - start < frameLength) ? -1 : start;
        }

        private static bool IsDelimiter(byte value)
        {
            HartDelimiter delimiter = (HartDelimiter)value;
            return delimiter == HartDelimiter.BurstFrame || delimiter == HartDelimiter.MasterToSlave || delimiter == HartDelimiter.SlaveToMaster ||
                   delimiter == HartDelimiter.BurstFrameLong || delimiter == HartDelimiter.MasterToSlaveLong || delimiter == HartDelimiter.SlaveToMasterLong;
        }
    }
}
