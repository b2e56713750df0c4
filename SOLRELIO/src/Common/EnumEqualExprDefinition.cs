using System;

namespace SOLRELIO.Common
{
    /// <summary>
    /// True when the enumerated variable holds PreCondition.
    /// </summary>
    [Serializable]
    public class EnumEqualExprDefinition : ComparisonExpressionDefinition
    {
        #region Constructor

        public EnumEqualExprDefinition()
        {
        }
        #endregion
    }
}
