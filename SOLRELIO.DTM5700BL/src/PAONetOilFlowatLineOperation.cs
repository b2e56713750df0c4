/*
 * Launches the PAO net oil flow at line widget set as a modal use case, with the caller's widget
 * deactivated before the launch and reactivated afterwards.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAONetOilFlowatLineOperation:OperationBase
    {
        public PAONetOilFlowatLineOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // With no device, the error is logged and false is returned before the widget is
            // touched.
            if (Device == null)
            {
                _Log.Error("PAONetOilFlowatLineOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAONetOilFlowatLineWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // False is returned after a launch when no widget exists to reactivate, not only on a
            // failed launch.
            return false;
        }
    }
}
