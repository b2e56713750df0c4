/*
 * Confirms a finished gas calibration and, on Next, tells the device to accept it for the selected
 * gas point. Enter and OnNext share the option string Low, Medium or High, taken from the
 * container's CalibrationOptionSelected value. Enter picks the message text from that option and
 * enables Next. OnNext maps the option to one of three accept items and writes 1 there. A failed
 * write replaces the remaining pages with Process_Abort_Flow, and cancelling switches to
 * AbortFlow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class SaveCalibrationMessagePage is a child class of MethodPage and allows user to save the calibration options.
    /// </summary>    
    class SaveCalibrationMessagePage : MethodPage
    {
        /// <summary>
        /// The logger is kept in _Log for the debug message in the write callback.
        /// </summary>
        public SaveCalibrationMessagePage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Empty until Enter or OnNext reads CalibrationOptionSelected; once set, OnNext reuses it
        /// without asking the container again.
        /// </summary>
        string CalibrationOption = "";

        /// <summary>
        /// This method is executed when user enters SaveCalibrationMessagePage.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (Controller == null || WizardContainer == null || Controller.ResourceProvider == null || Wizard == null)
            {
                return;
            }

            StaticTextBlock calibrationSaveMessage = Controller.GetControl("SaveCalibrationMessage") as StaticTextBlock;
            if (calibrationSaveMessage != null)
            {
                object calOptionValue = WizardContainer.GetValue("CalibrationOptionSelected");
                if (calOptionValue != null)
                {
                    CalibrationOption = Convert.ToString(calOptionValue);
                    // Matching is exact and case-sensitive; any other text leaves the label
                    // unchanged.
                    switch(CalibrationOption)
                    {
                        case "Low":
                            calibrationSaveMessage.SetLabelText(Controller.ResourceProvider.GetString("res_low_gascal_complete_label"));
                            break;

                        case "Medium":
                            calibrationSaveMessage.SetLabelText(Controller.ResourceProvider.GetString("res_medium_gascal_complete_label"));
                            break;

                        case "High":
                            calibrationSaveMessage.SetLabelText(Controller.ResourceProvider.GetString("res_high_gascal_complete_label"));
                            break;
                    }
                }
            }

            // Next is enabled even when no option was found or no label control exists.
            Wizard.SetButtonState(MethodPageButtonState.Next);
        }

        #region OnNext
        /// <summary>
        /// This method is executed when Save option is selected and Next button is clicked on the SaveCalibrationMessagePage.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            // Refills the option when Enter returned early before reading it.
            if (string.IsNullOrEmpty(CalibrationOption))
            {
                object calOptionValue = WizardContainer.GetValue("CalibrationOptionSelected");
                if (calOptionValue != null)
                {
                    CalibrationOption = Convert.ToString(calOptionValue);
                }
            }
            // Low maps to AcceptCalibrationOnCalGas1, Medium to 2 and High to 3; for example
            // Medium writes 1 to AcceptCalibrationOnCalGas2.
            switch (CalibrationOption)
            {
                case "Low":
                    itemsToWrite.Add(new ItemValue("AcceptCalibrationOnCalGas1", 1));
                    break;

                case "Medium":
                    itemsToWrite.Add(new ItemValue("AcceptCalibrationOnCalGas2", 1));
                    break;

                case "High":
                    itemsToWrite.Add(new ItemValue("AcceptCalibrationOnCalGas3", 1));
                    break;
            }
            // With no matching option nothing is written and callback is never called, so the
            // wizard stays on this page.
            if (itemsToWrite.Count > 0)
            {
                Controller.AsyncIO.WriteAsync(context: new OperationContext { Priority = (ushort)OperationPriority.Low },
                                    items: itemsToWrite,
                                    callback: new DeviceWriteCallback((writeResponse) =>
                                    {
                                        // Success needs a response with results and a good status;
                                        // only then does the wizard advance to the next page.
                                        if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsGood(writeResponse.Status))
                                        {
                                            _Log.Debug("SaveCalibrationMessagePage : " + itemsToWrite[0].Name + " Write Successful ");
                                            callback();
                                        }
                                        else
                                        {
                                            // Otherwise the page is left, all pages are dropped
                                            // and Process_Abort_Flow is queued before callback, so
                                            // the wizard moves into the abort flow instead.
                                            base.Leave();
                                            //Aborting the menu workflow
                                            Wizard.RemoveAllPages();
                                            Wizard.IsCustomMethodAbort = true;    // Flag to track the method interruption
                                            Wizard.AddMethodPath("Process_Abort_Flow");
                                            callback();
                                        }
                                    }));
            }            
        }
        #endregion

        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button) on the Save Calibration Message page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Leaves the page and queues AbortFlow before the callback; IsCustomMethodAbort and
            // the base cancel handling follow only after the callback returns.
            base.Leave();

            /*Aborting the menu workflow*/
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("AbortFlow");
            callback();
            Wizard.IsCustomMethodAbort = true;
            base.OnCancel(callback);
        }
    }
}
