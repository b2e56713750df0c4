using System;
using System.Linq;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A device of the device registry (deviceSection), found by its Name (the device model or DTM
    /// name). Its children give the client device, the user interface device and, under a
    /// DataSources element, one data source for each connection type (named by it).
    /// </summary>
    [Serializable]
    public class DeviceDefinition : ElementDefinition
    {
        #region Constructor

        public DeviceDefinition()
        {
        }
        #endregion

        #region Public Accessors

        /// <summary>
        /// The first ClientDeviceDefinition child, or null.
        /// </summary>
        public ClientDeviceDefinition ClientDeviceDefinition
        {
            get { return Children.OfType<ClientDeviceDefinition>().FirstOrDefault(); }
        }

        /// <summary>
        /// The first UIDeviceDefinition child, or null.
        /// </summary>
        public UIDeviceDefinition UIDeviceDefinition
        {
            get { return Children.OfType<UIDeviceDefinition>().FirstOrDefault(); }
        }

        /// <summary>
        /// The DataSources child, whose children are the device's DataSourceDefinitions; null when
        /// the device has none.
        /// </summary>
        public IConfigurationElement DataSources
        {
            get { return GetElement("DataSources"); }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the data source named by the connection type, or null.
        /// </summary>
        public DataSourceDefinition GetDataSource(string connectionType)
        {
            IConfigurationElement dataSources = DataSources;
            return (dataSources != null) ? dataSources.GetElement(connectionType) as DataSourceDefinition : null;
        }

        #endregion
    }
}
