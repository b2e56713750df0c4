/*
 * Opens the "ConfigureAPMTotalsWidgetWidgetSet" use case in a submenu popup. Execute needs a
 * device, deactivates any current widget, launches the use case, and reactivates the widget
 * afterwards.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ConfigureAPMTotalizersOperation : OperationBase
    {
        public ConfigureAPMTotalizersOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("ConfigureAPMTotalizersOperation :: Execute : Device is Null");
                return false;
            }

            // Deactivation and the reactivation below are guarded by the same check, so a missing
            // widget skips both and Execute returns false.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("ConfigureAPMTotalsWidgetWidgetSet", PopupType.SubMenu);

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
