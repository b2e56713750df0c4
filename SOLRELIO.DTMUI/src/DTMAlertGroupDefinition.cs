using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A group of DTM alerts (its children are DTMAlertDefinitions); Group names the group the alerts are shown under.
    /// </summary>
    [Serializable]
    public class DTMAlertGroupDefinition : ControlDefinition
    {
        [ConfigXMLField("group")]
        public string Group { get; set; }
    }
}
