/*
 * Starts the "UDCalculationMethod" use case in a modal popup. The calling device widget is
 * deactivated before LaunchUseCase and reactivated after it returns.
 */
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    internal class PerformUDCalculationsOperation : OperationBase, IOperation
    {
        public PerformUDCalculationsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

       
        public bool Execute()
        {
            // A null Device short-circuits with a logged error and false; nothing else in the
            // method runs.
            if (Device == null)
            {
                _Log.Error("PerformUDCalculationsOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                   widget.DeactivateWidget();
                }
            }

          

            Device.LaunchUseCase("UDCalculationMethod", PopupType.MODALPOPUP);

            // The widget is read a second time after the launch; reactivating it is the only path
            // that returns true.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // Reached once the use case has been launched if no widget is available to reactivate.
            return false;
        }
        #endregion
    }
}
