using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// One range; its Name is the value of the controlling variable it applies to.
    /// </summary>
    [Serializable]
    public class RangeDefinition : ElementDefinition
    {
        #region Constructor

        public RangeDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("minValue")]
        public string minValue { get; set; }

        [ConfigXMLField("maxValue")]
        public string maxValue { get; set; }

        #endregion
    }
}
