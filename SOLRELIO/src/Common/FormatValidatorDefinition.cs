using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Format of a format validator, such as "5d", "5.2f" or a character class name.
    /// </summary>
    [Serializable]
    public class FormatValidatorDefinition : ValidatorDefinition
    {
        #region Constructor

        public FormatValidatorDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("format")]
        public string format { get; set; }

        #endregion
    }
}
