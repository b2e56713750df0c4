/*
 * Reads the device's LocateDevice item when Next is pressed, then lets the wizard go on, or
 * switches it to Process_Abort_Flow when the read fails. Cancel swaps the current method path for
 * CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class LocateDevice : MethodPage
    {

        public LocateDevice(ILogger logger) : base(logger)
        { }

        /// <summary>
        /// The callback is invoked once the read has answered; a failed read first replaces the
        /// remaining pages with the abort flow.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Without a controller or device the callback is never invoked, so the wizard does not
            // move on.
            if (Controller == null || Controller.Device == null)
                return;

            ItemCollection items = new ItemCollection();
            items.Add(new Item("LocateDevice"));


            Controller.AsyncIO.ReadAsync(new OperationContext(), items, delegate (ReadResponse readResponse)
            {
                if (Controller == null || Controller.Device == null)
                    return;
                // Success needs a good status and a result for LocateDevice; its value is not
                // used.
                if (readResponse != null && StatusCode.IsGood(readResponse.Status)
                && readResponse.ResultCollection != null
                && readResponse.ResultCollection.Contains("LocateDevice"))
                {
                    _Log.Debug("LocateDevice :: Read is successful.");
                }
                else
                {
                    if (Controller == null)
                        return;
                    _Log.Debug("LocateDevice :: Read is failed.");

                    // The parent window is brought forward only when HandleErrorWarningMessages
                    // returns true.
                    bool errorMsg = Controller.HandleErrorWarningMessages(readResponse);
                    if (errorMsg && Controller.ParentWindow != null)
                    {
                        System.IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(ptr);
                    }

                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Reached on both success and failure, so the wizard continues along whichever
                // path is now set.
                callback.Invoke();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Clears the abort flag before the current method path is replaced by CancelFlow.
            Wizard.IsMethodAborted = false;

            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
