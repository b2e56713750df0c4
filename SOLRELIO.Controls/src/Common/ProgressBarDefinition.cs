using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A progress bar of a data item between Minimum and Maximum.
    /// </summary>
    [Serializable]
    public class ProgressBarDefinition : ControlDefinition
    {
        [ConfigXMLField("minimum")]
        public int Minimum { get; set; }

        [ConfigXMLField("maximum")]
        public int Maximum { get; set; } = 100;
    }
}
