using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class CustodyTransferOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public CustodyTransferOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml CustodyTransferOperation contains the logic to execute what is to be performed when user performs CustodyTransferOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            // Without a device nothing is deactivated or launched, and false is returned.
            if (Device == null)
            {
                _Log.Error("CustodyTransferOperation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                // The calling widget is deactivated while the custody transfer window is launched
                // and reactivated right after.
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("CustodyTransferWidget", PopupType.Modeless);

            // With no widget to reactivate the window is still launched, but false is returned.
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
