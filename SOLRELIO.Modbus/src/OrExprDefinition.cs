/*
 * Marks a logical OR node in configured expressions and adds no fields.
 */
namespace SOLRELIO.Modbus
{
    public class OrExprDefinition:
        ExpressionDefinition
    {
        public OrExprDefinition()
            : base()
        { }
    }
}
