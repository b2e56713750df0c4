/*
 * Opens the device's "InputsOutputsMethod" use case as a modal popup. Execute checks for a device,
 * then deactivates the hosting widget for the duration of the launch and reactivates it
 * afterwards.
 */
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class InputsOutputsOperation : OperationBase ,SOLRELIO.Common.IOperation
    {
        #region Constructor
        public InputsOutputsOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }
        #endregion Constructor
        #region Private Methods

        public bool Execute()
        {

            if (Device == null)
            {
                // No device means no launch and no widget change. The error goes to the log and
                // the caller gets false.
                _Log.Error("InputsOutputsperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("InputsOutputsMethod", PopupType.Modal);

            // Execute returns true only when there is a widget to reactivate. Without one, the use
            // case is launched anyway and false is returned.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
#endregion Private Methods


    }
}
