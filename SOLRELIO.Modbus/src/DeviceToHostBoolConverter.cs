/*
 * Turns one byte of a device reply into a Boolean item value, where any nonzero byte reads as true
 * and zero as false.
 */
using System;
using SOLRELIO.Configuration;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Used to convert Discrete Input, Holding Register, Coil, and Input Register values
    /// </summary>
    public class DeviceToHostBoolConverter : DeviceToHostConverter, IDeviceToHostConverter
    {

        public DeviceToHostBoolConverter(IModbusDataSource dataSource, ILogger  logger)
            : base(dataSource, logger)
        {
            _Log = logger;
        }



        #region IDeviceToHostConverter Members

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            // MemoryStream.ReadByte returns -1 once the stream is exhausted, so a negative value
            // means no byte was left for this item, and it is logged with the tag name.
            int value = messageStream.ReadByte();
            if (value < 0)
            {
                _Log.Error("DeviceToHostBoolConverter::Convert: Device return negative value for " + dataItem.Tag.Name + " coil value = " + value);
            }

            dataItem.Value = (value != 0);

        }
        #endregion
    }
}
