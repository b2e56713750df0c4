using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// Chooses a process variable; ControlType "PVTextControl" shows its value, and ConstantItemName names
    /// the item that holds a constant value.
    /// </summary>
    [Serializable]
    public class PVAssignmentDefinition : ControlDefinition
    {
        [ConfigXMLField("controlType")]
        public string ControlType { get; set; }

        [ConfigXMLField("constantItemName")]
        public string ConstantItemName { get; set; }
    }
}
