/*
 * Opens the "NetVolFlowRateWidgetSet" use case on the device. Execute deactivates the current
 * widget before the launch and reactivates it afterwards, using members inherited from
 * OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.OrionGDMBL
{
    internal class ViewNetVolFlowRateOperation : OperationBase
    {
        public ViewNetVolFlowRateOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        /// <summary>
        /// A null Device is logged and returns false. The launch runs even without a widget, but
        /// the result is then false.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewNetVolFlowRateOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("NetVolFlowRateWidgetSet", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
