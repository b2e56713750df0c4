using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A named condition. In conditionSection its first child is the expression to evaluate; in a
    /// dynamic range it selects its variable and ranges when IncludeIf matches the feature set.
    /// </summary>
    [Serializable]
    public class ConditionDefinition : ElementDefinition
    {
        #region Constructor

        public ConditionDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        [ConfigXMLField("variableName")]
        public string variableName { get; set; }

        #endregion
    }
}
