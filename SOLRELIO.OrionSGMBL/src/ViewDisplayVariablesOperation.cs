/*
 * Launches the "DisplayvariablesWidgetSet" widget set as a tabular popup. The calling device
 * widget is deactivated beforehand and reactivated once LaunchUseCase returns.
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
    internal class ViewDisplayVariablesOperation : OperationBase, IOperation
    {
        public ViewDisplayVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

       
        public bool Execute()
        {
            // A null Device is logged and returns false before the widget or the launch is
            // touched.
            if (Device == null)
            {
                _Log.Error("ViewDisplayVariablesOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("DisplayvariablesWidgetSet", PopupType.TABULARPOPUP);

            // A fresh lookup of the widget after the launch decides both the reactivation and the
            // true result.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // false here means no widget was available after the use case was launched.
            return false;
        }
        #endregion
    }
}
