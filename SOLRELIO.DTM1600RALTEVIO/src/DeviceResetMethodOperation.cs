/*
 * Starts the "DeviceResetMethod" use case in a main popup rather than a submenu. The caller's
 * widget is deactivated before the launch call and reactivated after it.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class DeviceResetMethodOperation : OperationBase
    {
        public DeviceResetMethodOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("DeviceResetMethodOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();


            this.Device.LaunchUseCase("DeviceResetMethod", PopupType.Main);


            // The result reflects only whether a widget existed to reactivate; a missing device
            // logs an error and returns false before any launch.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
