/*
 * Shows the "ConfigureoncentrationMeasurementWidgetSet" use case as a submenu popup, placing the
 * launch between deactivating and reactivating the calling widget. A null device is logged and
 * ends with false.
 */
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ConfigureoncentrationMeasurementOperation : OperationBase
    {
        public ConfigureoncentrationMeasurementOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            if (this.Device == null)
            {
                _Log.Error("ConfigureoncentrationMeasurementOperation :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            this.Device.LaunchUseCase("ConfigureoncentrationMeasurementWidgetSet", PopupType.SubMenu);

            // True needs a non-null widget to reactivate; the launch call itself is not checked,
            // so a failed launch still returns true when a widget exists.
            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
