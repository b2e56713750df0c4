/*
 * Declares configuration classes for comparison and arithmetic expressions: greater-than,
 * greater-than-or-equal, add, subtract, multiply and divide. None of them adds fields to
 * ExpressionDefinition, so only the type tells one from another.
 */
namespace SOLRELIO.Modbus
{
    /// <summary>
    /// It sits outside the Number Expressions region but has the same empty shape as the classes
    /// inside it.
    /// </summary>
    public class GreaterThanExprDefinition:
        ExpressionDefinition
    {
        public GreaterThanExprDefinition()
            : base() 
        { }
    }
    #region Number Expressions
    public class GreaterThanorEqualtoExprDefinition:
        ExpressionDefinition
    {
        public GreaterThanorEqualtoExprDefinition()
            : base()
        { }
    }
    public class AddExprDefinition:
        ExpressionDefinition
    {
        public AddExprDefinition()
            : base()
        { }
    }
    public class SubtractExprDefinition:
        ExpressionDefinition
    {
        public SubtractExprDefinition()
            : base()
        { }
    }
    public class MultiplyExprDefinition:
        ExpressionDefinition
    {
        public MultiplyExprDefinition()
            : base()
        { }
    }
    public class DivideExprDefinition:
        ExpressionDefinition
    {
        public DivideExprDefinition()
            : base()
        { }
    }
    #endregion
}
