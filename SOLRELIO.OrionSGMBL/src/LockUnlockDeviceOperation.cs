/*
 * Opens the "LockUnlockDeviceWidgetSet" widget set as a tabular popup. The calling device widget
 * is held inactive around the LaunchUseCase call and reactivated after it.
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
    internal class LockUnlockDeviceOperation : OperationBase, IOperation
    {
        public LockUnlockDeviceOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        public bool Execute()
        {
            // With no Device, the error is logged and false returned, and the widget is left as it
            // was.
            if (Device == null)
            {
                _Log.Error("LockUnlockDeviceOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("LockUnlockDeviceWidgetSet", PopupType.TABULARPOPUP);

            // Widget is fetched anew after the launch instead of reusing the earlier local, and
            // true requires that this widget is non-null.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // false after a launch means no widget could be reactivated, not that the launch was
            // skipped.
            return false;
        }
        #endregion
    }
}
