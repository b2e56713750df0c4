using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The user interface device of a device definition: the Type of the device class and its
    /// configuration file.
    /// </summary>
    [Serializable]
    public class UIDeviceDefinition : ElementDefinition
    {
        #region Constructor

        public UIDeviceDefinition()
        {
        }
        #endregion

        #region Public Accessors

        [ConfigXMLField("configurationType")]
        public string ConfigurationType { get; set; }

        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }

        #endregion
    }
}
