/*
 * Launches the device's "BatcherWidgetSet" use case as a popup. Execute needs a device,
 * deactivates the hosting widget if there is one, opens the use case, and then reactivates that
 * widget.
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
    internal class BatcherOperation : OperationBase, SOLRELIO.Common.IOperation
    {
        #region Constructor
        public BatcherOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }
        #endregion Constructor
        #region Private Methods

        public bool Execute()
        {

            if (Device == null)
            {
                // With no device, nothing is launched and the widget's state is left unchanged, so
                // the caller only sees false.
                _Log.Error("BatcherOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("BatcherWidgetSet", PopupType.Popup);

            // True means a widget was reactivated. If there is no widget, the use case still opens
            // but Execute returns false.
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
