/*
 * Writes an item value as a three-byte integer, most significant byte first.
 */
using System;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class HostToDeviceInt24Converter:HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceInt24Converter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger) : base(dataSource, logger)
        {
             
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            Int32 converted = System.Convert.ToInt32(modbusItem.Value);
            // Only the low 24 bits of the Int32 are kept: 70000 (0x011170) is written 01 11 70,
            // and 0x01234567 loses its top byte and is written 23 45 67.
            memStream.WriteByte((byte)((converted >> 16)& (0xFF)));
            memStream.WriteByte((byte)((converted >> 8)&(0xFF)));
            memStream.WriteByte((byte)(converted & 0xFF));
        }
    }
}
