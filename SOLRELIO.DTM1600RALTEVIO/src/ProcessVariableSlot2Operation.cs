/*
 * Opens "ProcessVariableSlot2WidgetSet" as a submenu popup with the caller's widget deactivated
 * around the launch. A null device is logged and returns false.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ProcessVariableSlot2Operation : OperationBase
    {
        public ProcessVariableSlot2Operation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("ProcessVariableSlot2Operation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("ProcessVariableSlot2WidgetSet", PopupType.SubMenu);

            // With no widget, both deactivate and reactivate are skipped, and Execute returns
            // false after launching.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
