/*
 * Opens the "AdvancePhaseMeasurementWidgetSet" use case as a submenu popup with the calling widget
 * deactivated around it. Execute requires a device, deactivates the widget when one is present,
 * launches the set, and then reactivates the widget.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class AdvancePhaseMeasurementOperation : OperationBase
    {
        public AdvancePhaseMeasurementOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("BatcherOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("AdvancePhaseMeasurementWidgetSet", PopupType.SubMenu);

            // Returns true only when a widget existed to be reactivated; with no widget the launch
            // still happens, but the result is false.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
