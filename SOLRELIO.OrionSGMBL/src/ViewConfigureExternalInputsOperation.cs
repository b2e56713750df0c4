/*
 * Launches the "ConfigExternalInputsWidgetSet" widget set as a tabular popup. The calling device
 * widget is deactivated before LaunchUseCase and reactivated after it returns.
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
   internal class ViewConfigureExternalInputsOperation : OperationBase, IOperation
    {
        public ViewConfigureExternalInputsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // A null Device ends the call with a logged error and false; the widget is not
            // touched.
            if (Device == null)
            {
                _Log.Error("ViewConfigureExternalInputsOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("ConfigExternalInputsWidgetSet", PopupType.TABULARPOPUP);

            // Widget is fetched again after the launch rather than reusing the earlier local, and
            // only a present widget is reactivated and yields true.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // false after a launch means no widget was found to reactivate.
            return false;
        }
        #endregion
    }
}
