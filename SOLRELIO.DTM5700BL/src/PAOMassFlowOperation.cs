/*
 * Launches the PAO mass flow widget set as a modal use case, with the caller's widget deactivated
 * before the launch and reactivated afterwards.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAOMassFlowOperation:OperationBase
    {
        public PAOMassFlowOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // A null device is logged and returns false before any widget is deactivated.
            if (Device == null)
            {
                _Log.Error("PAOMassFlowOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAOMassFlowWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached only after the launch call, when there is no widget to reactivate; the use
            // case was still opened.
            return false;
        }
    }
}
