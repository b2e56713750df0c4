using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// True when any of its child expressions is true.
    /// </summary>
    [Serializable]
    public class OrExprDefinition : ExpressionDefinition
    {
        #region Constructor

        public OrExprDefinition()
        {
        }
        #endregion
    }
}
