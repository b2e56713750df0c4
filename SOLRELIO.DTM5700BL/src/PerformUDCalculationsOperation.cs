using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class PerformUDCalculationsOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public PerformUDCalculationsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml PerformUDCalculationsOperation contains the logic to execute what is to be performed when user performs PerformUDCalculationsOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            // Without a device nothing is deactivated or launched, and the calling widget is left
            // untouched.
            if (Device == null)
            {
                _Log.Error("PerformUDCalculationsOperation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                // The calling widget is deactivated while the calculation method use case is
                // launched.
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // Opened as Modal, unlike the characterization, totalizer, inventory and custody
            // transfer windows, which are launched modeless.
            Device.LaunchUseCase("UDCalculationMethod", PopupType.Modal);

            // False here means only that no widget was reactivated; the launch has already
            // happened.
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
