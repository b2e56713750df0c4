using System;
using System.Text;

using SOLRELIO.Data;
using System.IO;
using SOLRELIO.Common; //for StatusCode
using SOLRELIO.Util;


namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Writes a float as four bytes in the device's byte order. The order is chosen by a code read
    /// from the device in Initialize.
    /// </summary>
    public class HostToDeviceFloatConverter : HostToDeviceConverter, IHostToDeviceConverter
    {
        protected int m_FloatByteOrder;
        protected UInt32[] m_FloatByteOrders;

        public HostToDeviceFloatConverter(IModbusDataSource dataSource, SOLRELIO.Util.ILogger logger)
            : base(dataSource, logger)
        {
            _Log = logger;

        }

        public override void Initialize()
        {
            //can not rely on FloatingPointByteOrderCode section being in json config file
            m_FloatByteOrders = new uint[] { 0x00010203, 0x02030001, 0x01000302, 0x03020100 };

            try
            {
                //find floating point byte order
                var floatByteOrder = new ModbusItem(_DataSource.ModbusConfiguration.GetDataItemDefinition("FloatingPointByteOrderCode"));

                DiagnosticInfo SOLRELIODiagInfo = null;
                ModbusItemValueResult rv=null;
                if (StatusCode.IsGood(_DataSource.Read( new OperationContext(), floatByteOrder, out rv, out SOLRELIODiagInfo)))
                {
                    if (rv.Value!=null)
                    {
                        IDeviceToHostConverter c = (IDeviceToHostConverter)_DataSource.GetDeviceToHostConvertor(floatByteOrder.Tag.DeviceToHostConverter);
                        MemoryStream ms = new MemoryStream(rv.Value as byte[]);                      
                        c.Convert(ms, ref rv);
                    }
                    // The code read from the device must be 0 to 3. Any other value makes Convert
                    // throw an IndexOutOfRange exception.
                    m_FloatByteOrder = System.Convert.ToInt32(rv.Value);
                    

                }
                else
                {

                    _Log.Error("HostToDeviceFloatConverter::Initialize: Unable to read FloatingPointByteOrderCode");
                  

                }
            }
            catch (Exception e)
            {

                _Log.Exception("Exception Captured in IHosttoDeviceConverter",e);  
               
            }
        }
        /// <summary>
        /// Initialize must run first, or m_FloatByteOrders is null.
        /// </summary>
        public void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream)
        {
            var converted = BitConverter.GetBytes(System.Convert.ToSingle(modbusItem.Value));


            /*
             * modbusItem.ByteOffset/Length refer to how the bytes are actually
             * represented physically in the PLC.  It is how the float is stored in the PLC
             * in terms of its member bytes.  Thus, it is directly correlated with the float
             * byte order.  Ex: ReverseBytes, This last is interesting because offset and length
             * are not what you'd expect (3,1) as can be expected with other bytes. They are (0,4)
             * 
             */

            UInt32 floatByteOrder = m_FloatByteOrders[m_FloatByteOrder];


            // Each byte of the order word, taken from least significant to most, picks a source
            // byte. For example, 0x02030001 writes bytes 1, 0, 3, 2 of the float.
            memStream.WriteByte(converted[(int)(floatByteOrder & 0xFF)]);
            memStream.WriteByte(converted[(int)((floatByteOrder >> 8) & 0xFF)]);
            memStream.WriteByte(converted[(int)((floatByteOrder >> 16) & 0xFF)]);
            memStream.WriteByte(converted[(int)((floatByteOrder >> 24))]);
            
            
        }
    }
}
