/*
 * Launches the gas void fraction widget set as a modal use case, deactivating the caller's widget
 * before the launch and reactivating it afterwards.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class GasVoidFractionOperation : OperationBase
    {
        public GasVoidFractionOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // Without a device, the error is logged and false is returned before any widget state
            // changes.
            if (Device == null)
            {
                _Log.Error("GasVoidFractionOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("GasVoidFractionWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // False here means the use case was still launched, but no widget was present to
            // reactivate.
            return false;
        }
    }
}
