using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Compares the value of a variable with PreCondition.
    /// </summary>
    [Serializable]
    public class ComparisonExpressionDefinition : ExpressionDefinition
    {
        #region Constructor

        public ComparisonExpressionDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Name of the variable compared.
        /// </summary>
        [ConfigXMLField("varName")]
        public string VarName { get; set; }

        /// <summary>
        /// Name of the variable read for the comparison, when not VarName.
        /// </summary>
        [ConfigXMLField("dependsOn")]
        public string DependsOn { get; set; }

        /// <summary>
        /// The value the variable is compared with.
        /// </summary>
        [ConfigXMLField("preCondition")]
        public object PreCondition { get; set; }

        #endregion
    }
}
