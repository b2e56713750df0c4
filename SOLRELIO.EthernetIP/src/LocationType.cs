namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Modbus Location Type
    /// </summary>
    public enum LocationType
    {
        /// <summary>
        /// Coil Status
        /// </summary>
        Coil = 0,

        /// <summary>
        /// Discrete Input Status
        /// </summary>
        InputBit = 1,

        /// <summary>
        /// Input Register
        /// </summary>
        InputRegister = 2,

        /// <summary>
        /// Holding Register
        /// </summary>
        HoldingRegister = 3,

        /// <summary>
        /// Not one of the four Modbus tables.
        /// </summary>
        Complex = 4,

        /// <summary>
        /// The coil table under the name the write commands use.
        /// </summary>
        CoilOutputBit = Coil
    }

    /// <summary>
    /// Modbus Error Codes
    /// </summary>
    /// <remarks>
    /// As described in Modbus Over serial line specification and Implementation guide section 5.3
    /// </remarks>
    public enum ModbusFrameErrorCodes : byte
    {
        /// <summary>
        /// Each value is the function code with the high bit set, as in an exception reply.
        /// </summary>
        ReadCoilsError = 0x81,
        ReadHoldingRegistersError = 0x83,
        ReadInputRegistersError = 0x84,
        WriteSingleCoilError = 0x85
    }
}
