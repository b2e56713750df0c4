/*
 * Starts the device's FixDiscreteOutput2WidgetSet use case as a popup; the owning widget, when it
 * exists, is deactivated before the launch call and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// DiscreteOutput2 operation class for Device operations
    /// </summary>
    internal class DiscreteOutput2Operation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the DiscreteOutput2Operation class.
        /// </summary>
        public DiscreteOutput2Operation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// The boolean result tracks the widget, not the use case: true after reactivation, false
        /// when the device or widget is missing.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("DiscreteOutput2Operation :: Execute : Device is Null");
                // Logged and returned before any widget state changes.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("FixDiscreteOutput2WidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
