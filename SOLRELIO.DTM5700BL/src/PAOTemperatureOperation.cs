/*
 * Launches the PAO temperature widget set as a modal use case, with the caller's widget
 * deactivated before the launch and reactivated after it.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAOTemperatureOperation:OperationBase
    {
        public PAOTemperatureOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // A null device is logged and returns false before any widget state changes.
            if (Device == null)
            {
                _Log.Error("PAOTemperatureOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAOTemperatureWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // False here follows a completed launch call when no widget was present to reactivate.
            return false;
        }
    }
}
