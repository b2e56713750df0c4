/*
 * Reads two bytes, most significant first, into an unsigned 16-bit value.
 */
using System;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostUInt16Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostUInt16Converter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        { }

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            UInt16 value = 0;
            for (int i = 0; i < 2; i++)
            {
                // The compound shift and OR are computed in int and narrowed back to UInt16. With
                // two bytes nothing goes past 16 bits, so 0xAB and 0xCD give 0xABCD, which is
                // 43981.
                value <<= 8;
                value |= (byte)messageStream.ReadByte();
            }
            dataItem.Value = value; 
        }
    }
}
