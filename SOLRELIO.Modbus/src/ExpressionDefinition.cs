/*
 * Common base of the expression definition types here; it adds nothing to ElementDefinition.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    public class ExpressionDefinition:
        ElementDefinition
    {
        public ExpressionDefinition()
            : base()
        { }
    }
}
