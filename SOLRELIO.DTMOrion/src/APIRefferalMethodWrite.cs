/*
 * Sends the hot items the user edited on this page to the device before the wizard advances.
 * OnNext locks the wizard buttons and refuses to go on when any hot item fails validation.
 * Otherwise it calls WriteHotItemsAsync with a completion delegate that either advances or
 * switches to the abort flow. When nothing is dirty it advances at once with no write.
 */
using System;
using System.Linq;
using System.Windows;
using System.Timers;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    internal class APIRefferalMethodWrite : MethodPage
    {
        #region Consructor

        public APIRefferalMethodWrite(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion

        #region MethodPage overrides

        public override void OnNext(LoadNextCallback callback)
        {
            bool bError;

            // Lock Wizard Next/Previous/Cancel buttons when we do a write to prevent the another thread from
            // accessing this page and trying to do a write at the same time. 
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);

            // IsDirty false means no hot item changed, so the else branch re-enables Cancel and
            // calls callback without any device traffic.
            if (Controller.IsDirty)
            {   //valid hot items
                bError = Controller.IsInValidHotItemsExist();
                if (bError == true)
                {
                    // A validation failure keeps the user on the page: the dialog is shown, the
                    // parent window is raised, only Cancel is re-enabled, and callback is not
                    // called.
                    Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button2, false);
                    IntPtr Wpf_ptr;
                    if (Controller.ParentWindow != null)
                    {
                        Wpf_ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(Wpf_ptr);
                    }
                    Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
                    return;
                }

                IAsyncIO asyncIO = Controller.AsyncIO;
                // Passed unchanged to WriteHotItemsAsync as its priority argument.
                int priority = 1;

                SOLRELIO.Client.DeviceWriteCallback onWriteCompleted = delegate(WriteResponse writeCompleted)
                {
                    if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                        return;
                    // Cancel is re-enabled before the status is examined, so both the success path
                    // and the abort path leave the buttons in the same state.
                    Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
                    if (StatusCode.IsGood(writeCompleted.Status))//Good
                    {
                        Controller.ClearAllHotItems();
                        callback();
                        return;
                    }
                    else if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        bool bWarningOrErrorshown = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (bWarningOrErrorshown && Controller.ParentWindow != null)
                        {
                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);

                        }
                    }
                    // A status that is not good ends here after any error message. The remaining
                    // pages are replaced with Process_Abort_Flow and IsCustomMethodAbort is set
                    // before callback.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback();
                    }

                };

                asyncIO.WriteHotItemsAsync(priority, onWriteCompleted);

            }
            else
            {
                //Nothing changed
                Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);

                // no write needed so just go on
                callback();
            }

        }

        /// <summary>
        /// Cancel clears all queued pages and routes the wizard to CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
