using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An alert: the items that say it is active, acknowledged and how severe it is, its code, texts and
    /// the actions offered (first child, AlertActionsDefinition).
    /// </summary>
    [Serializable]
    public class AlertDefinition : ControlDefinition
    {
        [ConfigXMLField("code")]
        public string Code { get; set; }

        [ConfigXMLField("resolution")]
        public string Resolution { get; set; }

        [ConfigXMLField("activeItemName")]
        public string ActiveItemName { get; set; }

        [ConfigXMLField("acknowledgeItemName")]
        public string AcknowledgeItemName { get; set; }

        [ConfigXMLField("severityItemName")]
        public string SeverityItemName { get; set; }
    }
}
