// Stands in for an EtherNet/IP (CIP) device behind the FDT frame's EtherNet/IP communication: it takes
// one request frame as the project's EthernetIPFrame.Pack builds it and returns one reply frame as the
// project's EthernetIPCommand.Unpack reads it. It holds attributes by class/instance/attribute as raw
// bytes (identity object 0x01 from settings, assembly object 0x04 and any other set by a test) and the
// Modbus object's (0x44) four tables, answers from what it holds and keeps what is written.
//
// Request: [0..3] service, [4..7] class, [8..11] instance, [12..15] attribute (-1 = none), each a
//          little-endian 32-bit value; payload from byte 16.
// Reply:   [0] CIP general status, [1] additional status size (always 0), reply data from byte 2.
//          An error reply is the two header bytes only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns.Cip
{
    /// <summary>
    /// Process reads the four header fields, copies the rest as payload and dispatches by service
    /// under the same lock the test accessors take: attribute services go through the (class,
    /// instance, attribute) dictionary, and the Modbus services go to the four tables and must name
    /// the Modbus class. Register tables hold two bytes per register, so reads and writes copy
    /// payload bytes straight through. Coil and input data pack eight bits per byte, lowest bit
    /// first.
    /// </summary>
    public sealed class CipDevice
    {
        public const byte StatusSuccess = 0x00;
        public const byte StatusServiceNotSupported = 0x08;
        public const byte StatusNotEnoughData = 0x13;
        public const byte StatusAttributeNotSupported = 0x14;
        public const byte StatusObjectDoesNotExist = 0x16;
        public const byte StatusInvalidParameter = 0x20;

        public const int IdentityClass = 0x01;
        public const int AssemblyClass = 0x04;
        public const int ModbusClass = 0x44;

        private const int GetAttributesAll = 0x01;
        private const int GetAttributeSingle = 0x0E;
        private const int SetAttributeSingle = 0x10;
        private const int ReadDiscreteInputs = 0x4B;
        private const int ReadCoils = 0x4C;
        private const int ReadInputRegisters = 0x4D;
        private const int ReadHoldingRegisters = 0x4E;
        private const int WriteCoils = 0x4F;
        private const int WriteHoldingRegisters = 0x50;

        private const int HeaderLength = 16;

        private readonly object _Lock = new object();
        private readonly Dictionary<Tuple<int, int, int>, byte[]> _Attributes = new Dictionary<Tuple<int, int, int>, byte[]>();
        private readonly bool[] _Coils;
        private readonly bool[] _DiscreteInputs;
        // Registers are kept as they travel in CIP: two bytes per register, little-endian.
        private readonly byte[] _HoldingRegisters;
        private readonly byte[] _InputRegisters;

        public CipDevice(CipDeviceSettings settings)
        {
            if (settings == null)
                settings = new CipDeviceSettings();
            _Coils = new bool[settings.CoilCount];
            _DiscreteInputs = new bool[settings.DiscreteInputCount];
            _HoldingRegisters = new byte[settings.HoldingRegisterCount * 2];
            _InputRegisters = new byte[settings.InputRegisterCount * 2];

            SetAttribute(IdentityClass, 1, 1, BitConverter.GetBytes(settings.VendorId));
            SetAttribute(IdentityClass, 1, 2, BitConverter.GetBytes(settings.DeviceType));
            SetAttribute(IdentityClass, 1, 3, BitConverter.GetBytes(settings.ProductCode));
            SetAttribute(IdentityClass, 1, 4, new[] { settings.MajorRevision, settings.MinorRevision });
            SetAttribute(IdentityClass, 1, 5, BitConverter.GetBytes(settings.Status));
            SetAttribute(IdentityClass, 1, 6, BitConverter.GetBytes(settings.SerialNumber));
            byte[] name = Encoding.ASCII.GetBytes(settings.ProductName ?? string.Empty);
            SetAttribute(IdentityClass, 1, 7, new[] { (byte)name.Length }.Concat(name).ToArray());
        }

        /// <summary>When true, Process returns null for every request (the caller times out).</summary>
        public bool NoAnswer { get; set; }

        #region Store access for tests

        public void SetAttribute(int classId, int instanceId, int attributeId, byte[] value)
        {
            lock (_Lock) _Attributes[Key(classId, instanceId, attributeId)] = (byte[])value.Clone();
        }

        /// <summary>The bytes held for the attribute, or null when the device has no such attribute.</summary>
        public byte[] GetAttribute(int classId, int instanceId, int attributeId)
        {
            byte[] value;
            lock (_Lock)
            {
                if (!_Attributes.TryGetValue(Key(classId, instanceId, attributeId), out value))
                    return null;
            }
            return (byte[])value.Clone();
        }

        /// <summary>Data attribute (3) of an assembly instance.</summary>
        public void SetAssemblyData(int instanceId, byte[] data) { SetAttribute(AssemblyClass, instanceId, 3, data); }

        public byte[] GetAssemblyData(int instanceId) { return GetAttribute(AssemblyClass, instanceId, 3); }

        public void SetCoils(int address, params bool[] values) { lock (_Lock) Array.Copy(values, 0, _Coils, address, values.Length); }

        public bool[] GetCoils(int address, int count) { return CopyBits(_Coils, address, count); }

        public void SetDiscreteInputs(int address, params bool[] values) { lock (_Lock) Array.Copy(values, 0, _DiscreteInputs, address, values.Length); }

        public bool[] GetDiscreteInputs(int address, int count) { return CopyBits(_DiscreteInputs, address, count); }

        public void SetHoldingRegisters(int address, params ushort[] values) { SetWords(_HoldingRegisters, address, values); }

        public ushort[] GetHoldingRegisters(int address, int count) { return GetWords(_HoldingRegisters, address, count); }

        public void SetInputRegisters(int address, params ushort[] values) { SetWords(_InputRegisters, address, values); }

        public ushort[] GetInputRegisters(int address, int count) { return GetWords(_InputRegisters, address, count); }

        /// <summary>Raw register bytes as they travel in CIP (little-endian per register), from a register address.</summary>
        public void SetHoldingRegisterBytes(int address, byte[] bytes) { lock (_Lock) Array.Copy(bytes, 0, _HoldingRegisters, address * 2, bytes.Length); }

        public byte[] GetHoldingRegisterBytes(int address, int byteCount) { return CopyBytes(_HoldingRegisters, address * 2, byteCount); }

        public void SetInputRegisterBytes(int address, byte[] bytes) { lock (_Lock) Array.Copy(bytes, 0, _InputRegisters, address * 2, bytes.Length); }

        public byte[] GetInputRegisterBytes(int address, int byteCount) { return CopyBytes(_InputRegisters, address * 2, byteCount); }

        private bool[] CopyBits(bool[] table, int address, int count)
        {
            var result = new bool[count];
            lock (_Lock) Array.Copy(table, address, result, 0, count);
            return result;
        }

        private byte[] CopyBytes(byte[] table, int offset, int count)
        {
            var result = new byte[count];
            lock (_Lock) Array.Copy(table, offset, result, 0, count);
            return result;
        }

        private void SetWords(byte[] table, int address, ushort[] values)
        {
            lock (_Lock)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    table[(address + i) * 2] = (byte)values[i];
                    table[(address + i) * 2 + 1] = (byte)(values[i] >> 8);
                }
            }
        }

        private ushort[] GetWords(byte[] table, int address, int count)
        {
            var result = new ushort[count];
            lock (_Lock)
            {
                for (int i = 0; i < count; i++)
                    result[i] = BitConverter.ToUInt16(table, (address + i) * 2);
            }
            return result;
        }

        private static Tuple<int, int, int> Key(int classId, int instanceId, int attributeId)
        {
            return Tuple.Create(classId, instanceId, attributeId);
        }

        #endregion

        /// <summary>
        /// Answers one request frame; null when NoAnswer is set.
        /// </summary>
        public byte[] Process(byte[] request)
        {
            if (NoAnswer)
                return null;
            if (request == null || request.Length < HeaderLength)
                return Reply(StatusNotEnoughData);

            uint service = BitConverter.ToUInt32(request, 0);
            int classId = (int)BitConverter.ToUInt32(request, 4);
            int instanceId = (int)BitConverter.ToUInt32(request, 8);
            int attributeId = BitConverter.ToInt32(request, 12);
            var payload = new byte[request.Length - HeaderLength];
            Array.Copy(request, HeaderLength, payload, 0, payload.Length);

            lock (_Lock)
            {
                switch (service)
                {
                    case GetAttributesAll:
                        return GetAll(classId, instanceId);
                    case GetAttributeSingle:
                        return GetSingle(classId, instanceId, attributeId);
                    case SetAttributeSingle:
                        return SetSingle(classId, instanceId, attributeId, payload);
                    case ReadDiscreteInputs:
                    case ReadCoils:
                    case ReadInputRegisters:
                    case ReadHoldingRegisters:
                    case WriteCoils:
                    case WriteHoldingRegisters:
                        if (classId != ModbusClass)
                            return Reply(StatusServiceNotSupported);
                        return Modbus((int)service, payload);
                    default:
                        return Reply(StatusServiceNotSupported);
                }
            }
        }

        private static byte[] Reply(byte status, byte[] data = null)
        {
            var reply = new byte[2 + (data == null ? 0 : data.Length)];
            reply[0] = status;
            if (data != null)
                Array.Copy(data, 0, reply, 2, data.Length);
            return reply;
        }

        private bool InstanceExists(int classId, int instanceId)
        {
            return _Attributes.Keys.Any(k => k.Item1 == classId && k.Item2 == instanceId);
        }

        /// <summary>The instance's attributes in ascending attribute order, one after another.</summary>
        private byte[] GetAll(int classId, int instanceId)
        {
            if (!InstanceExists(classId, instanceId))
                return Reply(StatusObjectDoesNotExist);
            var values = _Attributes.Where(a => a.Key.Item1 == classId && a.Key.Item2 == instanceId)
                                    .OrderBy(a => a.Key.Item3)
                                    .SelectMany(a => a.Value)
                                    .ToArray();
            return Reply(StatusSuccess, values);
        }

        private byte[] GetSingle(int classId, int instanceId, int attributeId)
        {
            byte[] value;
            if (_Attributes.TryGetValue(Key(classId, instanceId, attributeId), out value))
                return Reply(StatusSuccess, value);
            return Reply(InstanceExists(classId, instanceId) ? StatusAttributeNotSupported : StatusObjectDoesNotExist);
        }

        private byte[] SetSingle(int classId, int instanceId, int attributeId, byte[] payload)
        {
            var key = Key(classId, instanceId, attributeId);
            if (!_Attributes.ContainsKey(key))
                return Reply(InstanceExists(classId, instanceId) ? StatusAttributeNotSupported : StatusObjectDoesNotExist);
            // Here any held attribute, the identity ones included, is replaced by a payload of any
            // length; a CIP device answers Attribute not settable (0x0E) for read-only attributes,
            // and Not enough data or Too much data for a value of the wrong size.
            _Attributes[key] = payload;
            return Reply(StatusSuccess);
        }

        /// <summary>
        /// Payload: starting address (UINT), quantity (UINT, bits for coils/inputs, registers otherwise),
        /// then on writes the data (packed bits, or registers little-endian); data bytes missing at the
        /// end are taken as 0. A read answers the data; a write answers starting address and quantity.
        /// </summary>
        private byte[] Modbus(int service, byte[] payload)
        {
            if (payload.Length < 4)
                return Reply(StatusNotEnoughData);
            int address = BitConverter.ToUInt16(payload, 0);
            int quantity = BitConverter.ToUInt16(payload, 2);
            if (quantity < 1)
                return Reply(StatusInvalidParameter);

            switch (service)
            {
                case ReadDiscreteInputs:
                    return ReadBits(_DiscreteInputs, address, quantity);
                case ReadCoils:
                    return ReadBits(_Coils, address, quantity);
                case ReadInputRegisters:
                    return ReadRegisters(_InputRegisters, address, quantity);
                case ReadHoldingRegisters:
                    return ReadRegisters(_HoldingRegisters, address, quantity);
                case WriteCoils:
                    if (address + quantity > _Coils.Length)
                        return Reply(StatusInvalidParameter);
                    for (int i = 0; i < quantity; i++)
                    {
                        int index = 4 + i / 8;
                        _Coils[address + i] = index < payload.Length && (payload[index] & (1 << (i % 8))) != 0;
                    }
                    return Reply(StatusSuccess, payload.Take(4).ToArray());
                default: // WriteHoldingRegisters
                    if (address + quantity > _HoldingRegisters.Length / 2)
                        return Reply(StatusInvalidParameter);
                    for (int i = 0; i < quantity * 2; i++)
                        _HoldingRegisters[address * 2 + i] = 4 + i < payload.Length ? payload[4 + i] : (byte)0;
                    return Reply(StatusSuccess, payload.Take(4).ToArray());
            }
        }

        private static byte[] ReadBits(bool[] table, int address, int quantity)
        {
            if (address + quantity > table.Length)
                return Reply(StatusInvalidParameter);
            var data = new byte[(quantity + 7) / 8];
            for (int i = 0; i < quantity; i++)
            {
                if (table[address + i])
                    data[i / 8] |= (byte)(1 << (i % 8));
            }
            return Reply(StatusSuccess, data);
        }

        private static byte[] ReadRegisters(byte[] table, int address, int quantity)
        {
            if (address + quantity > table.Length / 2)
                return Reply(StatusInvalidParameter);
            var data = new byte[quantity * 2];
            Array.Copy(table, address * 2, data, 0, data.Length);
            return Reply(StatusSuccess, data);
        }
    }
}
