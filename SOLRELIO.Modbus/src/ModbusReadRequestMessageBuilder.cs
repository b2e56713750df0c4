using System.IO;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Packs a read request frame as an RTU message: slave address, function code, start address,
    /// quantity and the CRC (a TCP channel drops the CRC and puts its own header in front).
    /// </summary>
    public class ModbusReadRequestMessageBuilder : IModbusMessageBuilder
    {
        public byte[] BuildMessage(ModbusFrame frame)
        {
            var message = new MemoryStream();
            message.WriteByte(frame.SlaveAddress);
            message.WriteByte(frame.FunctionCode);
            message.WriteByte((byte)(frame.Address >> 8));
            message.WriteByte((byte)frame.Address);
            message.WriteByte((byte)(frame.Quantity >> 8));
            message.WriteByte((byte)frame.Quantity);
            return ModbusWriteRequestMessageBuilder.AppendCrc(message);
        }
    }
}
