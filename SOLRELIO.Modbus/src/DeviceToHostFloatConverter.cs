/*
 * Decodes four-byte single-precision floats whose byte order differs between devices. Initialize
 * builds a table of four byte arrangements, reads the device's FloatingPointByteOrderCode item
 * through the data source, decodes that raw reply with the converter named by the item's tag, and
 * keeps the number as an index into the table. Convert then uses the chosen arrangement to place
 * each incoming byte before BitConverter decodes the buffer. Initialize must run before Convert,
 * because the table is only built there.
 */
using System;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using SOLRELIO.Data;
using System.IO;

namespace SOLRELIO.Modbus
{
    public class DeviceToHostFloatConverter : DeviceToHostConverter, IDeviceToHostConverter
    {
        /// <summary>
        /// Index into _FloatByteOrders taken from the device, and it stays 0 (the first
        /// arrangement) when the read in Initialize does not succeed.
        /// </summary>
        protected int _FloatByteOrder;
        protected UInt32[] _FloatByteOrders;

        public DeviceToHostFloatConverter(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            
        }

        public override void Initialize()
        {
            // Each entry packs four target indexes, lowest byte first, so the nth byte read goes
            // to the buffer index in bits 8n to 8n+7. For example, 0x02030001 sends bytes one to
            // four to indexes 1, 0, 3 and 2.
            _FloatByteOrders = new UInt32[]
            {
                0x00010203,
                0x02030001,
                0x01000302,
                0x03020100
            };
           SOLRELIO.Modbus.ModbusItem modbusItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition("FloatingPointByteOrderCode"));

            SOLRELIO.Common.DiagnosticInfo diagonasticInfo= null;
            SOLRELIO.Modbus.ModbusItemValueResult result = null;
            if (StatusCode.IsGood(m_DataSource.Read(new OperationContext(), modbusItem, out result, out diagonasticInfo)))
            {
                // The data source returns the raw reply as a byte array, and the decoded number
                // replaces result.Value through the ref parameter before it is turned into the
                // index.
                if (result.Value != null)
                { 
                SOLRELIO.Modbus.IDeviceToHostConverter converter = this.m_DataSource.GetDeviceToHostConvertor(modbusItem.Tag.DeviceToHostConverter);
                System.IO.MemoryStream stream = new MemoryStream(result.Value as byte[]);
                converter.Convert(stream, ref result);
                }
                _FloatByteOrder = System.Convert.ToInt32(result.Value);
                     
            }
        }

        #region IDeviceToHostConverter Members
        public void Convert(System.IO.MemoryStream messageStream, ref SOLRELIO.Modbus.ModbusItemValueResult dataItem)
        {
            byte[] bytes = new byte[4];

            UInt32 arrangement =  this._FloatByteOrders[this._FloatByteOrder];
            bytes[arrangement & 0xFF] = (byte)messageStream.ReadByte();
            bytes[(arrangement >> (1 * 8)) & 0xFF] = (byte)messageStream.ReadByte();
            bytes[(arrangement >> (2 * 8)) & 0xFF] = (byte)messageStream.ReadByte();
            bytes[(arrangement >> (3 * 8)) & 0xFF] = (byte)messageStream.ReadByte();
            
                        
            dataItem.Value = BitConverter.ToSingle(bytes, 0);
            
        }


        #endregion
    }
}
