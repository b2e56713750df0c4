namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Modbus Frame States
    /// </summary>
    /// <remarks>
    /// State orders are consistent with "Modbus over serial line specification and implementation guide Section 2.5"
    /// </remarks>
    public enum ModbusFrameState
    {
        None = 0,
        /// <summary>
        /// Declaration order follows the frame layout, so members must not be reordered.
        /// </summary>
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
        /// <summary>
        /// The last four members are for the header fields of the TCP frame.
        /// </summary>
        Identifier,
        Protocol,
        MessageLength,
        UnitIdentifier

    }
}
