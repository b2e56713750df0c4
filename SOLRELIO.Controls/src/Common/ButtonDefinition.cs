using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A button: ActionType "UseCase", "Event" or "Operation" says what Action names.
    /// </summary>
    [Serializable]
    public class ButtonDefinition : ControlDefinition
    {
        [ConfigXMLField("action")]
        public string Action { get; set; }

        [ConfigXMLField("actionType")]
        public string ActionType { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }
    }
}
