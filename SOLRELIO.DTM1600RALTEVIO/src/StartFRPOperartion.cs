/*
 * Starts the "StartFRPMethod" use case, asking for confirmation first when the device reports the
 * "IsFRPSuccess" feature as enabled. Execute needs both the operation's device and the widget's
 * device, then deactivates the widget. From there it either shows an OK/Cancel dialog and launches
 * only on OK, or clears FRPSetLaunched and launches directly. Once past the null checks, every
 * path reactivates the widget if one exists.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class StartFRPOperartion : OperationBase
    {
        public StartFRPOperartion(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public override bool Execute()
        {
            // Both devices are required because the feature flag and the dialog go through
            // _DeviceWidget.Device, while the launch uses Device.
            if (this.Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("StartFRPOperartion :: Execute : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                this._DeviceWidget.Widget.DeactivateWidget();

            if (_DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                SOLRELIOMessageBoxResults res1 = _DeviceWidget.Device.ShowUserDialog(_DeviceWidget.ResourceProvider.GetString("IDS_FCFV_CFG_RESET_REFERENCE"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OkCancel, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button3, false);
                // After the dialog closes, the parent window, if there is one, is brought back to
                // the foreground via its window handle.
                if (_DeviceWidget.ParentWindow != null)
                {
                    var windowhandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowhandle);
                }

                if (res1 == SOLRELIOMessageBoxResults.MB_OK)
                {
                    this.Device.LaunchUseCase("StartFRPMethod", PopupType.Main);
                }
                else
                {
                    // On cancel this returns early after reactivating the widget deactivated
                    // above.
                    if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
                        this._DeviceWidget.Widget.ActivateWidget();
                    return false;
                }
             }
            else
            {
                // The flag is cleared only on this path; the confirmed path leaves it as it is.
                this.Device.FRPSetLaunched = false;                
                this.Device.LaunchUseCase("StartFRPMethod", PopupType.Main);
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
