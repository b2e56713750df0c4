using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The channel of a connection type (its Name): the Type of the channel class and the classes that
    /// find and connect devices on it.
    /// </summary>
    [Serializable]
    public class ChannelDefinition : ElementDefinition
    {
        #region Constructor

        public ChannelDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// Class that creates or shares the channel, when the channel is not created from Type
        /// directly.
        /// </summary>
        [ConfigXMLField("providerType")]
        public string ProviderType { get; set; }

        [ConfigXMLField("deviceFinderType")]
        public string DeviceFinderType { get; set; }

        [ConfigXMLField("dataSourceConnectorType")]
        public string DataSourceConnectorType { get; set; }

        /// <summary>
        /// Data source class the device finder scans with.
        /// </summary>
        [ConfigXMLField("deviceFinderDataSourceType")]
        public string DeviceFinderDataSourceType { get; set; }

        [ConfigXMLField("deviceFinderDataSourceConfigurationPath")]
        public string DeviceFinderDataSourceConfigurationPath { get; set; }

        #endregion
    }
}
