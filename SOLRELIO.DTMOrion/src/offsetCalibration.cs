/*
 * Runs the wizard step that sends a temperature offset calibration to the device and routes the
 * wizard by its outcome. OnNext validates the entered offset and writes it with the command item
 * in one asynchronous write at priority 1. On success it reads the calibration failure flag to
 * publish states and fire a status event; on a write error it switches the wizard to the abort
 * path. TempOutput carries the parsed offset from the check to the write.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// This method page for Temperature Calibration method
    /// </summary>    
    internal class offsetCalibration : MethodPage
    {
        /// <summary>
        /// Temperature Output Value
        /// </summary>
        private float TempOutput;

        /// <summary>
        /// Initializes a new instance of the offsetCalibration class.
        /// </summary>
        /// <param name="logger">logger reference</param>
        public offsetCalibration(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// next
        /// </summary>
        /// <param name="callback">callback function</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning here without invoking the callback leaves the wizard on this page.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            DataItem AltusCompatibleTempCalOffset = Controller.GetItem("AltusCompatibleTempCalOffset");
            // If the item is missing or has no value, nothing is written and the page stays.
            if (AltusCompatibleTempCalOffset != null && AltusCompatibleTempCalOffset.Value != null)
            {
                // Any invalid hot item blocks the write, though the dialog text comes from this
                // item's ValidationError.
                bool isInvalid = Controller.IsInValidHotItemsExist();
                if (isInvalid == true)
                {
                    Controller.Device.ShowUserDialog(AltusCompatibleTempCalOffset.ValidationError, "DTMName", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Default, false);
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr hWin = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(hWin);
                    }

                    // Next is set again so the value can be corrected and Next pressed once more.
                    Wizard.SetButtonState(MethodPageButtonState.Next);
                    return;
                }

                // If the text of UserValue does not parse as a float, TryParse sets TempOutput to
                // 0 and 0 is sent.
                float.TryParse(AltusCompatibleTempCalOffset.UserValue.ToString(), out TempOutput);
            }
            else
            {
                return;
            }

            // The button state is Cancel while the write is pending and is set to Next as soon as
            // any response arrives.
            Wizard.SetButtonState(MethodPageButtonState.Cancel);
            ItemValueCollection itemlist = new ItemValueCollection();
            itemlist.Add(new ItemValue("PerformTempOffsetCal", 1));
            itemlist.Add(new ItemValue { Name = "AltusCompatibleTempCalOffset", Value = TempOutput  });
            Controller.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, itemlist, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                Wizard.SetButtonState(MethodPageButtonState.Next);
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    // If write is successful and the calibration is sucessful
                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("8_CalibrationFailure"));
                    // This read runs only after a good write; a null flag value converts to false
                    // and counts as success.
                    Controller.AsyncIO.ReadAsync(new OperationContext(), itemsToRead, delegate(SOLRELIO.Client.ReadResponse readResponse)
                    {
                        if (Controller == null || Controller.Device == null || readResponse == null)
                        {
                            return;
                        }

                        if (readResponse.ResultCollection != null)
                        {
                            bool dataCalibrationFailure = Convert.ToBoolean(readResponse.ResultCollection["8_CalibrationFailure"].Value);

                            // If the value of Calibration Failure is true, then setting the button state & stoping the execution of the method.
                            if (dataCalibrationFailure)
                            {
                                // Failure publishes the stop and enable states and then fires the
                                // partial status event, while success fires the success event
                                // before publishing its states.
                                Controller.PublishState("StopZeroCalibrationState");
                                Controller.PublishState("EnableState");
                                Controller.ExecuteEvent("Task7PartialStatus");
                            }
                            else
                            {
                                Controller.ExecuteEvent("Task7SucessStatus");
                                Controller.PublishState("CalibrationSucessState");
                                Controller.PublishState("EnableState");
                            }
                        }
                    });

                    // The callback is invoked right after the read is issued, so the wizard
                    // advances before the flag result is handled.
                    callback.Invoke();
                }
                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    // Its result decides whether the parent window is brought back to the
                    // foreground.
                    bool RefreshParent = Controller.HandleErrorWarningMessages(writeResponse);
                    if (RefreshParent == true && Controller.ParentWindow != null)
                    {
                        IntPtr hWin = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(hWin);
                    }

                    if (Wizard != null)
                    {
                        // All pages are cleared first so that Process_Abort_Flow is the only path
                        // left when the callback advances; without a Wizard the callback is not
                        // invoked.
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }
                }

                _Log.Debug("offsetCalibration :: Offset Calibration, Write failed for AltusCompatibleTempCalOffset");
            });
        }

        /// <summary>
        /// cancel
        /// </summary>
        /// <param name="callback">callback function</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel clears every remaining page and queues CancelFlow without any device access,
            // then lets the wizard continue through the callback.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
