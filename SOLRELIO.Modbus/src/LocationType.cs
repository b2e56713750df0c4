/*
 * Names the four Modbus data tables: coils, discrete inputs, input registers and holding
 * registers.
 */
namespace SOLRELIO.Modbus
{
    public enum LocationType
    {
        Coil,

        InputBit,

        InputRegister,

        HoldingRegister,
    }
}
