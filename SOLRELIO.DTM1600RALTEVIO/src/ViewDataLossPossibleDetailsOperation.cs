/*
 * Opens the "AlertConditionDataLossPossibleWidget" use case in a submenu popup, deactivating the
 * caller's widget before the launch and reactivating it after.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ViewDataLossPossibleDetailsOperation : OperationBase
    {
        public ViewDataLossPossibleDetailsOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // A missing device is logged and returns false with no launch.
            if (this.Device == null)
            {
                _Log.Error("ViewDataLossPossibleDetailsOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("AlertConditionDataLossPossibleWidget", PopupType.SubMenu);

            // False here means no widget existed; the launch has still been made.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;

        }
    }
}
