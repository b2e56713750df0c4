/*
 * Folds every byte in the reply stream, not just one, into an int, most significant first.
 */
using System;
using System.Linq;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostInt8Converter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostInt8Converter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        { }

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            // ToArray copies the whole buffer whatever the stream position is. If there are more
            // than four bytes, only the last four survive the shifts, and an empty buffer gives 0.
            byte[] buffer = (messageStream.ToArray());

            int value = 0;

            foreach (byte b in buffer)
            {
                value <<= 8;
                value |= b;
            }

            dataItem.Value = value;
        }
    }
}
