/*
 * Opens the "ConcentrationMeasurementWidgetSet" widget set as a tabular popup. The calling device
 * widget is deactivated first and reactivated after LaunchUseCase returns.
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
   internal class ViewConcentrationMeasurnmentOperation : OperationBase, IOperation
    {
        public ViewConcentrationMeasurnmentOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // No Device means a logged error and false, before the widget is deactivated or
            // anything is launched.
            if (Device == null)
            {
                _Log.Error("ViewConcentrationMeasurnmentOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("ConcentrationMeasurementWidgetSet", PopupType.TABULARPOPUP);

            // Widget is looked up anew after the launch; true requires a non-null widget, which is
            // then reactivated.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // The launch has already happened when this false is returned for a missing widget.
            return false;
        }
        #endregion
    }
}
