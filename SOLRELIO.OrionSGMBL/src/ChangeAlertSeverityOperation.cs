/*
 * Launches the device's ChangeAlertSeverityMethod use case with the widget deactivated around it,
 * and returns false if Device is null or there is no widget to reactivate.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.OrionSGMBL
{
    internal class ChangeAlertSeverityOperation : OperationBase
    {
        public ChangeAlertSeverityOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ChangeAlertSeverityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

          
            Device.LaunchUseCase("ChangeAlertSeverityMethod", PopupType.SameThread);

            // With no widget, false is returned even though the use case was already launched, so
            // false does not mean that nothing ran.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
    }
}
