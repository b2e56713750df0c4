/*
 * Launches "InventoryResetWidgetSet" as a submenu popup between deactivating and reactivating the
 * calling widget. It fails early with a logged error when no device is attached.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class InventoryResetOperation : OperationBase
    {
        public InventoryResetOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("InventoryResetOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("InventoryResetWidgetSet", PopupType.SubMenu);

            // The result depends only on a widget being present for reactivation, not on the
            // launch.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
