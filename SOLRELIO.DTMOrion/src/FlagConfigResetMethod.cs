/*
 * Runs a wizard step that resets the device's config-changed flag by reading the
 * ResetConfigChangedFlag item when the user presses Next. It then either continues the wizard or,
 * when the read fails and the controller handles the error, replaces the remaining pages with an
 * abort path. OnCancel reads IsResetStarted, which OnNext sets, to choose between a safe cancel
 * path and a plain one.
 */
namespace SOLRELIO.DTMOrion
{
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
    using System.Text;
    using System.Windows.Controls;

    internal class FlagConfigResetMethod : MethodPage
    {
        /// <summary>
        /// Set to true by OnNext and never cleared in this class.
        /// </summary>
        private bool IsResetStarted = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public FlagConfigResetMethod(ILogger logger) :base(logger)
        {
        }

        /// <summary>
        /// Raised when user invokes Next button on ProcessWizard to go to continue method execution.
        /// Start Config changed flag reset
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Set before the null check, so pressing Next counts as a started reset even when no
            // device is attached.
            IsResetStarted = true;

            if (Controller == null || Controller.Device == null)
                    return;

                StaticTextBlock statictextBlock = Controller.GetControl("methodMessage") as StaticTextBlock;
                if (statictextBlock != null)
                {
                    statictextBlock.SetLabelText(Controller.ResourceProvider.GetString("ResettingFlag"));
                }
                //Disable next button till reset is completed.
                Wizard.SetButtonState(MethodPageButtonState.Busy);
                //Disable cancel button while doing the reset operation
                Wizard.SetButtonState(MethodPageButtonState.CancelDisabled);

                // Blocks the calling thread for two seconds after the buttons are set to Busy and
                // CancelDisabled, and before the read is issued.
                System.Threading.Thread.Sleep(2000);

                var items = new SOLRELIO.Data.ItemCollection();
                items.Add(new SOLRELIO.Data.Item("ResetConfigChangedFlag"));

                // Reading this item is how the reset is requested. The delegate then completes or
                // aborts the step.
                Controller.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, items, delegate(SOLRELIO.Client.ReadResponse readResponse)
                {
                    if (Controller == null || readResponse == null)
                        return;

                    Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Wait);

                    if (!StatusCode.IsGood(readResponse.Status))
                    {
                        bool isHandled = Controller.HandleErrorWarningMessages(readResponse);
                        // If the error is not handled, the method returns without calling the
                        // callback, so the wizard stays on this page with its buttons in the Wait
                        // state.
                        if (isHandled)
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hWndToActivate = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTM.DTMPopupWindow.SetForegroundWindow(hWndToActivate);
                            }

                            if (Wizard != null)
                            {
                                // The remaining pages are cleared before the abort path is added,
                                // so the callback moves the wizard into Process_Abort_Flow.
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Wait);
                                callback();
                            }
                        }
                        return;
                    }
                    else
                    {
                        //Proceed to next step.
                        callback();
                        //Enable navigation buttons at last we need to do it in UI thread
                        Wizard.SetButtonState(SOLRELIO.UI.MethodPageButtonState.Wait);
                    }
                    });            
        }

        /// <summary>
        /// Raised when user invokes Cancel button on ProcessWizard or application closes
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (Wizard == null)
                return;

            base.OnCancel(callback);

            Wizard.IsCustomMethodAbort = true;

            Wizard.RemoveAllPages();
            // After a reset has started, the method waits two seconds and adds SafeCancelFlow
            // without calling the callback. Before a reset, it adds CancelFlow and calls the
            // callback at once.
            if (IsResetStarted)
            {
                System.Threading.Thread.Sleep(2000);
                Wizard.AddMethodPath("SafeCancelFlow");
            }
            else
            {
                Wizard.AddMethodPath("CancelFlow");
                callback();
            }
        }
    }
}
