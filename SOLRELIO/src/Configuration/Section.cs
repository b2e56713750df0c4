using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A top-level element of a configuration file. The section reads its own XML and keeps what it
    /// read as its children, looked up by name.
    /// </summary>
    public abstract class Section : ConfigurationElement
    {
        #region Protected Members

        /// <summary>
        /// The configuration the section belongs to; parsers look up the other sections through it.
        /// </summary>
        protected IConfiguration _Configuration;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a section with the given name for the configuration.
        /// </summary>
        protected Section(string name, IConfiguration configuration, ILogger logger)
        {
            Name = name;
            _Configuration = configuration;
            Log = logger;
        }
        #endregion

        #region Protected Accessors

        protected ILogger Log { get; private set; }

        #endregion

        #region Public Functions

        /// <summary>
        /// Reads the section from a reader over the section's XML. The reader starts before the
        /// section element (Initial state) and ends after it.
        /// </summary>
        public abstract void Process(ConfigXmlReader configXmlReader);

        #endregion
    }
}
