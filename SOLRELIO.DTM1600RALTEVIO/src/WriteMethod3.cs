/*
 * Writes the page's hot items on Next and invokes the callback on every write outcome. Only an
 * error status that the controller reports as handled reroutes to Process_Abort_Flow; any other
 * failure advances along the current path.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class WriteMethod3 : MethodPage
    {
        public WriteMethod3(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                this._Log.Error("WriteMethod3 :: OnNext : Verification value is Null");
                return;
            }

            if (this.Controller.IsDirty)
            {
                this.Controller.AsyncIO.WriteHotItemsAsync(1, delegate (WriteResponse writeCompleted)
                {
                    // Success re-enables the buttons and clears the hot items before advancing.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        this.Wizard.SetButtonState(UI.MethodPageButtonState.Enable_Cancel);
                        this.Controller.ClearAllHotItems();
                        callback.Invoke();
                    }
                    else
                    {
                        // The reroute sits inside the handled-error branch. A null response, a
                        // non-error bad status, or an unhandled error leaves the existing path
                        // intact.
                        if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && this.Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            //Bring the DTM window to foreground
                            if (this.Controller.ParentWindow != null)
                            {
                                System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(Handle);
                            }

                            if (this.Wizard != null)
                            {
                                this.Wizard.RemoveAllPages();
                                this.Wizard.AddMethodPath("Process_Abort_Flow");
                            }
                        }
                        // Invoked for every failure, so the wizard moves on either into the abort
                        // flow or along the current path.
                        callback.Invoke();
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
            // Cancel clears the abort flag and replaces the current path with CancelFlow.
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
