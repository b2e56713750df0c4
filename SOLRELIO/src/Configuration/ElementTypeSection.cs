/*
 * Parses the element type section. Each add element becomes an ElementTypeDefinition whose types
 * the owning configuration resolves before the definition is stored, and each remove drops a
 * stored definition by name. The section keeps its own reference to the configuration for that
 * resolution.
 */
using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Reads configurationElementTypeSection, the section every other section's parser needs
    /// first: &lt;add name="..." type="Namespace.Class, Assembly" objectType="..."/&gt; maps an
    /// element type name to its classes, &lt;remove name="..."/&gt; drops a mapping read before.
    /// </summary>
    public class ElementTypeSection : Section
    {
        #region Private Variables

        /// <summary>
        /// Needed to call ResolveTypes on each added definition.
        /// </summary>
        private Configuration _OwnerConfiguration;

        #endregion

        #region Constructor

        public ElementTypeSection(string name, Configuration configuration, ILogger logger)
            : base(name, configuration, logger)
        {
            _OwnerConfiguration = configuration;
        }
        #endregion

        #region Base Class Overrides

        public override void Process(ConfigXmlReader configXmlReader)
        {
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

            // Records the depth at which the section starts in the XML.
            Depth = configXmlReader.Depth;
            // Moves onto the section element itself; its children follow.
            configXmlReader.Read();

            // Runs until the reader has no more nodes; end elements, text and comments fail the
            // start-element test and are skipped.
            while (configXmlReader.Read())
            {
                if (!configXmlReader.IsStartElement())
                {
                    continue;
                }

                // Read once for every element, because both add and remove use it.
                string name = configXmlReader.GetAttribute("name");

                switch (configXmlReader.Name)
                {
                    case "add":
                        {
                            ElementTypeDefinition definition = new ElementTypeDefinition();
                            definition.Name = name;
                            definition.Type = configXmlReader.GetAttribute("type");
                            definition.ObjectTypeName = configXmlReader.GetAttribute("objectType");
                            definition.Depth = configXmlReader.Depth;
                            // Types are resolved before AddElement, so a definition is stored with
                            // its classes already resolved; if resolution throws, nothing is added
                            // and the exception leaves Process.
                            _OwnerConfiguration.ResolveTypes(definition);
                            AddElement(definition);
                            break;
                        }
                    case "remove":
                        {
                            // Removal takes effect in document order, so an add after a remove of
                            // the same name stores it again.
                            RemoveElement(name);
                            break;
                        }
                    default:
                        {
                            // Unknown elements are logged with file and line and then skipped;
                            // parsing goes on.
                            Log.Error(string.Format("Unknown element {0} in {1} of {2} at line {3}",
                                configXmlReader.Name, Name, configXmlReader.Filename, configXmlReader.LineNumber));
                            break;
                        }
                }
            }
        }

        #endregion
    }
}
