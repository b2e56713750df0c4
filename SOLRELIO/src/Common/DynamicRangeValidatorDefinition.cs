using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A range validator whose range depends on another variable.
    /// </summary>
    [Serializable]
    public class DynamicRangeValidatorDefinition : ValidatorDefinition
    {
        #region Constructor

        public DynamicRangeValidatorDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Name of the dynamic range (dynamicRangeSection).
        /// </summary>
        [ConfigXMLField("dependsOn")]
        public string dependsOn { get; set; }

        #endregion
    }
}
