using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class Totalizers1To7Operation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public Totalizers1To7Operation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml Totalizers1To7Operation contains the logic to execute what is to be performed when user performs Totalizers1To7Operation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            // Without a device nothing is deactivated or launched, and false is returned.
            if (Device == null)
            {
                _Log.Error("Totalizers1To7Operation :: Execute : Device is Null");
                return false;
            }

            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                // The calling widget is deactivated while the totalizer window is launched and
                // reactivated right after.
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("Totalizer1_7Widget", PopupType.Modeless);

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
