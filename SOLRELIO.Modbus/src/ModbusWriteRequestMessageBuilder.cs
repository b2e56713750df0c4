using System.IO;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Packs a write request frame as an RTU message with its CRC. A single coil or register write
    /// (FC 5, 6) carries the two value bytes after the address; a multiple write (FC 15, 16) carries
    /// the quantity, the byte count and the data.
    /// </summary>
    public class ModbusWriteRequestMessageBuilder : IModbusMessageBuilder
    {
        public byte[] BuildMessage(ModbusFrame frame)
        {
            var message = new MemoryStream();
            message.WriteByte(frame.SlaveAddress);
            message.WriteByte(frame.FunctionCode);
            message.WriteByte((byte)(frame.Address >> 8));
            message.WriteByte((byte)frame.Address);
            if (frame.FunctionCode == ModbusFunctionCode.WriteMultipleCoils || frame.FunctionCode == ModbusFunctionCode.WriteMultipleRegisters)
            {
                message.WriteByte((byte)(frame.Quantity >> 8));
                message.WriteByte((byte)frame.Quantity);
                message.WriteByte(frame.DataCount);
                message.Write(frame.Data, 0, frame.DataCount);
            }
            else
            {
                message.Write(frame.Data, 0, 2);
            }
            return AppendCrc(message);
        }

        /// <summary>
        /// Appends the RTU CRC of the bytes written so far and returns the whole message.
        /// </summary>
        internal static byte[] AppendCrc(MemoryStream message)
        {
            byte[] body = message.ToArray();
            int crc = ModbusHelper.ModbusComputeRTUCRC(body, 0, body.Length);
            message.WriteByte((byte)(crc >> 8));
            message.WriteByte((byte)crc);
            return message.ToArray();
        }
    }
}
