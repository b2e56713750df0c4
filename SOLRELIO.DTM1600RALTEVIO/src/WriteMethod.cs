/*
 * Commits the page's edited hot items on Next. Invalid items keep the user on the page with a
 * warning. A dirty page writes its hot items asynchronously and advances only from the write's
 * callback: onward on success, or into Process_Abort_Flow on any failure. A clean page advances at
 * once, and Cancel swaps the current path for CancelFlow.
 */
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class WriteMethod : MethodPage
    {
        public WriteMethod(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("WriteMethod :: OnNext : Verification value is NULL.");
                return;
            }

            // Invalid input shows a warning, brings the window forward and re-enables the buttons,
            // then returns without the callback, so the page stays.
            if (this.Controller.IsInValidHotItemsExist())
            {
                this.Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1);

                //Bring the DTM window to foreground
                if (this.Controller.ParentWindow != null)
                {
                    System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(Handle);
                }

                this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);
                return;
            }

            //Set the ButtonState of Next and Cancel buttons to disabled
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Next_Cancel);

            // Returning right after starting the write leaves all further navigation to the
            // completion delegate.
            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    // Success re-enables the buttons and clears the hot items so the page is no
                    // longer dirty, then advances.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        //Set the ButtonState of Next and Cancel buttons to enabled
                        this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);

                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // A null response or any non-good status counts as failure. The error
                        // dialog and foregrounding happen only for error statuses the controller
                        // reports as handled, but every failure takes the abort route.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && this.Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            //Bring the DTM window to foreground
                            if (this.Controller.ParentWindow != null)
                            {
                                System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(Handle);
                            }
                        }

                        if (this.Wizard != null)
                        {
                            this.Wizard.RemoveAllPages();
                            this.Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }
                });

                return;
            }
            
            //Set the ButtonState of Next and Cancel buttons to Enabled
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);

            // Nothing to write, so the page advances directly along the current path.
            callback.Invoke();
        }

        public override void OnCancel(UI.LoadCancelCallback callback)
        {
            // The abort flag is cleared and the current path is replaced by CancelFlow before the
            // callback runs.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
