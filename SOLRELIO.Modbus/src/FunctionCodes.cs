namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Function codes of the writes that span more than one coil or register.
    /// </summary>
    public enum FunctionCodes : byte
    {
        WriteMultipleCoils = 0x0F,

        WriteHoldingRegisters = 0x10,
    }
}
