using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A fixed text (its label) with its font and alignment.
    /// </summary>
    [Serializable]
    public class StaticTextBlockDefinition : ControlDefinition
    {
        [ConfigXMLField("textWrapping")]
        public string TextWrapping { get; set; }

        [ConfigXMLField("fontWeight")]
        public string FontWeight { get; set; }

        [ConfigXMLField("fontSize")]
        public int FontSize { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }
    }
}
