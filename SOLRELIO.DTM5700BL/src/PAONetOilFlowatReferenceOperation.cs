/*
 * Launches the PAO net oil flow at reference widget set as a modal use case, deactivating the
 * caller's widget beforehand and reactivating it after the launch call.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class PAONetOilFlowatReferenceOperation:OperationBase
    {
        public PAONetOilFlowatReferenceOperation(IWidgetController deviceDataConfiguration, SOLRELIO.Util.ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // A missing device is logged and yields false, so deactivation and the launch are both
            // skipped.
            if (Device == null)
            {
                _Log.Error("PAONetOilFlowatReferenceOperation :: Execute : Device is Null");
                return false;
            }
            
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("PAONetOilFlowatReferenceWidgetSet", PopupType.Modal);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached when the widget or its holder is null after the launch, so false can follow
            // a launch that did happen.
            return false;
        }
    }
}
