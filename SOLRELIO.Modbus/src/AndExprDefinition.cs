/*
 * Marks a logical AND node in configured expressions and adds no fields.
 */
namespace SOLRELIO.Modbus
{
    public class AndExprDefinition:
        ExpressionDefinition
    {
        public AndExprDefinition()
            : base()
        { }
    }
}
