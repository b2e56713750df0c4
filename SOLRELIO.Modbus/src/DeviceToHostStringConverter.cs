/*
 * Decodes the whole reply buffer as ASCII text and removes every NUL character, wherever it
 * appears in the text.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostStringConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostStringConverter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {

        }

        #region IDeviceToHostConverter Members


        public void Convert(System.IO.MemoryStream messageStream, ref ModbusItemValueResult modbusItem)
        {
            // ToArray takes the entire buffer regardless of the current position. ASCII decoding
            // turns any byte above 0x7F into a question mark.
            byte[] buffer = messageStream.ToArray();
            string output = System.Text.ASCIIEncoding.ASCII.GetString(buffer);
            modbusItem.Value = output.Replace("\0", String.Empty);
        }

        #endregion
    }
}
