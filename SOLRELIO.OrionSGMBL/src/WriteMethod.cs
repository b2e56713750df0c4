/*
 * Writes the pending hot items to the device when Next is pressed and lets the wizard continue on
 * success. Invalid entries stop the page with a message, and an unchanged page goes straight on. A
 * failed write clears the pages and queues the abort path. Cancel swaps the current method path
 * for the cancel path.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    class WriteMethod : MethodPage
    {
        public WriteMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard != null)
            {
                // The Cancel button state is set before any check, so it is applied even when the
                // method returns early.
                Wizard.SetButtonState(MethodPageButtonState.Cancel);
            }

            // Verification.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("WriteMethod :: OnNext : Verification value is NULL.");
                return;
            }

            // Invalid items are checked here even when nothing is dirty. The user sees a warning,
            // the Back state is set and the callback is not called.
            if (Controller.IsInValidHotItemsExist())
            {
                string message = "res_CharacterDoesNotMatchInputMask";
                string caption = "res_ApplicationTitle";
                Controller.Device.ShowUserDialog(message, caption, SOLRELIOMessageBoxButtons.OK,System.Windows.MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr mainHwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(mainHwnd);
                }
                Wizard.SetButtonState(MethodPageButtonState.Back);
                return;
            }

            if (Controller.IsDirty)
            {
                // now we take the non filtered collection and write it to the instrument.
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        if (Wizard != null)
                        {
                            // On success the state is set to Back, then Cancel, and after the hot
                            // items are cleared to Back again, so Back is the last state applied
                            // before the callback.
                            Wizard.SetButtonState(MethodPageButtonState.Back);
                            Wizard.SetButtonState(MethodPageButtonState.Cancel);
                        }
                        this.Controller.ClearAllHotItems();
                        Wizard.SetButtonState(MethodPageButtonState.Back);
                        callback.Invoke();
                    }
                    else
                    {
                        // A null response skips the message handling but still counts as a
                        // failure.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            if (Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                            {
                                IntPtr mainHwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(mainHwnd);
                            }
                        }
                      
                        // Without a wizard, the callback is never called after a failed write.
                        if (Wizard != null)
                        {
                           Wizard.RemoveAllPages();
                           Wizard.AddMethodPath("Process_Abort_Flow");
                           callback.Invoke();
                        }
                    }
                });
            }
            else
            {
                // Nothing has changed, so nothing is written; the Back state is set and the wizard
                // continues.
                Wizard.SetButtonState(MethodPageButtonState.Back);
                callback.Invoke();
            }

        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
