/*
 * Launches the SmartMeterVerificationWidget use case as a popup on the device, keeping the owning
 * widget deactivated from just before the launch call until it returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// SmartMeterVerification operation class for Device operations
    /// </summary>
    internal class SmartMeterVerificationOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the SmartMeterVerificationOperation class.
        /// </summary>
        public SmartMeterVerificationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// The result is true only when both the device and the widget exist; a device without a
        /// widget still gets the launch but returns false.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SmartMeterVerificationOperation :: Execute : Device is Null");
                // Returns before any widget change.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("SmartMeterVerificationWidget", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
