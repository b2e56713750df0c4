/*
 * Loads seven device parameters into the controller's data items when the page opens, and writes
 * any edited (hot) items back when the user presses Next. Each handler disables the wizard buttons
 * before it starts an asynchronous device call, and the completion delegate re-enables them on
 * success. A failed write runs the controller's error message handling, brings the parent window
 * to the front, replaces the remaining wizard pages with the abort path and still invokes the Next
 * callback, so the wizard moves into that path. Cancel replaces the pages with the cancel path
 * instead.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class APMConfigurationPage : MethodPage
    {
        public APMConfigurationPage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Method called when entering this page
        /// </summary>
        public override void Enter()
        {
            // The read and the button calls below need all three, so if any is missing the page
            // returns without disabling the buttons or starting the read.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("APMConfigurationPage :: Enter : Controller or Device or Wizard is null");
                return;
            }

            // Only a read callback that gets a non-null result set and a non-error status
            // re-enables the buttons; the early returns in that callback leave them disabled.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
            items.Add(new SOLRELIO.Data.Item("current_date"));
            items.Add(new SOLRELIO.Data.Item("contract_start_time"));
            items.Add(new SOLRELIO.Data.Item("current_time"));
            items.Add(new SOLRELIO.Data.Item("contract_total_pv_1"));
            items.Add(new SOLRELIO.Data.Item("contract_total_pv_2"));
            items.Add(new SOLRELIO.Data.Item("contract_total_pv_3"));
            items.Add(new SOLRELIO.Data.Item("contract_total_pv_4"));

            // The read uses the controller's current session ID, and its results are handled in
            // the delegate when the device answers.
            Controller.Device.ReadAsync(new SOLRELIO.Common.OperationContext() { SessionID = Controller.SessionID }, items, delegate(SOLRELIO.Client.ReadResponse readResponse)
            {
                if (readResponse == null || (readResponse.ResultCollection) == null)
                {
                    _Log.Error("APMConfigurationPage :: Enter : readResponse or readResponse.ResultCollection is null");
                    return;
                }
                if (SOLRELIO.Common.StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error("APMConfigurationPage :: Enter : readResponse is Bad");
                    return;
                }

                foreach (SOLRELIO.Data.ItemValueResult result in readResponse.ResultCollection)
                {
                    if (Controller != null && result != null && result.Value != null)
                    {
                        // The device result named current_time is stored in the data item
                        // current_time_extra, and every other result goes to the item of its own
                        // name; for example, contract_total_pv_2 lands in contract_total_pv_2.
                        string itemName = result.Name == "current_time" ? "current_time_extra" : result.Name;
                        SOLRELIO.Data.DataItem dataItem = Controller.GetItem(itemName);
                        // Results whose name has no matching data item are skipped.
                        if (dataItem != null)
                            dataItem.SetDeviceValue(result);
                    }
                }

                Wizard.SetButtonState(MethodPageButtonState.Enabled);
            });

        }

        /// <summary>
        /// Method called when leaving this page
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("APMConfigurationPage :: OnNext : Controller or Wizard is null");
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            // With no pending edits the page re-enables the buttons and continues at once, without
            // writing.
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(1, delegate(WriteResponse writeCompleted)
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("APMConfigurationPage :: OnNext : Controller or Device or Wizard is null");
                        return;
                    }

                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("APMConfigurationPage :: OnNext : Write Value Successful");
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                        // Pending edits are cleared once the device accepts them, and then the
                        // callback hands control back to the wizard.
                        Controller.ClearAllHotItems();
                        callback.Invoke();                        
                        return;
                    }

                    _Log.Error("APMConfigurationPage :: OnNext : Write Value UnSuccessful"); 

                    // The window is raised only when the status is an error, the controller's
                    // message handling returns true and a parent window exists; a null response
                    // skips this and goes straight to the abort steps.
                    if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted) && Controller.ParentWindow != null)
                    {
                        IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }

                    if (Wizard != null)
                    {
                        // The steps run in this order: the page leaves, all pages are dropped, the
                        // custom-abort flag is set and the abort path is queued, and only then
                        // does the callback hand control back. The buttons stay disabled on this
                        // path.
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }
                }
                );
            }

            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                callback.Invoke();
            }

        }

        /// <summary>
        /// Method called when cancel this method
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel runs the base handling first, then flags a custom abort, drops the remaining
            // pages and queues the cancel path before returning through the callback.
            base.OnCancel(callback);
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }


    }
}
