/*
 * Writes an item value as a single byte.
 */
using System;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class HostToDeviceByteConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceByteConverter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            
        }
        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // Convert.ToByte throws OverflowException outside 0 to 255, such as for 256, and
            // rounds fractional numbers, so 2.5 is written as 2.
            memStream.WriteByte(System.Convert.ToByte(modbusItem.Value));
        }
    }
}
