/*
 * Launches the PAO watercut at line widget set as a modal use case, with the caller's widget
 * deactivated before the launch and reactivated afterwards.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAOWatercutatLineOperation:OperationBase
    {
        public PAOWatercutatLineOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // A missing device is logged and returns false before the widget is deactivated or
            // anything is launched.
            if (Device == null)
            {
                _Log.Error("PAOWatercutatLineOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAOWatercutatLineWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // False is returned after the launch whenever no widget is available to reactivate.
            return false;
        }
    }
}
