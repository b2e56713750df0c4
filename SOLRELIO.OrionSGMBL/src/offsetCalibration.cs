/*
 * Runs a temperature offset calibration from the value the user entered for
 * AltusCompatibleTempCalOffset. OnNext stays on the page when the item has no value. When invalid
 * items exist, it also stays on the page and shows the validation error in a dialog. Otherwise it
 * parses the user value into TempOutput and writes it together with PerformTempOffsetCal = 1 in
 * one call. After a good write it reads 8_CalibrationFailure and publishes partial or success
 * states and events from it while advancing the wizard at once; an error status leads to
 * Process_Abort_Flow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    ///  Class offsetCalibration is a child class of MethodPage.
    /// </summary>   
    class offsetCalibration : MethodPage
    {
        /// <summary>
        /// Holds the offset parsed in OnNext; float.TryParse stores 0 here when the text does not
        /// parse.
        /// </summary>
        private float TempOutput;

        public offsetCalibration(ILogger logger) : base(logger)
        {
        }
    
        /// <summary>
        /// This method is executed when user navigate to next page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returning without calling callback keeps the wizard on this page.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            /*Check for valid value. If not valid, remain on the same page*/
            DataItem altusTemp = Controller.GetItem("AltusCompatibleTempCalOffset");
            // A missing item or null Value also returns, at the else below, without advancing.
            if (altusTemp != null && altusTemp.Value != null)
            {
                //If the HOT item is not valid, Abort the Temperature method flow
                if (Controller.IsInValidHotItemsExist())
                {
                    //Refer BugID-185940, BugID-185416 and BugID-186141
                    Controller.Device.ShowUserDialog(altusTemp.ValidationError, "DTMName", SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button3, false);
                    
                    // After the error dialog, brings the parent window to the front when one
                    // exists.
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr handle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(handle);
                    }
                    // OK is set and the method returns without callback, so the user stays here to
                    // correct the value.
                    Wizard.SetButtonState(MethodPageButtonState.OK);

                    return;
                }
                else
                {
                    // Parses UserValue, the entered value, not Value, using the current culture;
                    // for example "2.5" gives 2.5, while text that fails to parse gives 0.
                    float.TryParse(altusTemp.UserValue.ToString(), out TempOutput);
                }
            }
            else
            {
                return;
            }

            // Buttons stay in UseResources until the write callback sets OK.
            Wizard.SetButtonState(MethodPageButtonState.UseResources);

            /*Prepare the items to write for command 78 and value as per SRS*/
            ItemValueCollection itemsToWrite = new ItemValueCollection();            
            itemsToWrite.Add(new ItemValue("PerformTempOffsetCal", 1));
            // The flag and the offset are sent together in a single WriteAsync call.
            itemsToWrite.Add(new ItemValue { Name = "AltusCompatibleTempCalOffset", Value = TempOutput });           

            Controller.AsyncIO.WriteAsync(context: new OperationContext { Priority = OperationPriority.Normal },
                                        items: itemsToWrite,
                                        callback: new DeviceWriteCallback((writeResponse) =>
                                        {
                                            if (Controller == null || Controller.Device == null)
                                            {
                                                return;
                                            }

                                            // OK is restored before the status is examined, so
                                            // every outcome past the guard re-enables the buttons.
                                            Wizard.SetButtonState(MethodPageButtonState.OK);
                                            if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                                            {
                                                ItemCollection itemResponse = new ItemCollection();
                                                itemResponse.Add(new Item("8_CalibrationFailure"));
                                                // The failure flag is read asynchronously; callback
                                                // below runs right after the read is issued, so the
                                                // wizard advances before these states and events are
                                                // published.
                                                Controller.AsyncIO.ReadAsync(context: new OperationContext { }, items: itemResponse, callback: new DeviceReadCallback((readResponse) =>
                                                {
                                                    if (Controller == null || Controller.Device == null || readResponse == null)
                                                    {
                                                        return;
                                                    }
                                                    if (readResponse.ResultCollection != null)
                                                    { 
                                                        // True publishes StopZeroCalibrationState and
                                                        // EnableState, then raises Task7PartialStatus; false
                                                        // raises Task7SucessStatus before publishing
                                                        // CalibrationSucessState and EnableState.
                                                        if (Convert.ToBoolean(readResponse.ResultCollection["8_CalibrationFailure"].Value))
                                                        {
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
                                                }));

                                                callback();
                                                // Returning here skips the failure log at the end.
                                                return;
                                            }
                                            else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                                            {
                                                //Refer BugID-185940, BugID-185416 and BugID-186141
                                                if (Controller.HandleErrorWarningMessages(writeResponse))
                                                {
                                                    // The parent window is brought to the front only
                                                    // when HandleErrorWarningMessages returns true.
                                                    if (Controller.ParentWindow != null)
                                                    {
                                                        IntPtr handle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                                        DTMPopupWindow.SetForegroundWindow(handle);
                                                    }
                                                }
                                                // When a Wizard exists, the remaining pages are
                                                // replaced by Process_Abort_Flow and the wizard
                                                // moves on.
                                                if (Wizard != null)
                                                {
                                                    Wizard.RemoveAllPages();
                                                    Wizard.AddMethodPath("Process_Abort_Flow");
                                                    callback();
                                                }
                                            }
                                            // Reached on an error status, and also when the
                                            // response is null or neither good nor error; in those
                                            // last cases callback is not called and the page stays
                                            // with OK enabled.
                                            _Log.Debug("offsetCalibration :: Offset Calibration, Write failed for AltusCompatibleTempCalOffset");
                                        }));
        }

        /// <summary>
        /// This method is executed when user click 'Cancel' button.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel only swaps the remaining pages for CancelFlow and then invokes the callback.
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
