namespace SOLRELIO.HART
{
    /// <summary>
    /// OR Expression definition.
    /// </summary>
    public class OrExprDefinition : ExpressionDefinition
    {
        #region Constructors

        /// <summary>
        /// The constructor for the OrExprDefinition.
        /// </summary>
        public OrExprDefinition()
        {
        }
        #endregion Constructors
    }
}
