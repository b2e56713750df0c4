/*
 * Starts the "MeterInstallationVerificationMethod" use case as a main popup. Execute checks for
 * the device, deactivates the caller's widget, launches the use case, and reactivates the widget.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;
namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class MeterInstallVerificationOperation : OperationBase
    {
        public MeterInstallVerificationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // A null device is logged and returns false before any widget change or launch.
            if (this.Device == null)
            {
                _Log.Error("MeterInstallVerificationOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();


            this.Device.LaunchUseCase("MeterInstallationVerificationMethod", PopupType.Main);


            // False means no widget was there; the launch itself has already happened.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
