/*
 * Launches the KDVMethod use case as a soft popup, with the current device widget deactivated
 * during the launch and reactivated afterwards. Execute gives false without launching when the
 * device is null, and also false when there is no widget to reactivate. Otherwise it gives true.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionGDMBL
{
    class KDVOperation :OperationBase, IOperation
    {

        public KDVOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            :base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if ((null == Device))
            {
                _Log.Error("KDVOperation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("KDVMethod", PopupType.Soft);

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The use case was launched, but no widget existed to bring back.
            return false;
          }
    }
}
