/*
 * Shows the device's EventNotificationWidgetSet use case in a popup, keeping the owning widget
 * inactive from just before the launch call until it returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// EventNotification operation class for Device operations
    /// </summary>
    internal class EventNotificationOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the EventNotificationOperation class.
        /// </summary>
        public EventNotificationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("EventNotificationOperation : Device is Null");
                // A missing device ends the call here with no launch and no widget change.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("EventNotificationWidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // Even without a widget the use case was launched; false reflects only the absent
            // widget.
            return false;
        }
    }
}
