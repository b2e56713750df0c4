/*
 * Starts meter verification directly when the device reports the IsFRPSuccess feature as enabled.
 * Otherwise it asks the user in a Yes/No box and, on Yes, launches StartFRPMethod instead.
 * Device.FRPSetLaunched records which path ran: false after the verification launch, true when the
 * FRP method is launched. The owning widget is deactivated for the whole sequence and reactivated
 * on each exit after the null check when a widget exists.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using System;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Start operation class for Device operations
    /// </summary>
    internal class StartOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the StartOperation class.
        /// </summary>
        public StartOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        public bool Execute()
        {
            // Unlike the sibling operations, _DeviceWidget and its Device must also exist, since
            // the feature check and the message box resources come from them.
            if (Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("StartOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            if (_DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                Device.LaunchUseCase("StartMeterVerificationMethod", Common.PopupType.Block);
                Device.FRPSetLaunched = false;
            }
            else
            {
                SOLRELIOMessageBoxResults results = SOLRELIO.Windows.SOLRELIOMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FirstLaunchFRPPopup"),
                        _DeviceWidget.ResourceProvider.GetString("res_DeviceName"), SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button1);
                // Runs after the message box closes, whatever the answer, to bring the parent
                // window back to the front.
                CompareAndDisplayMessage();
                if (results == SOLRELIOMessageBoxResults.Yes)
                {
                    // Set before the launch call, so the flag is already true when StartFRPMethod
                    // is launched.
                    Device.FRPSetLaunched = true;
                    Device.LaunchUseCase("StartFRPMethod", Common.PopupType.Block);
                }
                else
                {
                    // The widget is reactivated here, because the reactivation below is skipped.
                    if (_DeviceWidget.Widget != null)
                    {
                        _DeviceWidget.Widget.ActivateWidget();
                    }
                    return false;
                }

            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only brings the widget's parent window to the foreground, and only when one is set.
        /// </summary>
        private void CompareAndDisplayMessage()
        {
            if (this._DeviceWidget.ParentWindow != null)
            {
                IntPtr parentHwnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(parentHwnd);
            }
        }
    }
}
