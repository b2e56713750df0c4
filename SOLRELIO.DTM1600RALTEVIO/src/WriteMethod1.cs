/*
 * Writes the page's hot items when Next is pressed and the page is dirty. It advances from the
 * write callback on success or reroutes to Process_Abort_Flow on failure, and with nothing to
 * write it advances at once. No check for invalid hot items is made before writing, and both Enter
 * and ReEnter set the Cancel_Next button state.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class WriteMethod1 : MethodPage
    {
        public WriteMethod1(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            // Enter and ReEnter set the same state, so returning to the page restores the same
            // buttons.
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Cancel_Next);
        }

        public override void ReEnter()
        {
            base.ReEnter();
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Cancel_Next);
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("WriteMethod1 :: OnNext : Verification value is Null");
                return;
            }

            // A clean page skips the write. A dirty page returns right after starting the write
            // and lets the delegate navigate.
            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    // Success turns the buttons back on and clears the hot items, then advances.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);

                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // Any other outcome, including a null response, goes to
                        // Process_Abort_Flow. The message and foregrounding happen only for a
                        // handled error status.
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

            //Set the ButtonState of Next and Cancel buttons to enabled
            this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);

            callback.Invoke();
        }

        public override void OnCancel(UI.LoadCancelCallback callback)
        {
            // Cancel replaces the current path with CancelFlow before invoking the callback.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
