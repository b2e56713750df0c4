/*
 * Resets the device from a wizard page when Next is pressed, then lets the wizard continue or
 * switch to an abort path. OnNext shows a resetting message, blocks for 2 s and reads the
 * "DeviceReset" item asynchronously. After another 2 s pause in the callback, it enables the
 * buttons and continues, swapping in the abort flow first if the status is bad. IsResetStarted,
 * set by OnNext, decides which path OnCancel adds.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Threading;

namespace SOLRELIO.DTMOrion
{
    class DeviceResetMethod : MethodPage
    {
        /// <summary>
        /// Becomes true once OnNext gets past the controller check and never goes back to false.
        /// From then on OnCancel picks the safe cancel path over the plain one.
        /// </summary>
        bool IsResetStarted = false;
        public DeviceResetMethod(ILogger logger) : base(logger)
        {
            System.Diagnostics.Debug.WriteLine("DeviceResetMethod");
        }
        public override void OnNext(LoadNextCallback callback)
        {
            System.Diagnostics.Debug.WriteLine("DeviceResetMethod::OnNext");
            if (Controller == null || Controller.Device == null)
                return;
            
            IsResetStarted = true;
            //Update Info Message
            StaticTextBlock messageControl = Controller.GetControl("methodMessage") as StaticTextBlock;
            if (messageControl != null)
            {
                messageControl.SetLabelText(Controller.ResourceProvider.GetString("res_Resetting"));
            }

            //Disable Next button & Cancel Buttons 
            Wizard.SetButtonState(MethodPageButtonState.Disable);
            Wizard.SetButtonState(MethodPageButtonState.Cancel);

            //reset
            Thread.Sleep(2000);//Sleep for 2Sec
            
            ItemCollection items = new ItemCollection();
            items.Add(new Item("DeviceReset"));
            Controller.AsyncIO.ReadAsync(new OperationContext(), items, new Client.DeviceReadCallback((Client.ReadResponse readResponse) =>
            {
                //Device was Reset
                Thread.Sleep(2000);//Sleep for 2Sec

                // A null response returns before the buttons are enabled and before the callback
                // runs, so the page stays with its buttons disabled.
                if (Controller == null || Controller.Device == null || readResponse == null)
                    return;

                Wizard.SetButtonState(MethodPageButtonState.Enable);
                if (StatusCode.IsGood(readResponse.Status) == false)
                {
                    // The error handler's return value decides whether the parent window is
                    // brought to the foreground.
                    bool result = Controller.HandleErrorWarningMessages(readResponse);
                    if (result && Controller.ParentWindow != null)
                    {
                        IntPtr parentWindowHandle = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTM.DTMPopupWindow.SetForegroundWindow(parentWindowHandle);
                    }

                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        Wizard.SetButtonState(MethodPageButtonState.Enable);
                    }
                }
                // The callback runs on both the good and the bad path. On the bad path, when a
                // wizard exists, its pages have already been replaced by the abort flow.
                callback.Invoke();
            }));
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.RemoveAllPages();
            if (IsResetStarted)
            {
                // After a started reset, cancelling also waits 2 s before the safe cancel path is
                // added.
                Thread.Sleep(2000);//Sleep for 2Sec
                Wizard.AddMethodPath("SafeCancelFlow");
                callback.Invoke();
            }
            else
            {
                Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }
        }
    }
}
