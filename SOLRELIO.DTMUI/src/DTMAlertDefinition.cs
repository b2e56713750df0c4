using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An alert of the DTM alert widgets: its code, texts (resource keys in Label, Description and Resolution), image,
    /// the item that gives its severity, the widget that shows its details, and as children the links to other use
    /// cases offered with it.
    /// </summary>
    [Serializable]
    public class DTMAlertDefinition : ControlDefinition
    {
        [ConfigXMLField("alertCode")]
        public string AlertCode { get; set; }

        [ConfigXMLField("resolution")]
        public string Resolution { get; set; }

        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("additionalInfoWidget")]
        public string AdditionalInfoWidget { get; set; }

        [ConfigXMLField("severity")]
        public string Severity { get; set; }
    }
}
