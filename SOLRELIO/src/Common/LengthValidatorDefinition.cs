/*
 * Holds the minimum and maximum string lengths read from a length validator's configuration.
 */
using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Length limits of a string length validator.
    /// </summary>
    [Serializable]
    public class LengthValidatorDefinition : ValidatorDefinition
    {
        #region Constructor

        public LengthValidatorDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Filled from the minLength and maxLength attributes; nothing here checks that minLength
        /// does not exceed maxLength.
        /// </summary>
        [ConfigXMLField("minLength")]
        public int minLength { get; set; }

        [ConfigXMLField("maxLength")]
        public int maxLength { get; set; }

        #endregion
    }
}
