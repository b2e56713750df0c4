/*
 * States for stepping through a Modbus frame; Delimiter, CheckByte and CRLF match ASCII framing,
 * while Identifier through UnitIdentifier match the TCP header fields.
 */
namespace SOLRELIO.Modbus
{
    public enum ModbusFrameState
    {
        None,
        Delimiter,
        SlaveAddress,
        FunctionCode,
        Address,
        Exception,
        ByteCount,
        RegisterCount,
        DataCount,
        Data,
        CheckByte,
        CRLF,
        Ready,
        Error,
        Identifier,
        Protocol,
        MessageLength,
        UnitIdentifier
    }
}
