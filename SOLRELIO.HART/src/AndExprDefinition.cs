namespace SOLRELIO.HART
{
    /// <summary>
    /// And Expression definition.
    /// </summary>
    public class AndExprDefinition : ExpressionDefinition
    {
        #region Constructors

        /// <summary>
        /// The constructor for the AndExprDefinition.
        /// </summary>
        public AndExprDefinition()
        {
        }
        #endregion Constructors
    }
}
