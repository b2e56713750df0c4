/*
 * Launches the "ResetConfigFlagMethod" use case as a main popup, deactivating the caller's widget
 * first and reactivating it once the launch call returns.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ResetFlagOperation : OperationBase
    {
        public ResetFlagOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // No device means no launch: the error is logged and false returned.
            if (this.Device == null)
            {
                _Log.Error("ResetFlagOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("ResetConfigFlagMethod", PopupType.Main);

            // True only when a widget was available to reactivate.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
