using System;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Byte helpers of the Modbus frames: big-endian fields, the RTU CRC and ASCII to RTU bytes.
    /// </summary>
    public static class ModbusHelper
    {
        /// <summary>
        /// Reads count bytes as one big-endian number, e.g. {0x01, 0x02} gives 0x0102.
        /// </summary>
        public static int ConvertRtuToInt(byte[] buffer, int offset, int count)
        {
            int value = 0;
            for (int index = offset; index < offset + count; index++)
            {
                value = (value << 8) | buffer[index];
            }
            return value;
        }

        /// <summary>
        /// CRC-16 of an RTU frame (polynomial 0xA001, start 0xFFFF). The low byte of the CRC goes on
        /// the wire first, so it is returned as the high byte: the two bytes of the result, high then
        /// low, are the two bytes that close the frame.
        /// </summary>
        public static int ModbusComputeRTUCRC(byte[] buffer, int offset, int count)
        {
            int crc = 0xFFFF;
            for (int index = offset; index < offset + count; index++)
            {
                crc ^= buffer[index];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) != 0)
                        crc = (crc >> 1) ^ 0xA001;
                    else
                        crc >>= 1;
                }
            }
            return ((crc & 0xFF) << 8) | (crc >> 8);
        }

        /// <summary>
        /// Turns count ASCII hex characters into bytes, two characters a byte, e.g. "0103" gives
        /// {0x01, 0x03}.
        /// </summary>
        public static byte[] ConvertAsciiToRtu(byte[] buffer, int offset, int count)
        {
            byte[] data = new byte[count / 2];
            for (int index = 0; index < data.Length; index++)
            {
                string pair = new string(new[] { (char)buffer[offset + index * 2], (char)buffer[offset + index * 2 + 1] });
                data[index] = Convert.ToByte(pair, 16);
            }
            return data;
        }
    }
}
