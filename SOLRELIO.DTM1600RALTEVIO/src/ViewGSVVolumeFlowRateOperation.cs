/*
 * Launches the GSVRefVolumeFlowRateWidgetSet use case as a popup on the device, with the owning
 * widget deactivated before the launch call and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ViewGSVVolumeFlowRate operation class for Device operations
    /// </summary>
    internal class ViewGSVVolumeFlowRateOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the ViewGSVVolumeFlowRateOperation class.
        /// </summary>
        public ViewGSVVolumeFlowRateOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewGSVVolumeFlowRateOperation :: Execute : Device is Null");
                // Without a device, nothing is launched and the widget is not touched.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("GSVRefVolumeFlowRateWidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The use case was launched even here; false signals only that no widget was there to
            // reactivate.
            return false;
        }
    }

}
