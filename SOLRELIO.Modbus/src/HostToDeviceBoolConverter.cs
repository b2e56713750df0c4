/*
 * Encodes a boolean item as one device byte followed by a zero pad byte, 255 for true and 0 for
 * false.
 */
using System;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class HostToDeviceBoolConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
       public HostToDeviceBoolConverter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger)
            : base(dataSource, logger)
        {
            
        }
        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            // The texts "1" and "0" are matched first; any other value goes through
            // Convert.ToBoolean, so true or "True" gives 255, and a string such as "yes" throws
            // FormatException to the caller.
            if ( (modbusItem.Value.ToString() == "1") || (modbusItem.Value.ToString()=="0") )
            {
                bool value = ((modbusItem.Value.ToString() == "1") ? true : false);
                memStream.WriteByte(value ? (byte)255 : (byte)0);                
            }
            else
            {
                memStream.WriteByte(System.Convert.ToBoolean(modbusItem.Value) ? (byte)255 : (byte)0);
            }
                        
            // Write second empty byte, this will be chopped off
            memStream.WriteByte((byte)0);            
        }       
    }
}
