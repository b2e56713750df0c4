/*
 * Launches "ConfigurationSlot1WidgetSet" as a submenu popup, with the calling widget deactivated
 * around the launch. A null device is logged instead, and Execute returns false.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ConfigurationSlot1Operation : OperationBase
    {
        public ConfigurationSlot1Operation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("ConfigurationSlot1Operation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("ConfigurationSlot1WidgetSet", PopupType.SubMenu);

            // The return value says whether the widget was reactivated, not whether the widget set
            // opened; with no widget, this returns false after launching.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
