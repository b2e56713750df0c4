/*
 * Opens the "APMTotalizersWidget" use case as a submenu popup, deactivating the caller's widget
 * before the launch and reactivating it after.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ContractTotalsOperation : OperationBase
    {
        public ContractTotalsOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // Without a device, nothing is launched and the widget is left untouched; the error is
            // logged and false returned.
            if (this.Device == null)
            {
                _Log.Error("ContractTotalsOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("APMTotalizersWidget", PopupType.SubMenu);

            // With no widget, the launch has still run, but the result is false.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
