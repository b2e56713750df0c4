/*
 * Service codes for a single-attribute get and for reads and writes of coils, discrete inputs and
 * registers.
 */
namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Modbus Function Codes
    /// </summary>
    public enum ModbusServiceCode
    {
        GetAttributeSingle = 0x0E,

        ReadDiscreteInputs = 0x4B,

        ReadCoils = 0x4C,

        ReadInputRegisters = 0x4D,

        ReadHoldingRegisters = 0x4E,

        WriteCoils = 0x4F,

        WriteHoldingRegisters = 0x50

    }
}
