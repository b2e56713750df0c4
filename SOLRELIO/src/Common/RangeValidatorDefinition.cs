/*
 * Holds the lower and upper limits read from a range validator's configuration.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Limits of a range validator.
    /// </summary>
    [Serializable]
    public class RangeValidatorDefinition : ValidatorDefinition
    {
        #region Constructor

        public RangeValidatorDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Limits are kept as text; this class neither parses them nor checks their order.
        /// </summary>
        [ConfigXMLField("minValue")]
        public string minValue { get; set; }

        [ConfigXMLField("maxValue")]
        public string maxValue { get; set; }

        #endregion
    }
}
