/*
 * Reads a single byte from the reply stream and stores it unchanged as the item's value.
 */
using System;
using System.IO;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostByteConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        public DeviceToHostByteConverter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        { }

        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            // The cast narrows the int that ReadByte returns, and a byte that was actually read, 0
            // to 255, loses nothing.
            byte b = (byte)messageStream.ReadByte();
            dataItem.Value = b;
        }
    }
}
