/*
 * Turns the item's value into text and writes it to the stream as a fixed-width ASCII field
 * exactly Tag.Length bytes long.
 */
using System;
using System.Text;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;


namespace SOLRELIO.Modbus
{
    public class HostToDeviceStringConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        public HostToDeviceStringConverter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger)
            : base(dataSource, logger)
        {
             
        }

        /// <summary>
        /// ASCIIEncoding writes one byte per character and turns any non-ASCII character into a '?'
        /// byte.
        /// </summary>
        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            //String is truncated to length if longer
            var converted = new ASCIIEncoding().GetBytes(System.Convert.ToString(modbusItem.Value));

            // With Tag.Length 5, the value "ABC" writes its three bytes here, and the loop below
            // adds two zero bytes.
            memStream.Write(converted, 0, Math.Min(converted.Length, modbusItem.Tag.Length));
            //will pad out with nulls
            if (converted.Length < modbusItem.Tag.Length)
            {
                for (int i = converted.Length; i < modbusItem.Tag.Length; i++)
                {
                    memStream.WriteByte((byte)0);
                }
            }
        }
    }
}
