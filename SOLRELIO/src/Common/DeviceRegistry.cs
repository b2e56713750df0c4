using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The device registry: the devices the application supports (deviceSection, by device model
    /// or DTM name), the channels of each connection type (channelSection) and the device
    /// information of each device type code (deviceInformationSection).
    /// </summary>
    public class DeviceRegistry : Configuration.Configuration
    {
        #region Constants

        private const string DeviceSectionName = "deviceSection";
        private const string ChannelSectionName = "channelSection";
        private const string DeviceInformationSectionName = "deviceInformationSection";

        #endregion

        #region Constructors

        public DeviceRegistry(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the device with this name, or null.
        /// </summary>
        public DeviceDefinition GetDeviceDefinition(string name)
        {
            Section section = GetSection(DeviceSectionName);
            if (section == null)
            {
                _Log.Error("DeviceRegistry::GetDeviceDefinition: no " + DeviceSectionName);
                return null;
            }
            return section.GetElement(name) as DeviceDefinition;
        }

        /// <summary>
        /// Returns the device of the identity's model (DeviceModel), or null.
        /// </summary>
        public DeviceDefinition GetDeviceDefinition(DeviceIdentity identity)
        {
            if (identity == null)
            {
                return null;
            }
            return GetDeviceDefinition(identity.DeviceModel);
        }

        /// <summary>
        /// Returns the channel of the connection type, or null.
        /// </summary>
        public ChannelDefinition GetChannelDefinition(string connectionType)
        {
            Section section = GetSection(ChannelSectionName);
            if (section == null)
            {
                _Log.Error("DeviceRegistry::GetChannelDefinition: no " + ChannelSectionName);
                return null;
            }
            return section.GetElement(connectionType) as ChannelDefinition;
        }

        /// <summary>
        /// Returns the device information of the device type code, or null.
        /// </summary>
        public DeviceInformationDefinition GetDeviceInformation(string deviceTypeCode)
        {
            Section section = GetSection(DeviceInformationSectionName);
            if (section == null)
            {
                _Log.Error("DeviceRegistry::GetDeviceInformation: no " + DeviceInformationSectionName);
                return null;
            }

            foreach (IConfigurationElement element in section.Children)
            {
                DeviceInformationDefinition information = element as DeviceInformationDefinition;
                if (information != null && information.DeviceTypeCode == deviceTypeCode)
                {
                    return information;
                }
            }
            return null;
        }

        #endregion
    }
}
