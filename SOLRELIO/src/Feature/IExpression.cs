namespace SOLRELIO.Feature
{
    /// <summary>
    /// Evaluates an expression string to true or false.
    /// </summary>
    public interface IExpression
    {
        bool Evaluate(string expression);
    }
}
