/*
 * Opens the "SpecialUnitsWidgetSet" widget set as a tabular popup. The calling device widget is
 * deactivated around the LaunchUseCase call and reactivated once it returns.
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
    internal class ViewSpecialUnitsOperation : OperationBase, IOperation
    {
        public ViewSpecialUnitsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        public bool Execute()
        {
            // With a null Device, the error is logged and false returned before any widget step.
            if (Device == null)
            {
                _Log.Error("ViewSpecialUnitsOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("SpecialUnitsWidgetSet", PopupType.TABULARPOPUP);

            // A fresh read of the widget after the launch decides the outcome; only a present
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
            // This false can follow a launched use case when no widget remains.
            return false;
        }
        #endregion
    }
}
