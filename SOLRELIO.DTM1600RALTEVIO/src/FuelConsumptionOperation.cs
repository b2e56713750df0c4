/*
 * Launches "FuelEndisWidgetSet" as a submenu popup, deactivating the caller's widget around the
 * launch. A null device is logged and returns false without launching.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class FuelConsumptionOperation : OperationBase
    {
        public FuelConsumptionOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("FuelConsumptionOperation :: Execute : Device is Null");
                return false;
            }

            // Skipped when there is no widget, in which case Execute ends with false.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("FuelEndisWidgetSet", PopupType.SubMenu);

            // True only when a widget existed to reactivate; the launch outcome itself is not
            // examined.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
