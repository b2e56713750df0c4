using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A method widget (wizard): its "View" element holds the MethodPageDefinitions, its
    /// "methodPaths" element the paths through them. The wizard starts with DefaultMethodPath, or,
    /// without one, with the path the first page of the "OptionFlow" path chooses.
    /// </summary>
    [Serializable]
    public class MethodWidgetDefinition : WidgetDefinition
    {
        [ConfigXMLField("defaultMethodPath")]
        public string DefaultMethodPath { get; set; }

        public ElementDefinition View
        {
            get { return GetElement("View") as ElementDefinition; }
        }
    }
}
