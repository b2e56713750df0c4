// Stands in for the HART data link layer of a field device (and of the FDT frame's HART
// multiplexer in stubs/FdtFrame): builds and reads HART frames as they go over the wire:
// preambles 0xFF, delimiter, 1-byte short or 5-byte long address, command, byte count, data and
// an XOR check byte over delimiter..data.
using System;
using System.Collections.Generic;

namespace StandIns.Hart
{
    /// <summary>
    /// One frame read from the wire.
    /// </summary>
    public sealed class HartWireFrame
    {
        public byte Delimiter { get; set; }

        public byte[] Address { get; set; }

        public byte Command { get; set; }

        public byte[] Data { get; set; }

        public bool CheckByteOk { get; set; }

        public bool IsLongAddress
        {
            get { return (Delimiter & HartWire.LongAddressFlag) != 0; }
        }

        /// <summary>
        /// Frame type bits: 1 burst, 2 master to slave, 6 slave to master.
        /// </summary>
        public int FrameKind
        {
            get { return Delimiter & 0x07; }
        }
    }

    public static class HartWire
    {
        public const byte MasterToSlave = 0x02;
        public const byte SlaveToMaster = 0x06;
        public const byte LongAddressFlag = 0x80;

        public static byte[] Build(byte delimiter, byte[] address, byte command, byte[] data, int preambles)
        {
            data = data ?? new byte[0];
            var frame = new List<byte>();
            for (int i = 0; i < preambles; i++)
            {
                frame.Add(0xFF);
            }
            int start = frame.Count;
            frame.Add(delimiter);
            frame.AddRange(address);
            frame.Add(command);
            frame.Add((byte)data.Length);
            frame.AddRange(data);
            byte check = 0;
            for (int i = start; i < frame.Count; i++)
            {
                check ^= frame[i];
            }
            frame.Add(check);
            return frame.ToArray();
        }

        /// <summary>
        /// Short address byte: bit 7 primary master, bit 6 burst, bits 0-5 polling address.
        /// </summary>
        public static byte[] ShortAddress(int pollingAddress, bool primaryMaster)
        {
            return new[] { (byte)((pollingAddress & 0x3F) | (primaryMaster ? 0x80 : 0)) };
        }

        /// <summary>
        /// Long address: manufacturer id (6 bits) with the master bit, device type, 24-bit device id.
        /// </summary>
        public static byte[] LongAddress(byte manufacturerId, byte deviceType, int deviceId, bool primaryMaster)
        {
            return new[]
            {
                (byte)((manufacturerId & 0x3F) | (primaryMaster ? 0x80 : 0)),
                deviceType,
                (byte)(deviceId >> 16), (byte)(deviceId >> 8), (byte)deviceId
            };
        }

        /// <summary>
        /// Reads the first frame found in buffer[offset..offset+count). Leading preambles and bytes
        /// before a known delimiter are skipped. Returns false when no whole frame is there yet;
        /// consumed then tells how many leading bytes can be dropped.
        /// </summary>
        public static bool TryRead(byte[] buffer, int offset, int count, out HartWireFrame frame, out int consumed)
        {
            frame = null;
            int end = offset + count;
            int pos = offset;
            while (pos < end && !IsDelimiter(buffer[pos]))
            {
                pos++;
            }
            consumed = pos - offset;
            if (pos >= end)
            {
                return false;
            }

            int start = pos;
            byte delimiter = buffer[pos];
            int addressLength = (delimiter & LongAddressFlag) != 0 ? 5 : 1;
            // delimiter + address + command + byte count
            if (end - start < 1 + addressLength + 2)
            {
                return false;
            }
            int byteCount = buffer[start + 1 + addressLength + 1];
            int frameLength = 1 + addressLength + 2 + byteCount + 1;
            if (end - start < frameLength)
            {
                return false;
            }

            byte check = 0;
            for (int i = start; i < start + frameLength - 1; i++)
            {
                check ^= buffer[i];
            }

            frame = new HartWireFrame
            {
                Delimiter = delimiter,
                Address = Slice(buffer, start + 1, addressLength),
                Command = buffer[start + 1 + addressLength],
                Data = Slice(buffer, start + 1 + addressLength + 2, byteCount),
                CheckByteOk = check == buffer[start + frameLength - 1]
            };
            consumed = start + frameLength - offset;
            return true;
        }

        private static bool IsDelimiter(byte value)
        {
            int kind = value & 0x07;
            return (value & 0x78) == 0 && (kind == 1 || kind == MasterToSlave || kind == SlaveToMaster);
        }

        private static byte[] Slice(byte[] buffer, int offset, int length)
        {
            var slice = new byte[length];
            Array.Copy(buffer, offset, slice, 0, length);
            return slice;
        }
    }
}
