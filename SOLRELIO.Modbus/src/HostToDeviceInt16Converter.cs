/*
 * Writes an item value as a 16-bit signed integer, high byte first.
 */
using System;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;


namespace SOLRELIO.Modbus
{
    public class HostToDeviceInt16Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceInt16Converter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger) : base(dataSource, logger)
        {
             
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            var converted = System.Convert.ToInt16(modbusItem.Value);
            // Example: -2 is 0xFFFE and is written FF FE; values outside -32768 to 32767, such as
            // 40000, make Convert.ToInt16 throw OverflowException.
            memStream.WriteByte((byte)(converted >> 8));
            memStream.WriteByte((byte)(converted & 0xFF));
        }
    }
}
