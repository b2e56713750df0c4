/*
 * Exception response function codes are the request function code with its high bit set, so 0x83
 * answers function 0x03.
 */
namespace SOLRELIO.Modbus
{
    public enum ModbusFrameErrorCodes : byte
    {
        ReadCoilsError = 0x81,

        ReadHoldingRegistersError = 0x83,

        ReadInputRegistersError = 0x84,

        WriteSingleCoilError = 0x85,
    }
}
