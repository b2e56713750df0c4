using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A text block that counts time.
    /// </summary>
    [Serializable]
    public class TimerDefinition : ControlDefinition
    {
        [ConfigXMLField("fieldWidth")]
        public string FieldWidth { get; set; }

        [ConfigXMLField("fontWeight")]
        public string FontWeight { get; set; }
    }
}
