/*
 * Runs one wizard step that reads the ResetConfigChangedFlag item, in the same pattern as the
 * device reset page. OnNext marks the reset as started, shows the flag-reset text, waits two
 * seconds and reads the item asynchronously at normal priority, then advances from the response
 * handler. A status that is not good can reroute to Process_Abort_Flow, and OnCancel picks its
 * cancel flow from IsResetStarted.
 */
using System;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.DTM;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700BL
{
    class FlagConfigResetMethod : MethodPage
    {

        public FlagConfigResetMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Set before the null check, so even an OnNext that returns early makes a later cancel
        /// take SafeCancelFlow.
        /// </summary>
        bool IsResetStarted = false;
        public override void OnNext(LoadNextCallback callback)
        {
            IsResetStarted = true;

            if (Controller == null || Controller.Device == null || Controller.ResourceProvider == null)
            {
                _Log.Error("FlagConfigResetMethod :: OnNext value is Null");
                return;
            }

            //setting the caption of the control
            StaticTextBlock messageLabelCtrl = Controller.GetControl("methodMessage") as StaticTextBlock;
            if (messageLabelCtrl != null)
            {
                messageLabelCtrl.SetLabelText(Controller.ResourceProvider.GetString("reset_config_flag_label"));
            }

            // The buttons go to Abort and then Next before the wait; the response handler later
            // sets Cancel.
            Wizard.SetButtonState(MethodPageButtonState.Abort);
            Wizard.SetButtonState(MethodPageButtonState.Next);

            //Provide 2 Seconds delay for the slave to start the Device Reset
            System.Threading.Thread.Sleep(2000);

            ItemCollection devResetItems = new ItemCollection();
            devResetItems.Add(new Item("ResetConfigChangedFlag"));

            OperationContext opsCtx = new OperationContext();
            opsCtx.Priority = OperationPriority.Normal;
            opsCtx.SessionID = Controller.SessionID;

            Controller.AsyncIO.ReadAsync(opsCtx, devResetItems, delegate(ReadResponse readResponse)
            {
                // Returning here skips the callback, so the wizard does not advance.
                if (Controller == null || Controller.Device == null || readResponse == null)
                {
                    return;
                }

                Wizard.SetButtonState(MethodPageButtonState.Cancel);

                if (readResponse != null && !StatusCode.IsGood(readResponse.Status))
                {
                    // The pages are replaced and the callback invoked only when
                    // HandleErrorWarningMessages returns true. When it returns false, the page
                    // neither reroutes nor advances.
                    if (Controller.HandleErrorWarningMessages(readResponse))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr uiHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(uiHandle);
                        }

                        //Remove all the defined process pages & go to Abort Alert Flow
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        Wizard.SetButtonState(MethodPageButtonState.Cancel);

                        callback.Invoke();
                    }
                }

                else
                {
                    // On a good status the callback runs before the Cancel button state is set.
                    callback.Invoke();
                    Wizard.SetButtonState(MethodPageButtonState.Cancel);
                }
            });

        }

        public override void OnCancel(LoadCancelCallback callback)
        {

            // Wizard is checked before base.OnCancel, so a null wizard skips the base cancel
            // handling too, and no callback is invoked.
            if (Wizard == null)
            {
                return;
            }
            base.OnCancel(callback);

            Wizard.IsCustomMethodAbort = true;
            
            Wizard.RemoveAllPages();

            // After a started reset the safe cancel path is queued after a two second wait.
            if (IsResetStarted == true)
            {
                System.Threading.Thread.Sleep(2000);
                Wizard.AddMethodPath("SafeCancelFlow");
            }
            else
            {
                Wizard.AddMethodPath("CancelFlow");
            }
            // A single callback follows either branch.
            callback.Invoke();
        }
    }
}
