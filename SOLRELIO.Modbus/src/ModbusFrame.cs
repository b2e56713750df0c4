/*
 * Holds the fields of one Modbus message, request or response, as plain properties: slave address,
 * function code, start address, quantity, byte count, data, checksum and error details. It also
 * keeps packed and unpacked byte buffers. No member encodes, decodes or checks anything, so the
 * fields agree with each other only as far as the code that builds or parses frames keeps them so.
 */
using System.Text;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Serial protocl application data unit
    /// </summary>
    public class ModbusFrame
    {
        private byte _SlaveAddress;
        private byte _FunctionCode;
        private byte _DataCount;
        private byte[] _Data;
        private int _CheckSum;
        private short _Quantity;
        private byte _ErrorCode;
        // Error response message doesn't contains data
        private short _Address;

        /// <summary>
        /// These two buffers are kept apart from Data, and this class never derives one from
        /// another. Each must be set by whoever fills the frame.
        /// </summary>
        private byte[] m_UnpackedData;
        private byte[] m_PackedData;


        private bool _ErrorFrame;


        /// <summary>
        /// Construct the frame which contains packet data
        /// </summary>
        public ModbusFrame()
        {
        }

        /// <summary>
        /// Construct the query packet
        /// </summary>
        public ModbusFrame(byte slaveAddress, byte functionCode, short startingAddress, short quantity)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            Address = startingAddress;
            Quantity = quantity;
        }

        /// <summary>
        /// Full form: frameError sets IsErrorFrame, and errorCode holds the error code. CheckSum
        /// and the packed and unpacked buffers are not set here.
        /// </summary>
        public ModbusFrame(byte slaveAddress, byte functionCode, short startingAddress, byte dataCount, byte[] data,
                           short quantity, byte errorCode, bool frameError)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            Address = startingAddress;
            DataCount = dataCount;
            Data = data;
            Quantity = quantity;
            ErrorCode = errorCode;
            IsErrorFrame = frameError;
        }

        public short Quantity
        {
            get { return _Quantity; }
            set { _Quantity = value; }
        }

        public short Address
        {
            get { return _Address; }
            set { _Address = value; }
        }

        public byte[] PackedData
        {
            get
            {
                return m_PackedData;
            }
            set
            {
                m_PackedData = value;
            }
        }

        public byte[] UnpackedData
        {
            get
            {
                return m_UnpackedData;
            }
            set
            {
                m_UnpackedData = value;
            }
        }

        public byte SlaveAddress
        {
            get
            {
                return _SlaveAddress;
            }
            set
            {
                _SlaveAddress = value;
            }
        }

        public byte FunctionCode
        {
            get
            {
                return _FunctionCode;
            }
            set
            {
                _FunctionCode = value;
            }
        }

        public byte DataCount
        {
            get
            {
                return _DataCount;
            }
            set
            {
                _DataCount = value;
            }
        }

        public byte[] Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }
        public int CheckSum
        {
            get
            {
                return _CheckSum;
            }
            set
            {
                _CheckSum = value;
            }
        }

        public bool IsErrorFrame
        {
            get { return _ErrorFrame; }
            set { _ErrorFrame = value; }
        }

        public byte ErrorCode
        {
            get { return _ErrorCode; }
            set { _ErrorCode = value; }
        }

        /// <summary>
        /// Shows slave address, function code and start address on separate lines. Quantity, data
        /// and error fields are left out.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();
            str.Append("Slave Address: " + SlaveAddress);
            str.AppendLine();
            str.Append("Function Code: " + FunctionCode);
            str.AppendLine();
            str.Append("Start Address: " + Address);
            return str.ToString();
        }
    }
}
