/*
 * Runs one wizard step that turns off device simulation. On entry it reads the write-protect code
 * and the simulation-mode flag in one asynchronous read, and the read's callback shows Stack2 when
 * the code is 1 and Stack1 when the flag is 1. On Next it reads the Yes answer from the widget's
 * bindable items. A true Yes writes 0 to both simulation items at high priority, then moves on or
 * routes to ProcessAbortPage on a bad status. Any other answer replaces the remaining pages with
 * MethodCompleteFlow. Cancel swaps the current path for CancelFlow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class navigates to the DisableSimulation method 
    /// </summary>

    internal class DisableSimulationPage : MethodPage
    {
        /// <summary>
        /// Initialize the class object
        /// </summary>
        public DisableSimulationPage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Called when the page is entered by the wizard.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                // Without a controller no read is issued, and the buttons and panels are left as
                // they were.
                _Log.Error("DisableSimulationPage :: Enter : Verification value is Null");
                return;
            }

            // The last statement of Enter enables the buttons again as soon as the read is issued,
            // and the read's callback never changes button state.
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
            // Both items go in one request so a single callback sees both values, and the panel
            // logic below runs only when both are present in the result.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("byWriteProtectCode"));
            items.Add(new Item("EnableSimulationMode"));
            Controller.AsyncIO.ReadAsync(new OperationContext(), items, delegate (ReadResponse readresponse)
            {
                // The callback can run after the controller has gone, so it checks again and
                // returns quietly, leaving both panels untouched.
                if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                {
                    _Log.Error("DisableSimulationPage  :: Enter : Controller is Null");
                    return;
                }

                if (readresponse == null || readresponse.ResultCollection == null)
                {
                    _Log.Error("DisableSimulationPage  :: Enter : readresponse is Null");
                    return;
                }

                // If either item is missing from the result, neither panel is shown and nothing is
                // logged.
                if (readresponse.ResultCollection.Contains("byWriteProtectCode") && readresponse.ResultCollection.Contains("EnableSimulationMode"))
                {
                    // A null value for either item stops both checks, even when the other value is
                    // usable.
                    if (readresponse.ResultCollection["byWriteProtectCode"].Value == null || readresponse.ResultCollection["EnableSimulationMode"].Value == null)
                    {
                        _Log.Error("DisableSimulationPage  :: Enter : Value is Null");
                        return;
                    }
                    int codeWriteProtectCode = -1;
                    // If the parse fails the code stays -1 and the panel stays hidden.
                    Int32.TryParse(readresponse.ResultCollection["byWriteProtectCode"].Value.ToString(), out codeWriteProtectCode);
                    // Only exactly 1 shows Stack2: a value "1" parses to 1 and shows it, while "0"
                    // or "2" leaves its visibility as it was.
                    if (codeWriteProtectCode == 1)
                    {
                        IControl stack2 = Controller.GetControl("Stack2");
                        if (stack2 != null)
                        {
                            _Log.Error("DisableSimulationPage :: SubscribeWidgetParameters : Inputmeter value is Null");
                            stack2.Visible = true;
                        }
                    }

                    // This is parsed on its own, so Stack1 depends only on the simulation flag:
                    // "1" makes it visible, and any other value or text leaves it unchanged.
                    int codeEnableSimulationMode = -1;
                    Int32.TryParse(readresponse.ResultCollection["EnableSimulationMode"].Value.ToString(), out codeEnableSimulationMode);
                    if (codeEnableSimulationMode == 1)
                    {
                        IControl stack1 = Controller.GetControl("Stack1");
                        if (stack1 != null)
                        {
                            stack1.Visible = true;
                        }
                    }

                }
            });
            Wizard.SetButtonState(MethodPageButtonState.AllEnabled);
        }
        /// <summary>
        /// Called when the NextButton has been pressed by the user.
        /// </summary>
        /// <param name="callback">Callback after this method completed</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here does not call the callback, so the wizard stays on this page.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("DisableSimulationPage :: OnNext : Verification value is Null");
                return;
            }
            // Disables every button and then enables Next alone, so Next is the only active button
            // while the answer is handled.
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
            Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
            // The Yes and No answers are held in the bindable items of the controller viewed as a
            // WidgetController.
            DataItemCollection dataItems = (Controller as WidgetController).BindableItemCollection;
            if (dataItems == null)
            {
                _Log.Error("DisableSimulationPage :: OnNext : dataItem value is Null");
                return;
            }

            // A true Yes disables simulation. Any other value ends the method through
            // MethodCompleteFlow without writing.
            if (Convert.ToBoolean(dataItems["Yes"].UserValue))
            {
                ItemValueCollection writeValues = new ItemValueCollection();
                // Both simulation items are written as 0 in one high-priority request, so the
                // device receives them together.
                writeValues.Add(new ItemValue("EnableSimulationMode", 0));
                writeValues.Add(new ItemValue("EnableAlertSimulationMode", 0));

                if (Controller.AsyncIO == null)
                {
                    _Log.Error("DisableSimulationPage :: OnNext : Verification value is Null");
                    return;
                }

                Controller.AsyncIO.WriteAsync(new OperationContext { Priority = SOLRELIO.Common.OperationPriority.High }, writeValues, delegate (WriteResponse writeResponse)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("DisableSimulationPage :: OnNext : Verification value is Null");
                        return;
                    }
                    // Buttons come back on as soon as the device answers, before the response
                    // itself is checked.
                    Wizard.SetButtonState(MethodPageButtonState.AllEnabled);

                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("DisableSimulationPage :: OnNext : WriteResponse value is Null");
                        return;
                    }

                    // A good status continues to the next queued page; any other status clears the
                    // queue and routes to ProcessAbortPage.
                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        callback();
                    }
                    else
                    {
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("ProcessAbortPage");
                            callback();
                        }
                    }
                });
            }
            else
            {
                if (Wizard != null)
                {
                    // Replacing all queued pages leaves MethodCompleteFlow as the only path, so
                    // answering No skips the rest of the method.
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("MethodCompleteFlow");
                    callback();
                }
            }

            // Runs right after the write is issued or the path is set, without waiting for the
            // write callback, and clears both answers.
            if (dataItems.Contains("Yes"))
            {
                dataItems["Yes"].UserValue = false;
            }

            if (dataItems.Contains("No"))
            {
                dataItems["No"].UserValue = false;
            }

            if (Controller != null)
            {
                Controller.ClearAllHotItems();
            }
        }

        /// <summary>
        /// Called when the CancelButton has been pressed by the user.
        /// </summary>
        /// <param name="callback">Callback after this method completed</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Unlike the write-failure path, cancel clears the abort flag and removes only the
            // current path before adding CancelFlow.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
