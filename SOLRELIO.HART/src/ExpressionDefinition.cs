namespace SOLRELIO.HART
{
    using SOLRELIO.Configuration;

    /// <summary>
    /// Expression definition is the base class for all expressions.
    /// </summary>
    public class ExpressionDefinition : SOLRELIO.Configuration.ElementDefinition
    {
        #region Constructors

        /// <summary>
        /// The constructor for the ExpressionDefinition.
        /// </summary>
        public ExpressionDefinition()
        {
        }
        #endregion Constructors
    }
}
