/*
 * An operand node that reuses all the comparison fields: register, pre-condition, index and
 * length.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class OperandExpressionDefinition:ComparisionExpressionDefinition
    {
        public OperandExpressionDefinition()
            : base()
        { }
    }
}
