/*
 * The StateInfo XML element is a collection of state definitions. Each definition is an element
 * with an integer read from the priority attribute.
 */
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    [ConfigXMLRoot("StateInfo", "", typeof(HartStateDefinitionCollection))]
    public class HartStateInfoDefinition : ConfigurationElementCollection
    {

    }

    public class HartStateDefinition : ElementDefinition
    {
        [ConfigXMLField("priority")]
        public int Priority { get; set; }
    }
}
