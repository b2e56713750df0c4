/*
 * Assembles three bytes, most significant first, into an int. The top byte of the int stays zero,
 * so the result always lies between 0 and 16777215.
 */
using System;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostInt24Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostInt24Converter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        { }

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            int value = 0;

            for (int i = 0; i < 3; i++)
            {
                value <<= 8;
                // For example, bytes 0xFF, 0x00 and 0x01 give 0xFF0001, which is 16711681.
                value |= (byte)messageStream.ReadByte();
            }
            dataItem.Value = value;
        }
    }
}
