/*
 * Opens the "GasMeasurementWidgetSet" widget set as a tabular popup. The calling device widget is
 * held inactive around the LaunchUseCase call and reactivated once it returns.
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
   internal class ViewGasMeasurnmentOperation : OperationBase, IOperation
    {
        public ViewGasMeasurnmentOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // Without a Device the method logs and returns false before deactivating the widget.
            if (Device == null)
            {
                _Log.Error("ViewGasMeasurnmentOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("GasMeasurementWidgetSet", PopupType.TABULARPOPUP);

            // A second lookup after the launch finds the widget to reactivate; only when it is
            // present does Execute return true.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // false after the launch only signals that no widget was there to reactivate.
            return false;
        }
        #endregion
    }
}
