// Stands in for a Modbus TCP slave device (a flow/density transmitter's Modbus TCP port), bound to
// 127.0.0.1 only. It holds coils, discrete inputs, holding registers and input registers in plain
// tables, answers reads from them and keeps what is written. Frames follow Modbus TCP: a 7-byte MBAP
// header (transaction id, protocol 0, length = unit id + PDU bytes, unit id), then the PDU.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns.Modbus
{
    public sealed class ModbusTcpSlave : IDisposable
    {
        private const byte IllegalFunction = 1;
        private const byte IllegalDataAddress = 2;
        private const byte IllegalDataValue = 3;

        private readonly object _Lock = new object();
        private readonly bool[] _Coils;
        private readonly bool[] _DiscreteInputs;
        private readonly ushort[] _HoldingRegisters;
        private readonly ushort[] _InputRegisters;
        private readonly HashSet<byte> _SilentUnits = new HashSet<byte>();
        private readonly List<TcpClient> _Clients = new List<TcpClient>();
        private readonly int _RequestedPort;
        private TcpListener _Listener;
        private Thread _AcceptThread;
        private volatile bool _Running;
        private volatile bool _SilenceAll;

        public ModbusTcpSlave(ModbusTcpSlaveSettings settings)
        {
            if (settings == null)
                settings = new ModbusTcpSlaveSettings();
            _RequestedPort = settings.Port;
            _Coils = new bool[settings.CoilCount];
            _DiscreteInputs = new bool[settings.DiscreteInputCount];
            _HoldingRegisters = new ushort[settings.HoldingRegisterCount];
            _InputRegisters = new ushort[settings.InputRegisterCount];
        }

        /// <summary>The port the slave listens on (the picked one when the setting was 0); 0 before Start.</summary>
        public int Port { get; private set; }

        /// <summary>When true, every request is read and dropped without an answer (the master times out).</summary>
        public bool SilenceAll
        {
            get { return _SilenceAll; }
            set { _SilenceAll = value; }
        }

        /// <summary>Requests for this unit id are read and dropped without an answer.</summary>
        public void SilenceUnit(byte unitId)
        {
            lock (_Lock) _SilentUnits.Add(unitId);
        }

        /// <summary>Requests for this unit id are answered again.</summary>
        public void AnswerUnit(byte unitId)
        {
            lock (_Lock) _SilentUnits.Remove(unitId);
        }

        public int Start()
        {
            _Listener = new TcpListener(IPAddress.Loopback, _RequestedPort);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _Running = true;
            _AcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "ModbusTcpSlave accept" };
            _AcceptThread.Start();
            return Port;
        }

        public void Stop()
        {
            _Running = false;
            if (_Listener != null)
                _Listener.Stop();
            lock (_Clients)
            {
                foreach (var client in _Clients)
                    client.Close();
                _Clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        #region Table access for tests

        public void SetCoils(int address, params bool[] values) { SetBits(_Coils, address, values); }

        public bool[] GetCoils(int address, int count) { return GetBits(_Coils, address, count); }

        public void SetDiscreteInputs(int address, params bool[] values) { SetBits(_DiscreteInputs, address, values); }

        public bool[] GetDiscreteInputs(int address, int count) { return GetBits(_DiscreteInputs, address, count); }

        public void SetHoldingRegisters(int address, params ushort[] values) { SetWords(_HoldingRegisters, address, values); }

        public ushort[] GetHoldingRegisters(int address, int count) { return GetWords(_HoldingRegisters, address, count); }

        public void SetInputRegisters(int address, params ushort[] values) { SetWords(_InputRegisters, address, values); }

        public ushort[] GetInputRegisters(int address, int count) { return GetWords(_InputRegisters, address, count); }

        private void SetBits(bool[] table, int address, bool[] values)
        {
            lock (_Lock) Array.Copy(values, 0, table, address, values.Length);
        }

        private bool[] GetBits(bool[] table, int address, int count)
        {
            var result = new bool[count];
            lock (_Lock) Array.Copy(table, address, result, 0, count);
            return result;
        }

        private void SetWords(ushort[] table, int address, ushort[] values)
        {
            lock (_Lock) Array.Copy(values, 0, table, address, values.Length);
        }

        private ushort[] GetWords(ushort[] table, int address, int count)
        {
            var result = new ushort[count];
            lock (_Lock) Array.Copy(table, address, result, 0, count);
            return result;
        }

        #endregion

        #region Transport

        private void AcceptLoop()
        {
            while (_Running)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                client.NoDelay = true;
                lock (_Clients) _Clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "ModbusTcpSlave client" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var header = new byte[7];
                while (_Running)
                {
                    if (!ReadExactly(stream, header, 7))
                        break;
                    // The protocol id in header[2..3] is never checked, so a frame with a non-zero
                    // one is answered and echoed like any other, whereas Modbus TCP defines that
                    // field as 0.
                    int length = (header[4] << 8) | header[5];
                    // Only a zero length ends the connection. There is no upper bound, so a length
                    // above 254 (a 253-byte PDU plus the unit id, the largest Modbus allows) is
                    // still read in full and answered.
                    if (length < 1)
                        break;
                    var pdu = new byte[length - 1];
                    if (!ReadExactly(stream, pdu, pdu.Length))
                        break;
                    byte unitId = header[6];

                    bool silent;
                    lock (_Lock) silent = _SilenceAll || _SilentUnits.Contains(unitId);
                    if (silent)
                        continue;

                    byte[] replyPdu = ProcessPdu(pdu);
                    var reply = new byte[7 + replyPdu.Length];
                    reply[0] = header[0];                    // transaction id echoed
                    reply[1] = header[1];
                    reply[2] = header[2];                    // protocol id echoed (0)
                    reply[3] = header[3];
                    reply[4] = (byte)((replyPdu.Length + 1) >> 8);
                    reply[5] = (byte)(replyPdu.Length + 1);
                    reply[6] = unitId;
                    Array.Copy(replyPdu, 0, reply, 7, replyPdu.Length);
                    stream.Write(reply, 0, reply.Length);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (_Clients) _Clients.Remove(client);
                client.Close();
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        #endregion

        #region Function codes

        private byte[] ProcessPdu(byte[] pdu)
        {
            if (pdu.Length < 1)
                return Exception(0, IllegalFunction);
            byte function = pdu[0];
            lock (_Lock)
            {
                switch (function)
                {
                    case 1: return ReadBits(pdu, _Coils);
                    case 2: return ReadBits(pdu, _DiscreteInputs);
                    case 3: return ReadWords(pdu, _HoldingRegisters);
                    case 4: return ReadWords(pdu, _InputRegisters);
                    case 5: return WriteSingleCoil(pdu);
                    case 6: return WriteSingleRegister(pdu);
                    case 15: return WriteMultipleCoils(pdu);
                    case 16: return WriteMultipleRegisters(pdu);
                    default: return Exception(function, IllegalFunction);
                }
            }
        }

        private static byte[] Exception(byte function, byte code)
        {
            return new byte[] { (byte)(function | 0x80), code };
        }

        private static int Word(byte[] pdu, int offset)
        {
            return (pdu[offset] << 8) | pdu[offset + 1];
        }

        private static byte[] ReadBits(byte[] pdu, bool[] table)
        {
            if (pdu.Length < 5)
                return Exception(pdu[0], IllegalDataValue);
            int address = Word(pdu, 1);
            int quantity = Word(pdu, 3);
            if (quantity < 1 || quantity > 2000)
                return Exception(pdu[0], IllegalDataValue);
            if (address + quantity > table.Length)
                return Exception(pdu[0], IllegalDataAddress);
            int byteCount = (quantity + 7) / 8;
            var reply = new byte[2 + byteCount];
            reply[0] = pdu[0];
            reply[1] = (byte)byteCount;
            for (int i = 0; i < quantity; i++)
            {
                if (table[address + i])
                    reply[2 + i / 8] |= (byte)(1 << (i % 8));
            }
            return reply;
        }

        private static byte[] ReadWords(byte[] pdu, ushort[] table)
        {
            if (pdu.Length < 5)
                return Exception(pdu[0], IllegalDataValue);
            int address = Word(pdu, 1);
            int quantity = Word(pdu, 3);
            if (quantity < 1 || quantity > 125)
                return Exception(pdu[0], IllegalDataValue);
            if (address + quantity > table.Length)
                return Exception(pdu[0], IllegalDataAddress);
            var reply = new byte[2 + quantity * 2];
            reply[0] = pdu[0];
            reply[1] = (byte)(quantity * 2);
            for (int i = 0; i < quantity; i++)
            {
                reply[2 + i * 2] = (byte)(table[address + i] >> 8);
                reply[3 + i * 2] = (byte)table[address + i];
            }
            return reply;
        }

        private byte[] WriteSingleCoil(byte[] pdu)
        {
            if (pdu.Length < 5)
                return Exception(pdu[0], IllegalDataValue);
            int address = Word(pdu, 1);
            int value = Word(pdu, 3);
            if (value != 0xFF00 && value != 0x0000)
                return Exception(pdu[0], IllegalDataValue);
            if (address >= _Coils.Length)
                return Exception(pdu[0], IllegalDataAddress);
            _Coils[address] = value == 0xFF00;
            return Echo(pdu);
        }

        private byte[] WriteSingleRegister(byte[] pdu)
        {
            if (pdu.Length < 5)
                return Exception(pdu[0], IllegalDataValue);
            int address = Word(pdu, 1);
            if (address >= _HoldingRegisters.Length)
                return Exception(pdu[0], IllegalDataAddress);
            _HoldingRegisters[address] = (ushort)Word(pdu, 3);
            return Echo(pdu);
        }

        private byte[] WriteMultipleCoils(byte[] pdu)
        {
            if (pdu.Length < 6)
                return Exception(pdu[0], IllegalDataValue);
            int address = Word(pdu, 1);
            int quantity = Word(pdu, 3);
            int byteCount = pdu[5];
            if (quantity < 1 || quantity > 1968 || byteCount != (quantity + 7) / 8 || pdu.Length < 6 + byteCount)
                return Exception(pdu[0], IllegalDataValue);
            if (address + quantity > _Coils.Length)
                return Exception(pdu[0], IllegalDataAddress);
            for (int i = 0; i < quantity; i++)
                _Coils[address + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
            return Echo(pdu);
        }

        private byte[] WriteMultipleRegisters(byte[] pdu)
        {
            if (pdu.Length < 6)
                return Exception(pdu[0], IllegalDataValue);
            int address = Word(pdu, 1);
            int quantity = Word(pdu, 3);
            int byteCount = pdu[5];
            if (quantity < 1 || quantity > 123 || byteCount != quantity * 2 || pdu.Length < 6 + byteCount)
                return Exception(pdu[0], IllegalDataValue);
            if (address + quantity > _HoldingRegisters.Length)
                return Exception(pdu[0], IllegalDataAddress);
            for (int i = 0; i < quantity; i++)
                _HoldingRegisters[address + i] = (ushort)Word(pdu, 6 + i * 2);
            return Echo(pdu);
        }

        /// <summary>Function code, address and the value or quantity, as sent (the reply of FC 5, 6, 15 and 16).</summary>
        private static byte[] Echo(byte[] pdu)
        {
            var reply = new byte[5];
            Array.Copy(pdu, 0, reply, 0, 5);
            return reply;
        }

        #endregion
    }
}
