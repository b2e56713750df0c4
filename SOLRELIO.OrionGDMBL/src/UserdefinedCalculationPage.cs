/*
 * Handles Next and Cancel for a wizard page whose changes are held as hot items in the controller.
 * On Next, invalid hot items produce a warning and keep the page Ready for correction. Otherwise,
 * dirty items are written asynchronously, and the callback runs after a good write, or after the
 * abort flow is queued when the write fails. With no changes, the page advances at once. Cancel
 * replaces all queued pages with CancelFlow and calls back.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionGDMBL
{
    class UserdefinedCalculationPage : MethodPage
    {
        public UserdefinedCalculationPage(ILogger logger)
            : base(logger)
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device, nothing happens and the callback is not invoked.
            if ((null == Controller) || (null == Controller.Device))
            {
                return;
            }

            // Blocks the write while any hot item fails validation; the user stays on this page.
            if (true == Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                                            "res_ApplicationTitle",
                                             SOLRELIOMessageBoxButtons.OK,
                                             MessageBoxImage.Warning,
                                             SOLRELIOMessageBoxDefaultButton.Button1,
                                             false);

                // Brings the parent window to the foreground after the warning dialog.
                if (null != Controller.ParentWindow)
                {
                    IntPtr windowPtr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowPtr);
                }
                Wizard.SetButtonState(MethodPageButtonState.Ready);
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Busy);
                // An unchanged page skips the write and advances directly in the else branch.
                if (true == Controller.IsDirty)
                {
                    // The delegate may run after the page has been torn down, so Controller and
                    // Device are checked again first.
                    Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, delegate(WriteResponse writeCompleted)
                    {
                        if ((null == Controller) || (null == Controller.Device))
                        {
                            return;
                        }

                        if ((null != writeCompleted) && (StatusCode.IsGood(writeCompleted.Status)))
                        {
                            _Log.Debug("UserdefinedCalculationPage : CalculationPage : write is successfull.");
                            Wizard.SetButtonState(MethodPageButtonState.Ready);
                            /// After a successful write, all the writable hot items needs to be cleared.
                            /// The next write should be based on new changes.
                            this.Controller.ClearAllHotItems();
                            // Hot items are cleared before advancing, so a later page's write does
                            // not repeat these values.
                            callback.Invoke();
                        }
                        else
                        {
                            // Messages are shown only for error statuses, but a null response or
                            // any other non-good status still reaches the abort steps below.
                            if ((null != writeCompleted) && (StatusCode.IsError(writeCompleted.Status)))
                            {
                                _Log.Debug("UserdefinedCalculationPage : CalculationPage : write is failed.");
                                /// Display the error/warning messages, if the current write has error/warning result.
                                if ((true == Controller.HandleErrorWarningMessages(writeCompleted))
                                    && (null != Controller.ParentWindow))
                                {
                                    IntPtr enableptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(enableptr);
                                }
                            }
                            if (null != Wizard)
                            {
                                // On failure the callback moves the wizard into the abort
                                // path that is queued here.
                                this.Leave();
                                Wizard.RemoveAllPages();
                                // The custom-abort flag is set before the abort flow is queued.
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                callback.Invoke();
                            }
                        }
                    });
                }
                else
                {
                    Wizard.SetButtonState(MethodPageButtonState.Ready);
                    // No write is needed, so the page advances immediately.
                    callback.Invoke();
                }
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            ///REmove all method page objects on exit. This will remove all indicator set objects
            ///stored as a part of this method
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            // Calls back right after CancelFlow is queued; this page writes nothing on cancel.
            callback.Invoke();
        }
    }
}
