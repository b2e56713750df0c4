/*
 * Opens the "EnableDisableCompWidgetSet" widget set as a tabular popup. The calling device widget
 * is deactivated first and reactivated once LaunchUseCase returns.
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
  internal class ViewenabledisableCompOperation : OperationBase, IOperation
    {
        public ViewenabledisableCompOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

       
        public bool Execute()
        {
            // A null Device is logged and yields false before the widget is deactivated or
            // anything is launched.
            if (Device == null)
            {
                _Log.Error("ViewenabledisableCompOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("EnableDisableCompWidgetSet", PopupType.TABULARPOPUP);

            // The second read of _DeviceWidget.Widget governs the result: a non-null widget is
            // reactivated and true is returned.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // false here follows the launch when no widget is left to reactivate.
            return false;
        }
        #endregion
    }
}
