using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// One named state of a state item: its Value is reported when its expression (first child)
    /// holds, or, for an enum state item, when the item's integer equals EnumValue.
    /// </summary>
    public class StateItemDefinition : ElementDefinition
    {
        [ConfigXMLField("enumValue")]
        public int EnumValue { get; set; }
    }
}
