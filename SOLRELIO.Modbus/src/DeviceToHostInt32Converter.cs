/*
 * Assembles four bytes, most significant first, into a signed 32-bit int.
 */
using System;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostInt32Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostInt32Converter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {

        }

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            int  value = 0;

            for (int i = 0; i < 4; i++)
            {
                // The last shift can move a set top bit into the sign bit, so a first byte of 0x80
                // or more gives a negative result. For example, 0xFF, 0xFF, 0xFF, 0xFE gives -2.
                value <<= 8;
                value |= (byte)messageStream.ReadByte();
            }
            dataItem.Value = value;
        }
    }
}
