/*
 * Opens the "TemperatureCalibrationWidget" use case on the device. Execute deactivates the current
 * widget, launches the use case and reactivates the widget, relying on the state held by
 * OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.OrionGDMBL
{
    internal class TemperatureCalibrationWindowOperation : OperationBase
    {
        public TemperatureCalibrationWindowOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        /// <summary>
        /// A null Device is logged and returns false with the widget untouched. After the launch,
        /// the result is true only when a widget was present to reactivate.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("TemperatureCalibrationWindowOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("TemperatureCalibrationWidget", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
