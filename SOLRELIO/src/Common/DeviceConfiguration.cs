using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Common
{
    /// <summary>
    /// The device (user interface) configuration: widgets (widgetSection), alert groups
    /// (alertSection), snippets (snippetsSection) and the device information
    /// (deviceInformationSection).
    /// </summary>
    public class DeviceConfiguration : Configuration.Configuration
    {
        #region Constants

        private const string WidgetSectionName = "widgetSection";
        private const string AlertSectionName = "alertSection";

        #endregion

        #region Constructors

        public DeviceConfiguration(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the widget with this name, or null.
        /// </summary>
        public WidgetDefinition GetWidgetDefinition(string name)
        {
            Section section = GetSection(WidgetSectionName);
            if (section == null)
            {
                _Log.Error("DeviceConfiguration::GetWidgetDefinition: no " + WidgetSectionName);
                return null;
            }
            return section.GetElement(name) as WidgetDefinition;
        }

        /// <summary>
        /// Returns the alert group with this name, or null.
        /// </summary>
        public AlertGroupDefinition GetAlertGroup(string name)
        {
            Section section = GetSection(AlertSectionName);
            if (section == null)
            {
                _Log.Error("DeviceConfiguration::GetAlertGroup: no " + AlertSectionName);
                return null;
            }
            return section.GetElement(name) as AlertGroupDefinition;
        }

        #endregion
    }
}
