/*
 * Runs a one-item reset write on Next. It shows a status label, disables the buttons and waits,
 * then asynchronously writes false to ResetConfigChangedFlag. After a further wait it either
 * advances the wizard or reroutes it to the abort path, depending on the write status. The
 * IsResetStarted flag set at the start of OnNext decides which cancel path OnCancel queues.
 */
using System.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class FlagConfigResetMethod : MethodPage
    {
        /// <summary>
        /// Set once OnNext begins and never cleared here; while it is true, OnCancel takes
        /// SafeCancelFlow.
        /// </summary>
        private bool IsResetStarted;
        
        public FlagConfigResetMethod(Logger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            // Set before the null guard, so even a Next that returns early counts as a started
            // reset when cancelling.
            this.IsResetStarted = true;
            if (this.Controller == null || this.Controller.Device == null || this.Controller.ResourceProvider == null)
            {
                this._Log.Error("FlagConfigResetMethod :: OnNext value is Null");
                return;
            }
            StaticTextBlock statusControl = this.Controller.GetControl("methodMessage") as StaticTextBlock;
            if (statusControl != null)
            {
                statusControl.SetLabelText(this.Controller.ResourceProvider.GetString("reset_config_flag_label"));
            }

            //Set the ButtonState of "Cancel" button to disabled
            this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Next_Cancel);
            // Of the two calls, this later one leaves the wizard in the Cancel button state while
            // the write runs.
            this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Cancel);

            // Blocks the calling thread for two seconds before the write is queued.
            Thread.Sleep(2000);

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("ResetConfigChangedFlag", false));
            // Priority 1 is passed in the operation context. The delegate runs when the write
            // completes, and every wizard change after this point happens inside it.
            this.Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemValueCollection, delegate (WriteResponse writeResponse)
            {
                // If any of these is missing, the delegate returns without invoking the callback,
                // so the wizard does not advance.
                if (this.Controller == null || this.Controller.Device == null || this.Wizard == null || writeResponse == null)
                {
                    return;
                }

                // Waits six more seconds on the completion thread before touching the buttons.
                Thread.Sleep(6000);
                if (this.Wizard != null)
                {
                    this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Enable_Cancel);
                }

                if (writeResponse != null && !StatusCode.IsGood(writeResponse.Status))
                {
                    // The wizard is sent to Process_Abort_Flow only when the controller handles
                    // the error. An unhandled bad status falls through without invoking the
                    // callback, leaving the page in place with Cancel enabled.
                    if (this.Controller.HandleErrorWarningMessages(writeResponse))
                    {
                        //Bring the DTM window to foreground
                        if (this.Controller.ParentWindow != null)
                        {
                            System.IntPtr Handle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(Handle);
                        }

                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Enable_Cancel);
                        callback.Invoke();
                        return;
                    }
                }
                else
                {
                    // On a good status the callback advances to the next page first, and the
                    // buttons are re-enabled afterwards.
                    callback.Invoke();
                    this.Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Enable_Cancel);
                }
                return;
            });
        }

        public override void OnCancel(UI.LoadCancelCallback callback)
        {
            if (this.Wizard == null)
            {
                return;
            }

            // All queued pages are dropped before a cancel path is added, so the cancel flow
            // replaces the rest of the method.
            this.Wizard.IsCustomMethodAbort = true;
            this.Wizard.RemoveAllPages();

            // After a started reset the safe cancel path is
            // queued after a two second wait.
            if (this.IsResetStarted)
            {
                Thread.Sleep(2000);
                this.Wizard.AddMethodPath("SafeCancelFlow");
                callback.Invoke();
            }
            else
            {
                this.Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }
        }
    }
}
