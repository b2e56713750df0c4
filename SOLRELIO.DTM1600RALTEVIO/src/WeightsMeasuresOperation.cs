/*
 * Launches "WeightsMeasuresWidgetSet" as a submenu popup, deactivating the caller's widget first
 * and reactivating it after the launch call.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class WeightsMeasuresOperation : OperationBase
    {
        public WeightsMeasuresOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // A null device logs an error and returns false before anything is launched.
            if (this.Device == null)
            {
                _Log.Error("WeightsMeasuresOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("WeightsMeasuresWidgetSet", PopupType.SubMenu);

            // Returns true only if a widget was there to reactivate, regardless of how the launch
            // went.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
