/*
 * Launches the PAO volume flow widget set as a modal use case, deactivating the caller's widget
 * first and reactivating it after the launch call returns.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAOVolumeFlowOperation:OperationBase
    {
        public PAOVolumeFlowOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // With no device, the error is logged and false is returned, and the widget stays
            // active.
            if (Device == null)
            {
                _Log.Error("PAOVolumeFlowOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAOVolumeFlowWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached after the launch when no widget exists, so false does not mean the use case
            // was skipped.
            return false;
        }
    }
}
