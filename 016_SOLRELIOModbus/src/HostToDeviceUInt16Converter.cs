using System;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;


namespace SOLRELIO.Modbus
{
    public class HostToDeviceUInt16Converter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceUInt16Converter(IModbusDataSource dataSource, ILogger logger) : base(dataSource, logger)
        {
             
        }
        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            try
            {
                // Written big-endian. A conversion failure is swallowed and nothing is written, so
                // the stream comes out empty for that item.
                UInt16 converted = System.Convert.ToUInt16(modbusItem.Value);
                memStream.WriteByte((byte)(converted >> 8));
                memStream.WriteByte((byte)(converted & 0xFF));

            }
            catch (Exception)
            { }
                     
        }
    }
}
