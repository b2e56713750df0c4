/*
 * Writes an item value as a 32-bit signed integer, most significant byte first.
 */
using System;
using SOLRELIO.Util;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode

namespace SOLRELIO.Modbus
{
    public class HostToDeviceInt32Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceInt32Converter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger) : base(dataSource, logger)
        {
              
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            var converted = System.Convert.ToInt32(modbusItem.Value);
            // 0x12345678 is written 12 34 56 78; the arithmetic shift keeps the sign, so -1 is
            // written FF FF FF FF, and each byte cast keeps only the low eight bits.
            memStream.WriteByte((byte)(converted >> 24));
            memStream.WriteByte((byte)((converted >> 16) & 0xFF));
            memStream.WriteByte((byte)((converted >> 8) & 0xFF));
            memStream.WriteByte((byte)(converted & 0xFF));
        }
    }
}
