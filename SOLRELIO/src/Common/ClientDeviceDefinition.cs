using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The client device of a device definition: the Type of the device class and its configuration
    /// files.
    /// </summary>
    [Serializable]
    public class ClientDeviceDefinition : ElementDefinition
    {
        #region Constructor

        public ClientDeviceDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("configurationType")]
        public string ConfigurationType { get; set; }

        /// <summary>
        /// The client (FDA) device configuration file.
        /// </summary>
        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }

        [ConfigXMLField("deviceConfigurationType")]
        public string DeviceConfigurationType { get; set; }

        /// <summary>
        /// The device (UI) configuration file.
        /// </summary>
        [ConfigXMLField("deviceConfigurationPath")]
        public string DeviceConfigurationPath { get; set; }

        [ConfigXMLField("resourcePath")]
        public string ResourcePath { get; set; }

        #endregion
    }
}
