/*
 * Writes an item value as a 32-bit unsigned integer, most significant byte first.
 */
using System;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class HostToDeviceUInt32Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceUInt32Converter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger) : base(dataSource, logger)
        {
            
        }
        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream) 
        {
            // Convert.ToUInt32 throws OverflowException for negative values or values above
            // 4294967295; 0x12345678 is written 12 34 56 78.
            var converted = System.Convert.ToUInt32(modbusItem.Value);
            memStream.WriteByte((byte)(converted >> 24));
            memStream.WriteByte((byte)((converted >> 16) & 0xFF));
            memStream.WriteByte((byte)((converted >> 8) & 0xFF));
            memStream.WriteByte((byte)(converted & 0xFF));
        }
    }
}
