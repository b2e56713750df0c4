/*
 * A bit-equality comparison node that adds nothing to the comparison fields it inherits.
 */
namespace SOLRELIO.Modbus
{
    public class BitEqualExpressionDefinition:
        ComparisionExpressionDefinition
    {
        public BitEqualExpressionDefinition()
            : base()
        { }
    }
}
