/*
 * Assembles four bytes, most significant first, into an unsigned 32-bit value ranging from 0 to
 * 4294967295.
 */
using System;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostUInt32Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostUInt32Converter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        { }

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            UInt32 value = 0;

            for (int i = 0; i < 4; i++)
            {
                // For example, 0xFF, 0xFF, 0xFF, 0xFE gives 4294967294, where the signed 32-bit
                // converter gives -2.
                value <<= 8;
                value |= (byte)messageStream.ReadByte();
            } dataItem.Value = value;
        }
    }
}
