/*
 * Writes the page's hot items on Next, after resetting the SetFrequencyOutputScaling item to false
 * each time the page is entered. A dirty page advances from the write callback: along the current
 * path on success, or into Process_Abort_Flow on failure. A clean page advances at once.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class WriteMethod2 : MethodPage
    {
        public WriteMethod2(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            if (this.Controller == null)
            {
                this._Log.Error("WriteMethod2 :: Enter : Controller is Null");
                return;
            }

            var SetFrequencyOutputScaling = this.Controller.GetItem("SetFrequencyOutputScaling");
            if (SetFrequencyOutputScaling != null)
            {
                // Reset on every Enter, so the item starts false whatever was chosen on an earlier
                // visit. A missing item is logged and entry continues.
                SetFrequencyOutputScaling.SetValue(false);
            }
            else
            {
                this._Log.Error("WriteMethod2 :: Enter : SetFrequencyOutputScaling value is Null");
            }
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("WriteMethod2 :: OnNext : Verification value is Null");
                return;
            }

            // The dirty check decides whether a write happens. After starting the write the method
            // returns, so only the delegate navigates.
            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    // Success clears the hot items before advancing, so the next page starts with
                    // none pending.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);

                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // Any failure, including a null response, reroutes to Process_Abort_Flow.
                        // The message and foregrounding appear only when the controller handles an
                        // error status.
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
            // No pending edits, so the page advances directly.
            callback.Invoke();
        }

        public override void OnCancel(UI.LoadCancelCallback callback)
        {
            // Cancel clears the abort flag and replaces the current path with CancelFlow, then
            // invokes the callback.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
