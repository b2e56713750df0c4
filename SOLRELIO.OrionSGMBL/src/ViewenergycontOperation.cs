/*
 * Shows the "EnergyContentMeasurementWidgetSet" widget set as a tabular popup. The calling device
 * widget is kept deactivated around the LaunchUseCase call and reactivated after it.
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
    internal class ViewenergycontOperation : OperationBase, IOperation
    {
        public ViewenergycontOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

       
        public bool Execute()
        {
            // If Device is null, the method logs the error and returns false; nothing else runs.
            if (Device == null)
            {
                _Log.Error("ViewenergycontOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("EnergyContentMeasurementWidgetSet", PopupType.TABULARPOPUP);

            // Widget is fetched again after the launch instead of reusing the earlier local; true
            // requires it to be present and reactivated.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // Returned after the launch when no widget could be reactivated.
            return false;
        }
        #endregion
    }
}
