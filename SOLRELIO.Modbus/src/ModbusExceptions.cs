/*
 * Named byte values for exception codes, each kept as a static readonly field.
 */
namespace SOLRELIO.Modbus
{
    public class ModbusExceptions
    {
        public static readonly byte FunctionCodeNotSupported = 0x01;
        public static readonly byte QuantityOfInputOutsideRange = 0x02;
        public static readonly byte StartAddressOrQualityInputNotOK = 0x03;
        public static readonly byte ReadDiscreateInputNotOK = 0x04;
    }
}
