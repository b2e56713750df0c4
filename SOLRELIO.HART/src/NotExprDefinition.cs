namespace SOLRELIO.HART
{
    /// <summary>
    /// Not Expression definition.
    /// </summary>
    public class NotExprDefinition : ExpressionDefinition
    {
        #region Constructors

        /// <summary>
        /// The constructor for the NotExprDefinition.
        /// </summary>
        public NotExprDefinition()
        {
        }
        #endregion Constructors
    }
}
