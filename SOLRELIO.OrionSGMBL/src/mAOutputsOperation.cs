/*
 * Runs the "mAOutputsMethod" use case in a modal popup. The calling device widget is deactivated
 * around the LaunchUseCase call and reactivated after it returns.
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
    internal class mAOutputsOperation : OperationBase, IOperation
    {
        public mAOutputsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        public bool Execute()
        {
            // With no Device, the error is logged and false returned before the widget is touched.
            if (Device == null)
            {
                _Log.Error("mAOutputsOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("mAOutputsMethod", PopupType.MODALPOPUP);

            // A second lookup of Widget after the launch decides the result; true only when a
            // widget exists to reactivate.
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
