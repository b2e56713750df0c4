/*
 * Validates the user's zero verification values on Next. If any hot item is invalid, it shows a
 * warning dialog, brings the parent window forward, enables only Previous and stays. Otherwise, if
 * the controller is dirty, it writes the hot items asynchronously. On a good status it clears them
 * and advances; on failure it shows the device messages and stays. With nothing dirty, it advances
 * at once. Enter disables the buttons on arrival.
 */
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using System;

namespace SOLRELIO.DTM5700BL
{
    class ZeroVerificationUserValuePageMethod : MethodPage
    {
        #region Methods

        public ZeroVerificationUserValuePageMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ZeroVerificationUserValuePageMethod :: OnNext : Verification value is NULL.");
                return;
            }
            // Invalid input is caught before any write, so nothing reaches the device.
            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    // The dialog can leave the parent window behind others, so it is brought back
                    // to the front.
                    IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(handle);
                }
                Wizard.SetButtonState(MethodPageButtonState.EnableOnlyPrevious);
                return;
            }
            // Buttons stay disabled while a write may be pending.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);
            if (Controller.IsDirty)
            {
                // Writes only the changed hot items, at priority 1; the result arrives in the
                // lambda.
                Controller.AsyncIO.WriteHotItemsAsync(1, (writeCompleted) =>
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("ZeroVerificationUserValuePageMethod :: OnNext : Verification value is NULL.");
                        return;
                    }
                    // Hot items are cleared only after a good write, so a failed write keeps the
                    // edits for another try.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("ZeroVerificationUserValuePageMethod :: OnNext :Write value is Successful");
                        Wizard.SetButtonState(MethodPageButtonState.EnableOnlyPrevious);
                        Controller.ClearAllHotItems();
                        callback();
                    }
                    else
                    {
                        Wizard.SetButtonState(MethodPageButtonState.EnableOnlyPrevious);
                        // The window is brought forward only when HandleErrorWarningMessages
                        // returns true after an error status.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                        {

                            if (Controller.ParentWindow != null)
                            {
                                IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                        // The callback is not called, so the wizard stays on this page with only
                        // Previous enabled.
                        return;
                    }
                });
            }
            else
            {
                // Nothing changed, so the wizard advances without writing.
                Wizard.SetButtonState(MethodPageButtonState.EnableOnlyPrevious);
                callback();
            }
        }

        public override void Enter()
        {
            base.Enter();
            // Disabled on arrival; OnNext sets the button state again when it runs.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
