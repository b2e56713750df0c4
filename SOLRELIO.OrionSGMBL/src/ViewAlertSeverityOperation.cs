/*
 * Launches the device's ViewAlertSeverityMethod use case with PopupType.SameThread, deactivating
 * the widget first and reactivating it afterwards when there is one.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.OrionSGMBL
{
    internal class ViewAlertSeverityOperation : OperationBase
    {
        public ViewAlertSeverityOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }
        public bool Execute()
        {
            // A null Device is logged and ends the call before any widget is touched, so the
            // widget keeps its current state.
            if (Device == null)
            {
                _Log.Error("ViewAlertSeverityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }


            Device.LaunchUseCase("ViewAlertSeverityMethod", PopupType.SameThread); 

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
    }
}
