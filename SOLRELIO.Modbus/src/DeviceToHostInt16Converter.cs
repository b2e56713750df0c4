/*
 * Reads two bytes, most significant first, into a signed 16-bit value.
 */
using System;
using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostInt16Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostInt16Converter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {

        }

       public void Convert(System.IO.MemoryStream messageStream, ref ModbusItemValueResult dataItem)
        {
            Int16 value = 0;

            for (int i = 0; i < 2; i++)
			{ 
			    // Shifting before each OR puts the first byte into the high half, so bytes 0x12
			    // and 0x34 give 0x1234.
			    value <<= 8;
			    value |= (Int16)messageStream.ReadByte();
			}
            dataItem.Value = value;
        }
    }

}
