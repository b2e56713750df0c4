/*
 * Runs an installation check on the device for each of the flow and no-flow options the user
 * turned on, and then follows that check to a pass or failure result. Enter writes the chosen
 * checker items, waits, swaps the on-screen messages and hands a status and state pair of items to
 * ReadProgress. ReadProgress keeps reading that pair and updating the progress text. It uses the
 * Count field across its chained reads to confirm a status of 100 before it passes the last
 * response back to Enter's callback. That callback chooses the pass or failure screen by
 * RunningState and, on a pass, may write a recurring schedule. OnNext and OnCancel only switch
 * wizard paths.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using NLog;
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Wizard page that starts a flow or no-flow installation check on the device, polls its
    /// progress until it finishes, and on a pass offers to schedule a recurring verification.
    /// </summary>
    public class MeterInstalVerifyStart : MethodPage
    {
        /// <summary>
        /// Counts extra polls made after the status first reads 100, so the final result is only
        /// accepted after several confirming reads; it is reset to 0 once polling ends.
        /// </summary>
        ushort Count;
        /// <summary>
        /// Only forwards the logger to the base page, so Count starts at 0 for a new page.
        /// </summary>
        public MeterInstalVerifyStart(Logger logger) : base(logger)
        {

        }

        /// <summary>
        /// Returns as soon as the first write is started. Polling, the result screens, the schedule
        /// dialog and the final button states all happen later, inside the nested callbacks.
        /// </summary>
        public override void Enter()
        {
            // Without a wizard or controller the page only logs. The buttons stay as they were and
            // nothing is sent to the device.
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyStart :: Enter : Wizard or Controller is Null.");
                return;
            }
            this.Wizard.SetButtonState(MethodPageButtonState.Cancel);
            // The second call follows the first, so the state left in force is Cancel plus
            // Previous.
            this.Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Previous);

            // Holds one entry per chosen option, so both checkers are started in one request when
            // both are chosen. For example, FlowPresent "True" and NoFlowPresent "False" gives a
            // single FlowInstallationChecker entry.
            Data.ItemValueCollection itemsToWrite = new Data.ItemValueCollection();
            // The two choices are looked up and tested independently, so either one, both or
            // neither can end up in the write.
            var flowPresent = this.Controller.GetItem("FlowPresent");
            // The user choice is compared as the text "True", so a missing item, a null value or
            // any other text leaves that checker out of the write.
            if (flowPresent != null && flowPresent.UserValue != null && flowPresent.UserValue.ToString() == "True")
            {
                // The checker item is only ever written as true here. A choice that is not set
                // adds nothing, and nothing writes false.
                itemsToWrite.Add(new Data.ItemValue("FlowInstallationChecker", true));
            }
            var noFlowPresent = this.Controller.GetItem("NoFlowPresent");
            if (noFlowPresent != null && noFlowPresent.UserValue != null && noFlowPresent.UserValue.ToString() == "True")
            {
                itemsToWrite.Add(new Data.ItemValue("NoFlowInstallationChecker", true));
            }
            // With neither choice set nothing is written, no polling starts and the page stays as
            // it is.
            if (itemsToWrite.Count <= 0)
            {
                _Log.Error("MeterInstalVerifyStart :: Enter : No items to write.");
                return;
            }
            // No priority is set on this context, unlike the priority 1 writes in the ED curve
            // reset and factory restore pages.
            this.Controller.AsyncIO.WriteAsync(new OperationContext(),
                                                itemsToWrite,
                                                (Client.WriteResponse writeresponse) =>
                                                {
                                                    // Checked again because the callback runs later than
                                                    // Enter. A null here ends the whole flow with a log
                                                    // entry, and the page keeps its Cancel and Previous
                                                    // buttons.
                                                    if (this.Controller == null || this.Wizard == null)
                                                    {
                                                        _Log.Error("MeterInstalVerifyStart :: Enter : Controller or Wizard is null.");
                                                        return;
                                                    }
                                                    // A missing response or result collection stops
                                                    // before any message is swapped, so StartMessage
                                                    // stays visible.
                                                    if (writeresponse == null || writeresponse.ResultCollection == null)
                                                    {
                                                        _Log.Error("MeterInstalVerifyStart :: Enter : writeresponse or writeresponse.ResultCollection is null.");
                                                        return;
                                                    }
                                                    // Only an error status stops the flow. A good or
                                                    // warning status goes on to the wait and the
                                                    // polling.
                                                    if (StatusCode.IsError(writeresponse.Status))
                                                    {
                                                        _Log.Error("MeterInstalVerifyStart :: Enter : Failed to write the target value.");
                                                        return;
                                                    }
                                                    // Gives the device time to start the check before
                                                    // the first status read. This blocks whichever
                                                    // thread runs the write callback for two seconds.
                                                    System.Threading.Thread.Sleep(2000);

                                                    // Both items are read together in every poll, so
                                                    // each response carries the status and state as a
                                                    // pair that ReadProgress compares.
                                                    Data.ItemCollection itemcollection = new Data.ItemCollection();
                                                    itemcollection.Add(new Data.Item("VerifyInstallationStatus"));
                                                    itemcollection.Add(new Data.Item("RunningState"));

                                                    // The messages are swapped before the first read, so
                                                    // the progress text is on screen while polling runs.
                                                    // StartMessage is not shown again on any later path
                                                    // in this page.
                                                    HideOrShowControl("StartMessage", false);
                                                    HideOrShowControl("ProgressMessage", true);
                                                    HideOrShowControl("VerificationMessage", true);
                                                    // The callback runs only once polling has ended,
                                                    // either with a completed status or with a
                                                    // non-running state.
                                                    ReadProgress(itemcollection, (Client.ReadResponse readStatusResult) =>
                                                    {
                                                        if (this.Controller == null || this.Wizard == null)
                                                        {
                                                            _Log.Error("MeterInstalVerifyStart :: Enter : Controller or Wizard is Null.");
                                                            return;
                                                        }
                                                        if (StatusCode.IsError(readStatusResult.Status))
                                                        {
                                                            _Log.Error("MeterInstalVerifyStart :: Enter : Failed to read.");
                                                            return;
                                                        }
                                                        // This indexes the result collection directly,
                                                        // unlike the null-checked lookups in ReadProgress.
                                                        // ReadProgress has already confirmed that
                                                        // RunningState is present and not null.
                                                        string _RunningState = readStatusResult.ResultCollection["RunningState"].Value.ToString();
                                                        // A RunningState of "2" is handled as a pass and "3"
                                                        // as a failure. Any other value leaves the progress
                                                        // messages on screen.
                                                        if (!string.IsNullOrEmpty(_RunningState) && _RunningState == "2")
                                                        {
                                                            // A pass removes both progress messages before the
                                                            // dialog opens, so the user sees only the pass text
                                                            // behind it.
                                                            HideOrShowControl("ProgressMessage", false);
                                                            HideOrShowControl("VerificationMessage", false);
                                                            HideOrShowControl("PassMessage", true);
                                                            // Button2 is the default, so simply confirming the
                                                            // dialog declines the recurring schedule.
                                                            var Result = this.Controller.Device.ShowUserDialog("ScheduleSMVLabel", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button2, false);
                                                            // With no parent window the refocus step is skipped,
                                                            // and the flow goes on with the dialog result.
                                                            if (this.Controller.ParentWindow != null)
                                                            {
                                                                var wind = DTM.DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                                                // Brings the host window back to the front after the
                                                                // modal dialog.
                                                                DTM.DTMPopupWindow.SetForegroundWindow(wind);
                                                            }
                                                            // Any answer other than Yes skips the schedule write
                                                            // and goes straight to the final button states.
                                                            if (Result == SOLRELIOMessageBoxResults.Yes)
                                                            {
                                                                // Reuses the collection from the start write, so it
                                                                // must be cleared first, or the checker items would
                                                                // be written again.
                                                                itemsToWrite.Clear();
                                                                // The recurring time is fixed at 720, in whatever
                                                                // unit the device uses for this item.
                                                                itemsToWrite.Add(new Data.ItemValue("FRFMVRecurringTime", 720));
                                                                // The schedule write is only started here. The
                                                                // button states below are set at once, without
                                                                // waiting for it.
                                                                this.Controller.AsyncIO.WriteAsync(new OperationContext(),
                                                                                                    itemsToWrite,
                                                                                                    (Client.WriteResponse writeResponse) =>
                                                                                                    {
                                                                                                        if (this.Controller == null || this.Wizard == null)
                                                                                                        {
                                                                                                            _Log.Error("MeterInstalVerifyStart :: Enter : Controller or Wizard is Null.");
                                                                                                            return;
                                                                                                        }
                                                                                                        if (writeResponse == null || writeResponse.ResultCollection == null)
                                                                                                        {
                                                                                                            _Log.Error("MeterInstalVerifyStart :: Enter : writeResponse or writeResponse.ResultCollection is Null.");
                                                                                                            return;
                                                                                                        }
                                                                                                        // A failed schedule write is only logged. The pass
                                                                                                        // message and the Finish state set after the dialog
                                                                                                        // stay in place.
                                                                                                        if (StatusCode.IsError(writeResponse.Status))
                                                                                                        {
                                                                                                            _Log.Error("MeterInstalVerifyStart :: Enter : Failed to write the target value.");
                                                                                                            return;
                                                                                                        }
                                                                                                        // NoteMessage appears only after the schedule write
                                                                                                        // comes back with a non-error status, which can be
                                                                                                        // after Finish is already enabled.
                                                                                                        HideOrShowControl("NoteMessage", true);
                                                                                                    });
                                                            }
                                                            this.Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Previous);
                                                            // Applied last, so Finish is the button state left
                                                            // in force.
                                                            this.Wizard.SetButtonState(MethodPageButtonState.Finish);
                                                        }
                                                        else if (_RunningState == "3")
                                                        {
                                                            // A failure shows FailedMessage in place of
                                                            // PassMessage and opens no schedule dialog, but it
                                                            // ends with the same button states as a pass.
                                                            HideOrShowControl("ProgressMessage", false);
                                                            HideOrShowControl("VerificationMessage", false);
                                                            HideOrShowControl("FailedMessage", true);
                                                            this.Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Previous);
                                                            this.Wizard.SetButtonState(MethodPageButtonState.Finish);
                                                        }
                                                    });
                                                });

        }

        /// <summary>
        /// Receives the last read response once polling stops.
        /// </summary>
        public delegate void ReadResultCallback(Client.ReadResponse response);
        /// <summary>
        /// Sets visibility only for controls that are StaticTextBlocks. A missing name, or a
        /// control of another type, is ignored without any log entry.
        /// </summary>
        void HideOrShowControl(string name, bool status)
        {
            // Uses this.Controller without a null check. Every call in this page is made after a
            // check that Controller is not null.
            IControl _Contrl = this.Controller.GetControl(name);
            if (_Contrl != null)
            {
                StaticTextBlock _StaticTextBlock = _Contrl as StaticTextBlock;
                if (_StaticTextBlock != null)
                {
                    _StaticTextBlock.Visible = status;
                }
            }
        }

        /// <summary>
        /// Polls the device by issuing a new read from each read callback until the check finishes.
        /// There is no delay between reads and no limit on their number, and any failed or
        /// incomplete read stops polling without ever calling readResult.
        /// </summary>
        void ReadProgress(Data.ItemCollection itemcollection, ReadResultCallback readResult)
        {
            // If either is null, no read starts and neither the callback nor the log runs, so the
            // chain ends silently.
            if (this.Controller != null && this.Wizard != null)
            {
                // Only one read is outstanding at a time, because the next read starts from inside
                // this callback. The chain ends when a callback returns without calling
                // ReadProgress or readResult.
                this.Controller.AsyncIO.ReadAsync(new OperationContext(),
                                              itemcollection,
                                              (readResponse) =>
                                              {
                                                  // Checked for each response in the chain. A null
                                                  // here ends polling without calling readResult, so
                                                  // Enter never shows a pass or failure screen.
                                                  if (Controller == null || Wizard == null)
                                                  {
                                                      _Log.Error("MeterInstalVerifyStart :: ReadProgress : Controller or Wizard is Null.");
                                                      return;
                                                  }
                                                  if (readResponse == null || readResponse.ResultCollection == null)
                                                  {
                                                      _Log.Error("MeterInstalVerifyStart :: ReadProgress : readResponse or readResponse.ResultCollection is Null.");
                                                      return;
                                                  }
                                                  if (StatusCode.IsError(readResponse.Status))
                                                  {
                                                      // Logs the code of the failed status. The chain
                                                      // stops here, and the progress text keeps its last
                                                      // value.
                                                      _Log.Error(string.Format("MeterInstalVerifyStart :: ReadProgress : Read is Failed , Response code : {0}", readResponse.Status.Code));
                                                      return;
                                                  }

                                                  // The items are found by name, not by position.
                                                  // FirstOrDefault gives null when an item is missing,
                                                  // and it takes the first match if a name appears
                                                  // twice.
                                                  var itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "VerifyInstallationStatus").FirstOrDefault();
                                                  var runningStateResult = readResponse.ResultCollection.Where(RC => RC.Name == "RunningState").FirstOrDefault();

                                                  // Both items and both values must be present. If
                                                  // either is missing, polling stops at this response.
                                                  if (itemValueResult == null || itemValueResult.Value == null || runningStateResult == null || runningStateResult.Value == null)
                                                  {
                                                      _Log.Error("MeterInstalVerifyStart :: ReadProgress : itemValueResult or itemValueResult.Value or runningStateResult or runningStateResult.Value is Null.");
                                                      return;
                                                  }

                                                  // Holds the text put into the progress message for
                                                  // this response.
                                                  string _VerifyInstallationStatus;
                                                  // RunningState "1" means the check is still running,
                                                  // so the progress percentage is shown and the device
                                                  // is polled again.
                                                  if (runningStateResult.Value.ToString() == "1")
                                                  {
                                                      // In the running state the status is shown as text,
                                                      // without parsing, so a non-numeric value is
                                                      // displayed as it stands.
                                                      _VerifyInstallationStatus = itemValueResult.Value.ToString();
                                                      string debugMessage = string.Format("Meter Installation Verification : {0}", itemValueResult.Value);
                                                      // The resource text is used as a format string, and
                                                      // the status text goes into its first placeholder.
                                                      String _DisplayText = string.Format(this.Controller.ResourceProvider.GetString("MeterInstallVerProgress"), _VerifyInstallationStatus);
                                                      IControl _NoteControl = Controller.GetControl("ProgressMessage");
                                                      if (_NoteControl != null)
                                                      {
                                                          StaticTextBlock _NoteTextblock = _NoteControl as StaticTextBlock;
                                                          // An empty formatted text leaves the label showing
                                                          // the previous progress value.
                                                          if (_NoteTextblock != null && !string.IsNullOrEmpty(_DisplayText))
                                                          {
                                                              _NoteTextblock.SetLabelText(_DisplayText);
                                                          }
                                                      }
                                                      // Reads again at once with the same items and the
                                                      // same final callback, so the callback given by
                                                      // Enter travels unchanged to the end of the chain.
                                                      ReadProgress(itemcollection, readResult);
                                                  }
                                                  else
                                                  {
                                                      // Reached for any state other than "1", such as "2",
                                                      // "3" or an unexpected value.
                                                      UInt16 _VerifyInstallationResult;
                                                      // If parsing fails the result stays 0, which is not
                                                      // 100, so polling continues unless the state is "3".
                                                      UInt16.TryParse(itemValueResult.Value.ToString(), out _VerifyInstallationResult);
                                                      // Worked example: state "2" with status 60 reads
                                                      // again. State "3" with status 60 fails both tests
                                                      // and goes to the final branch, which hands the
                                                      // response on and leads to the failure screen.
                                                      if (_VerifyInstallationResult != 100 && runningStateResult.Value.ToString() != "3")
                                                      {
                                                          ReadProgress(itemcollection, readResult);
                                                      }
                                                      else if (_VerifyInstallationResult == 100 && Count <= 2)
                                                      {
                                                          // Trace with status 100 on each read: Count goes
                                                          // from 0 to 1, then to 2, then to 3, each time with
                                                          // another read. The fourth such read sees 3 and goes
                                                          // to the final branch. Count is not reset if the
                                                          // status drops below 100 in between, so the
                                                          // confirming reads need not come one after another.
                                                          Count++;
                                                          // Shows 100 whatever text the device sent, because
                                                          // the parsed value has already matched 100.
                                                          _VerifyInstallationStatus = "100";
                                                          string debugMessage = string.Format("Meter Installation Verification : {0}", 100);
                                                          String _DisplayText = string.Format(this.Controller.ResourceProvider.GetString("MeterInstallVerProgress"), _VerifyInstallationStatus);
                                                          IControl _NoteControl = Controller.GetControl("ProgressMessage");
                                                          if (_NoteControl != null)
                                                          {
                                                              StaticTextBlock _NoteTextblock = _NoteControl as StaticTextBlock;
                                                              if (_NoteTextblock != null && !string.IsNullOrEmpty(_DisplayText))
                                                              {
                                                                  _NoteTextblock.SetLabelText(_DisplayText);
                                                              }
                                                          }
                                                          // Reads again to confirm the 100 status, with no
                                                          // delay, the same as the running-state poll.
                                                          ReadProgress(itemcollection, readResult);
                                                      }
                                                      else
                                                      {
                                                          // Resets Count so a later run on this page starts
                                                          // counting from zero again.
                                                          this.Count = 0;
                                                          // Hands over the response that ended polling.
                                                          // Enter's callback then decides by RunningState
                                                          // alone. With status 100 and a state other than "2"
                                                          // or "3", neither result screen appears, and the
                                                          // progress messages stay on screen.
                                                          readResult(readResponse);
                                                      }
                                                  }
                                              });
            }
        }

        /// <summary>
        /// Moves the wizard on only through a path change. It does not check whether the
        /// verification ran or passed.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // The callback is not invoked here, so the wizard does not move on.
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyStart :: OnNext : Wizard or Controller is null.");
                return;
            }
            // Replaces the current path so that Next goes to the completion page.
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CompletePath");
            // Invoked after the path change, so the wizard loads the next page from CompletePath.
            callback();
        }

        /// <summary>
        /// Leaves the page for the cancel path whether or not a check or a schedule write is still
        /// in flight.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (this.Wizard == null || this.Controller == null)
            {
                _Log.Error("MeterInstalVerifyStart :: OnCancel : Wizard or Controller is null.");
                return;
            }
            // Clears every page before switching to the cancel path, so Previous cannot return
            // into the verification.
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelPath");
            // Invoked after the pages are cleared and CancelPath is added, so the cancel flow is
            // what the wizard loads.
            callback();
            return;
        }
    }
}
