/*
 * Launches, as a submenu popup, whichever use case the operation definition's Value names, with
 * the calling widget deactivated around the launch.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ViewAPMTrendsOperation : OperationBase
    {
        public ViewAPMTrendsOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // A null device and an empty or null Value both log the same message and return false.
            if (this.Device == null || string.IsNullOrEmpty(this.OperationDefinition.Value))
            {
                _Log.Error("ViewAPMTrendsOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase(this.OperationDefinition.Value, PopupType.SubMenu);

            // True only when a widget existed to reactivate.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
