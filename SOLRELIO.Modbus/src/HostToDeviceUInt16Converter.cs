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
            // Written big-endian. A conversion failure is passed on to the caller and nothing is
            // written for that item.
            UInt16 converted = System.Convert.ToUInt16(modbusItem.Value);
            memStream.WriteByte((byte)(converted >> 8));
            memStream.WriteByte((byte)(converted & 0xFF));
        }
    }
}
