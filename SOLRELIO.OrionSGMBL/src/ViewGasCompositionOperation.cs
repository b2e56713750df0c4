/*
 * Launches the "GasCompositionWidgetSet" widget set as a tabular popup. The calling device widget
 * is deactivated before the LaunchUseCase call and reactivated after it.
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
   internal class ViewGasCompositionOperation : OperationBase, IOperation
    {
        public ViewGasCompositionOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // A null Device is logged and answered with false; the widget keeps its state and
            // nothing is launched.
            if (Device == null)
            {
                _Log.Error("ViewGasCompositionOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("GasCompositionWidgetSet", PopupType.TABULARPOPUP);

            // _DeviceWidget.Widget is read again instead of reusing the first local, and true
            // requires that widget to exist so it can be reactivated.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // Reached after the launch if either _DeviceWidget or its Widget is null.
            return false;
        }
        #endregion
    }
}
