/*
 * Displays the "CalibrationInfoWidgetSet" widget set as a tabular popup. The calling device widget
 * is deactivated first and brought back once LaunchUseCase returns.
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
    internal class ViewCalibrationInformationOperation : OperationBase, IOperation
    {
        public ViewCalibrationInformationOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

       
        public bool Execute()
        {
            // A null Device is logged and yields false, leaving the widget untouched and nothing
            // launched.
            if (Device == null)
            {
                _Log.Error("ViewCalibrationInformationOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("CalibrationInfoWidgetSet", PopupType.TABULARPOPUP);

            // A fresh read of the widget after the launch decides the outcome; only a non-null
            // widget is reactivated and gives true.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // The use case may already have been launched when this false is returned.
            return false;
        }
        #endregion
    }
}
