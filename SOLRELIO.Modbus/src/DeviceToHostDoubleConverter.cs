/*
 * Rebuilds a 64-bit floating-point value from eight reply bytes by storing them in reverse order
 * before BitConverter decodes the buffer.
 */
using System;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostDoubleConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostDoubleConverter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
        }

        #region IDeviceToHostConverter Members

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            byte[] bytes = new byte[(sizeof(double))];
            int i = (sizeof(double));
            // The loop runs eight times, so it fills indexes 7 down to 0.
            for (int j = 0; j < (sizeof(double)); j++)
            {
                bytes[--i] = (byte)messageStream.ReadByte();
            }
            dataItem.Value = BitConverter.ToDouble(bytes, 0);
        }

        #endregion
    }
}
