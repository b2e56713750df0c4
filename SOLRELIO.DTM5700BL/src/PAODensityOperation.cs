/*
 * Launches the PAO density widget set as a modal use case, deactivating the caller's widget first
 * and reactivating it after the launch call returns.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAODensityOperation:OperationBase
    {
        public PAODensityOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // A null device is logged and ends the call with false, leaving the widget untouched.
            if (Device == null)
            {
                _Log.Error("PAODensityOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAODensityWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached after the launch when no widget exists, so false does not mean nothing was
            // opened.
            return false;
        }
    }
}
