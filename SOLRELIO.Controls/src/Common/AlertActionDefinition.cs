using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// An action offered for an alert: a button of ButtonType that runs the operation Action; Text is the
    /// localized button text.
    /// </summary>
    [Serializable]
    public class AlertActionDefinition : ElementDefinition
    {
        [ConfigXMLField("buttonType")]
        public string ButtonType { get; set; }

        [ConfigXMLField("action")]
        public string Action { get; set; }

        [ConfigXMLField("text")]
        public string Text { get; set; }
    }
}
