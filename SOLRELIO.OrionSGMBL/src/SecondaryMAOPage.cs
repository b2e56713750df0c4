/*
 * Runs the wizard page for the secondary mA output. Enter and ReEnter offer Next/Finish, and
 * ReEnter also rereads the added damping value from the device. OnNext stops at hot items that
 * fail their input mask. If nothing was edited it advances at once; otherwise it writes the hot
 * items asynchronously. On a good write it clears the hot items and advances; on an error it lists
 * every rejected parameter and then replaces the remaining pages with the abort flow. OnCancel
 * swaps only the current method path for the cancel flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Page for the secondary mA output. It writes edited values and lists the rejected parameters
    /// on failure.
    /// </summary>
    internal class SecondaryMAOPage : MethodPage
    {
        public SecondaryMAOPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.NextFinish);
           
        }

        /// <summary>
        /// Refreshes the added damping value so that re-entering the page shows what the device
        /// currently holds.
        /// </summary>
        public override void ReEnter()
        {
            // The base re-entry and the button state are set before the device check, so they
            // still happen when no device is attached.
            base.ReEnter();
            _Log.Debug("SecondaryMAOPage :: maOutput2Page : ReEnter");
            Wizard.SetButtonState(MethodPageButtonState.NextFinish);

            if (Controller == null || Controller.Device == null)
                return;

            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item("AddedDampingOnSecondaryMaOutput"));

            Controller.RefreshAsync(itemCollection, 0);
        }

        /// <summary>
        /// The structure matches the primary page, but this page writes with Edge mode and builds
        /// its own rejection message.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device this returns before invoking the callback, so the
            // wizard does not move on.
            if (Controller == null || Controller.Device == null)
                return;

            if (Controller.IsInValidHotItemsExist())
            {
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(windowHandle);
                }
                // Unlike the primary page, this puts back plain Next rather than NextFinish.
                Wizard.SetButtonState(MethodPageButtonState.Next);
                return;
            }

            // Only Back is offered until the outcome is known; the success path and the unedited
            // branch switch it to Next, while a failed write leads to the abort flow instead.
            Wizard.SetButtonState(MethodPageButtonState.Back);
            if (Controller.IsDirty)
            {
                Controller.AsyncIO.WriteHotItemsAsync(ExecutionMode.Edge, (writeCompleted) =>
                    {
                        if (Controller == null || Controller.Device == null || writeCompleted == null)
                            return;
                        if (StatusCode.IsGood(writeCompleted.Status))
                        {
                            _Log.Debug("SecondaryMAOPage :: maOutput2Page : Write is sucessfull");
                            Wizard.SetButtonState(MethodPageButtonState.Next);
                            // Hot items are cleared only after a good write, so a rejected write
                            // does not discard the pending edits.
                            this.Controller.ClearAllHotItems();
                            callback();
                            // The return matters: without it the success path would fall into the
                            // abort block below.
                            return;
                        }
                        else if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                        {
                            _Log.Debug("SecondaryMAOPage :: maOutput2Page : Write is failed");

                            StringBuilder sb = new StringBuilder();
                            // The message starts with a header line, followed by one "Parameter :
                            // label" line for each result whose status is an error.
                            sb.AppendLine(Controller.Device.ResourceProvider.GetString("res_TransmitterRejected"));

                            foreach (var result in writeCompleted.ResultCollection)
                            {
                                if (SOLRELIO.Common.StatusCode.IsError(result.StatusCode))
                                {
                                    string label = Controller.Device.GetLabelForItem(result.Name);
                                    sb.AppendLine(Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + label);

                                }
                            }

                            // The response line uses the first errored result, or the first result
                            // if none errored. For example, with results A good, B error and C
                            // error, B and C are listed and the response text comes from B. An
                            // empty collection adds no response line.
                            var rejected = writeCompleted.ResultCollection.FirstOrDefault(r => SOLRELIO.Common.StatusCode.IsError(r.StatusCode)) ?? writeCompleted.ResultCollection.FirstOrDefault();
                            if (rejected != null)
                                sb.AppendLine(Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(rejected.StatusCode.Message));

                            // Here the built text is passed as the message, whereas the input-mask
                            // dialog above passes a resource key.
                            Controller.Device.ShowUserDialog(sb.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);

                            if (Controller.ParentWindow != null)
                            {
                                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                        }

                        // Any non-success status, including one that is not an error, reaches this
                        // block and aborts.
                        if (Wizard != null)
                        {
                            // All queued pages are dropped before the abort path is added, so the
                            // callback loads the abort flow next rather than a later page.
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                    });
            }
            else
            {
                callback();
                Wizard.SetButtonState(MethodPageButtonState.Next);
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel clears the aborted flag and removes only the current method path, unlike the
            // abort branch, which removes every page.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            
        }
    }
}
