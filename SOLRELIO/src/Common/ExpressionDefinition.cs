using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Base of the expressions of a condition.
    /// </summary>
    [Serializable]
    public class ExpressionDefinition : ElementDefinition
    {
        #region Constructor

        public ExpressionDefinition()
        {
        }
        #endregion
    }
}
