/*
 * Launches the event notification widget set as a hard popup, with the current device widget
 * deactivated around the launch and reactivated afterwards. Execute returns false without
 * launching anything when the device is null. It also returns false when no widget exists to
 * reactivate, and returns true once the widget is active again.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionGDMBL
{
    class EventNotificationOperation :OperationBase, IOperation
    {

        public EventNotificationOperation(IWidgetController deviceDataConfiguration, ILogger logger) 
            :base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if ((null == Device))
            {
                _Log.Error("EventNotificationOperation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("EventNotificationWidgetSet", PopupType.Hard);

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
