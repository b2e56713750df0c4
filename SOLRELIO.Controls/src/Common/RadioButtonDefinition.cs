using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A radio button of one enumeration item; buttons of one GroupName exclude each other.
    /// </summary>
    [Serializable]
    public class RadioButtonDefinition : ControlDefinition
    {
        [ConfigXMLField("groupName")]
        public string GroupName { get; set; }

        [ConfigXMLField("toolTip")]
        public string ToolTip { get; set; }

        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("imageMargin")]
        public string ImageMargin { get; set; }

        [ConfigXMLField("radiobuttonMargin")]
        public string RadiobuttonMargin { get; set; }
    }
}
