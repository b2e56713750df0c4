using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class SensorOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public SensorOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml SensorOperation contains the logic to execute what is to be performed when user performs SensorOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            // Without a device nothing is deactivated or launched, so the calling widget is left
            // as it was and false is returned.
            if (Device == null)
            {
                _Log.Error("SensorOperation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                // The calling widget is deactivated while the characterization use case is
                // launched and reactivated right after.
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("CharacterizeWidgetSet", PopupType.Modeless);

            // True only when there is a widget to reactivate; with no widget the use case is still
            // launched, but false is returned.
            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            else
                return false;
        }
    }
}
