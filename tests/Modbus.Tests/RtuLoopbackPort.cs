using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using SOLRELIO.Modbus;

namespace Modbus.Tests
{
    /// <summary>
    /// Test double for the serial line of an RTU channel (the Win32 port can't open here): each
    /// RTU request written to it goes to the Modbus TCP slave stand-in as a TCP request, and the
    /// answer comes back as an RTU frame with its CRC, or with a spoiled CRC when CorruptCrc is set.
    /// </summary>
    internal sealed class RtuLoopbackPort : ISerialPort, IDisposable
    {
        private readonly TcpClient _Client;
        private readonly Queue<byte> _Received = new Queue<byte>();

        public RtuLoopbackPort(string host, int port)
        {
            _Client = new TcpClient(host, port);
        }

        public bool CorruptCrc { get; set; }

        public string FileName { get { return "loopback"; } }

        public void Write(byte[] buffer, int offset, int count)
        {
            // RTU request: slave address, PDU, CRC (2 bytes).
            int pduLength = count - 3;
            var request = new byte[7 + pduLength];
            request[5] = (byte)(pduLength + 1);
            request[6] = buffer[offset];
            Array.Copy(buffer, offset + 1, request, 7, pduLength);
            Stream stream = _Client.GetStream();
            stream.Write(request, 0, request.Length);

            var header = ReadExactly(stream, 7);
            var reply = new byte[header[5]];
            reply[0] = header[6];
            Array.Copy(ReadExactly(stream, reply.Length - 1), 0, reply, 1, reply.Length - 1);
            int crc = ModbusHelper.ModbusComputeRTUCRC(reply, 0, reply.Length);
            lock (_Received)
            {
                foreach (byte b in reply)
                    _Received.Enqueue(b);
                _Received.Enqueue((byte)(crc >> 8));
                _Received.Enqueue((byte)(CorruptCrc ? ~crc : crc));
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            for (int read = 0; read < count; )
                read += stream.Read(data, read, count - read);
            return data;
        }

        public int ReadBufferQueueLength()
        {
            lock (_Received) return _Received.Count;
        }

        public int Read(byte[] buffer, int index, int count)
        {
            lock (_Received)
            {
                int n = 0;
                for (; n < count && _Received.Count > 0; n++)
                    buffer[index + n] = _Received.Dequeue();
                return n;
            }
        }

        public void Close() { _Client.Close(); }

        public void Dispose() { Close(); }

        public bool BeginCommStateUpdate() { return true; }
        public bool CompleteCommStateUpdate() { return true; }
        public uint BaudRate { get; set; }
        public bool Binary { get; set; }
        public bool ParityCheck { get; set; }
        public bool Null { get; set; }
        public byte RtsControl { get; set; }
        public byte DtrControl { get; set; }
        public byte ByteSize { get; set; }
        public byte Parity { get; set; }
        public byte StopBits { get; set; }
        public bool Dtr { set { } }
        public bool Rts { set { } }
        public void SetReadIntervalTimeout(uint readIntervalTimeout) { }
    }
}
