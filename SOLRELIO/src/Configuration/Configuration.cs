using System;
using System.IO;
using System.Xml;
using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A configuration read from XML files, and the base of the configurations that index what they
    /// read. The root element of a file holds the
    /// sections; each section is read into a Section kept as a child of the configuration, so
    /// GetSection, ContainsElement and GetElement find it by its element name.
    /// configurationElementTypeSection maps element type names to classes and must come before the
    /// sections that use it; every other section is read by SmartParserSection (add, refine,
    /// remove and insert nodes, attributes mapped through ConfigXMLField). Loading a second file
    /// into the same configuration adds to and refines the sections read before.
    /// </summary>
    public class Configuration : ConfigurationElement, IConfiguration
    {
        #region Constants

        /// <summary>
        /// The section that maps element type names to classes.
        /// </summary>
        public const string ConfigurationElementTypeSectionName = "configurationElementTypeSection";

        #endregion

        #region Protected Members

        protected ILogger _Log;

        #endregion

        #region Private Variables

        private ITypeLoader _TypeLoader;

        #endregion

        #region Constructors

        /// <summary>
        /// The type loader loads the classes named in the file that are not loaded yet.
        /// </summary>
        public Configuration(ITypeLoader typeLoader, ILogger logger)
        {
            _TypeLoader = typeLoader;
            _Log = logger;
        }

        /// <summary>
        /// For callers that log through NLog; the logger is wrapped as an ILogger.
        /// </summary>
        public Configuration(ITypeLoader typeLoader, NLog.Logger logger)
            : this(typeLoader, new Logger(logger))
        {
        }
        #endregion

        #region Public Accessors

        public ITypeLoader TypeLoader
        {
            get { return _TypeLoader; }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Reads the file at path. A relative path is taken from the current directory, else from
        /// the application folder, else from the folder of this assembly; '\' and '/' both
        /// separate folders. Returns false, after logging, when no path is given, the file is
        /// missing or it is not well-formed XML.
        /// </summary>
        public virtual bool Load(string path)
        {
            string fileName = string.IsNullOrEmpty(path) ? null : ResolvePath(path);
            if (fileName == null)
            {
                _Log.Error("Configuration::Load: configuration file not found: " + path);
                return false;
            }

            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                settings.IgnoreProcessingInstructions = true;

                using (XmlReader reader = XmlReader.Create(fileName, settings))
                {
                    // The root element only groups the sections.
                    reader.MoveToContent();
                    reader.Read();

                    while (!reader.EOF)
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            reader.Read();
                            continue;
                        }

                        string sectionName = reader.Name;
                        Section section = GetSection(sectionName) ?? CreateSection(sectionName);

                        using (XmlReader sectionReader = reader.ReadSubtree())
                        {
                            section.Process(new ConfigXmlReader(sectionReader, fileName));
                        }

                        if (!HasSection(sectionName))
                        {
                            AddSection(section);
                        }

                        // Handler classes listed in a section are loaded once the section is read.
                        ResolveTypes(section);

                        // The reader stands on the end of the section; move past it.
                        reader.Read();
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Configuration::Load: failed to read configuration file " + fileName, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nothing to build here; subclasses that index their sections do it after Load.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Returns the section with this name, or null.
        /// </summary>
        public Section GetSection(string name)
        {
            return GetElement(name) as Section;
        }

        public bool HasSection(string name)
        {
            return GetSection(name) != null;
        }

        public void AddSection(Section section)
        {
            Guard.ArgumentNotNull(section, "section");
            AddElement(section);
        }

        /// <summary>
        /// Returns the class built for elements of the named type (the objectType of its entry in
        /// configurationElementTypeSection), or null when the type or its class is not known.
        /// </summary>
        public Type GetConfigElementType(string typeOf)
        {
            if (string.IsNullOrEmpty(typeOf))
            {
                return null;
            }

            Section elementTypeSection = GetSection(ConfigurationElementTypeSectionName);
            if (elementTypeSection == null)
            {
                _Log.Error("Configuration::GetConfigElementType: no " + ConfigurationElementTypeSectionName);
                return null;
            }

            ElementTypeDefinition definition = elementTypeSection.GetElement(typeOf) as ElementTypeDefinition;
            if (definition == null)
            {
                _Log.Error("Configuration::GetConfigElementType: element type " + typeOf + " is not defined");
                return null;
            }

            return definition.ObjectType;
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// Loads the classes named by every ElementTypeDefinition at or below the element.
        /// </summary>
        internal void ResolveTypes(IConfigurationElement element)
        {
            ElementTypeDefinition definition = element as ElementTypeDefinition;
            if (definition != null)
            {
                if (definition.TargetType == null && !string.IsNullOrEmpty(definition.Type))
                {
                    definition.TargetType = LoadType(definition.Type);
                }
                if (definition.ObjectType == null && !string.IsNullOrEmpty(definition.ObjectTypeName))
                {
                    definition.ObjectType = LoadType(definition.ObjectTypeName);
                }
            }

            foreach (IConfigurationElement child in element.Children)
            {
                ResolveTypes(child);
            }
        }

        #endregion

        #region Private Functions

        private Section CreateSection(string name)
        {
            if (name == ConfigurationElementTypeSectionName)
            {
                return new ElementTypeSection(name, this, _Log);
            }
            return new SmartParserSection(name, this, _Log);
        }

        /// <summary>
        /// A type already loaded or found beside the application is taken as is; any other goes
        /// through the type loader.
        /// </summary>
        private Type LoadType(string typeName)
        {
            Type type = Type.GetType(typeName, false);
            if (type == null && _TypeLoader != null)
            {
                type = _TypeLoader.LoadType(typeName);
            }
            if (type == null)
            {
                _Log.Error("Configuration::LoadType: could not load type " + typeName);
            }
            return type;
        }

        private static string ResolvePath(string path)
        {
            string fileName = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (File.Exists(fileName))
            {
                return fileName;
            }
            if (Path.IsPathRooted(fileName))
            {
                return null;
            }

            string[] folders = new string[]
            {
                AppDomain.CurrentDomain.BaseDirectory,
                Path.GetDirectoryName(typeof(Configuration).Assembly.Location)
            };
            foreach (string folder in folders)
            {
                if (string.IsNullOrEmpty(folder))
                {
                    continue;
                }
                string candidate = Path.Combine(folder, fileName);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Disposes the sections and drops them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IConfigurationElement element in GetChildren())
                {
                    IDisposable section = element as IDisposable;
                    if (section != null)
                    {
                        section.Dispose();
                    }
                }
                RemoveAllElements();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
