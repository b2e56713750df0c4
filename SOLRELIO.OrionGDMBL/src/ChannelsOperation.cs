/*
 * Launches the ChannelsMethod use case as a soft popup, with the current device widget deactivated
 * before the launch and reactivated after it. Execute returns false when the device is null, so
 * nothing is launched, or when no widget is there to reactivate, and returns true otherwise.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionGDMBL
{
    class ChannelsOperation : OperationBase, IOperation
    {

        public ChannelsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if ((null == Device))
            {
                _Log.Error("ChannelsOperation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("ChannelsMethod", PopupType.Soft);

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // Reached only when there is no widget to reactivate; the use case has still been
            // launched.
            return false;
        }
    }
}
