using System;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Reads a response message (slave address first; an RTU trailer after the PDU is ignored) into
    /// a frame: the data bytes of a read, the echoed address and value or quantity of a write, or
    /// the exception code of an exception reply (function code with bit 0x80 set).
    /// </summary>
    public class ModbusResponseMessageParser : IModbusMessageParser
    {
        public ModbusFrame Parse(byte[] buffer)
        {
            byte slaveAddress = buffer[0];
            byte functionCode = buffer[1];
            if ((functionCode & 0x80) == 0x80)
                return new ModbusFrame(slaveAddress, functionCode, 0, 0, null, 0, buffer[2], true);

            switch (functionCode)
            {
                case ModbusFunctionCode.ReadCoils:
                case ModbusFunctionCode.ReadDiscreteInputs:
                case ModbusFunctionCode.ReadHoldingRegisters:
                case ModbusFunctionCode.ReadInputRegisters:
                    byte dataCount = buffer[2];
                    byte[] data = new byte[dataCount];
                    Array.Copy(buffer, 3, data, 0, dataCount);
                    return new ModbusFrame(slaveAddress, functionCode, 0, dataCount, data, 0, 0, false);

                case ModbusFunctionCode.WriteSingleCoil:
                case ModbusFunctionCode.WriteSingleRegister:
                    byte[] value = new byte[2];
                    Array.Copy(buffer, 4, value, 0, 2);
                    return new ModbusFrame(slaveAddress, functionCode, (short)ModbusHelper.ConvertRtuToInt(buffer, 2, 2), 2, value, 1, 0, false);

                case ModbusFunctionCode.WriteMultipleCoils:
                case ModbusFunctionCode.WriteMultipleRegisters:
                    return new ModbusFrame(slaveAddress, functionCode, (short)ModbusHelper.ConvertRtuToInt(buffer, 2, 2), 0, null,
                                           (short)ModbusHelper.ConvertRtuToInt(buffer, 4, 2), 0, false);

                default:
                    throw new ModbusException(ModbusErrors.InvalidFunctionCode);
            }
        }
    }
}
