/*
 * Marks a logical NOT node in configured expressions and adds no fields.
 */
namespace SOLRELIO.Modbus
{
    public class NotExprDefinition:
        ExpressionDefinition
    {
        public NotExprDefinition()
            : base()
        { }
    }
}
