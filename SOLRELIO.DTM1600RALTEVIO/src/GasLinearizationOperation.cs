/*
 * Opens the "GasLinearizationWidgetSet" use case in a submenu popup, with the calling widget
 * deactivated before the launch and reactivated after it.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class GasLinearizationOperation : OperationBase
    {
        public GasLinearizationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // A missing device stops here with an error log, before the widget is touched.
            if (this.Device == null)
            {
                _Log.Error("GasLinearizationOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("GasLinearizationWidgetSet", PopupType.SubMenu);

            // Returns false when there is no widget, even though the launch has already run.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
