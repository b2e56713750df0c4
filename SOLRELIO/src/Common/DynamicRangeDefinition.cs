using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Ranges chosen by the value of a variable (dynamicRangeSection). Children are RangeDefinitions,
    /// or ConditionDefinitions holding RangeDefinitions when the variable depends on the feature set.
    /// </summary>
    [Serializable]
    public class DynamicRangeDefinition : ElementDefinition
    {
        #region Constructor

        public DynamicRangeDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("variableName")]
        public string variableName { get; set; }

        #endregion
    }
}
