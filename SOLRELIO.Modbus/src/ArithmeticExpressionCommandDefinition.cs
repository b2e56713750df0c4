/*
 * Configures a logical-expression command definition to be read through the command named
 * ArithmeticExpressionReadCommand; everything else is inherited.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    public class ArithmeticExpressionCommandDefinition : LogicalExpressionCommandDefinition
    {
        public ArithmeticExpressionCommandDefinition()
        {
            ReadCommand = "ArithmeticExpressionReadCommand";
        }
    }
}
