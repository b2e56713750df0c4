using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The data source of a device for one connection type (its Name): the Type of the data source
    /// class, its configuration file and its delays in milliseconds.
    /// </summary>
    [Serializable]
    public class DataSourceDefinition : ElementDefinition
    {
        #region Constructor

        public DataSourceDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }

        [ConfigXMLField("readDelay")]
        public int ReadDelay { get; set; }

        [ConfigXMLField("writeDelay")]
        public int WriteDelay { get; set; }

        [ConfigXMLField("retryDelay")]
        public int RetryDelay { get; set; } = 20;

        #endregion
    }
}
