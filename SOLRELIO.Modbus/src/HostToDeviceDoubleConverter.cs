/*
 * Writes an item value as an eight-byte IEEE 754 double in reversed host byte order.
 */
using System;
using System.Linq;
using System.Text;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class HostToDeviceDoubleConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceDoubleConverter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger) : base(dataSource, logger)
        {
            
        }

        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream) 
        {
            var converted = BitConverter.GetBytes(System.Convert.ToDouble(modbusItem.Value));
            // BitConverter returns host order, which is little-endian on common hosts, so the
            // reverse puts the most significant byte first: 1.0 is written 3F F0 00 00 00 00 00
            // 00.
            var reversed = converted.Reverse();
            foreach (byte b in reversed)
            {
                memStream.WriteByte(b);
            }
        }
    }
}
