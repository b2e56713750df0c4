using System;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class StartCalibrationMessagePage is a child class of MethodPage and initiates the calibration to be performed. 
    /// </summary>
    class StartCalibrationMessagePage : MethodPage
    {        
        public StartCalibrationMessagePage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is executed when user enters StartCalibrationMessagePage.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            HandleStartMessageText();
        }

        /// <summary>
        /// This method is executed when PreviousPage is executed.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            HandleStartMessageText();
        }

        /// <summary>
        /// This method is used to display the appropriate calibration message based on the calibration option selected.
        /// </summary>
        private void HandleStartMessageText()
        {
            if (Controller == null || WizardContainer == null)
            {
                return;
            }

            // Stays empty when no option is stored, so no case matches and the label keeps its
            // designed text.
            string calibrationOption = string.Empty;

            StaticTextBlock calibrationStartMessage = Controller.GetControl("StartCalibrationMessage") as StaticTextBlock;
            if (calibrationStartMessage != null)
            {
                object calOptionValue = WizardContainer.GetValue("CalibrationOptionSelected");
                if (calOptionValue != null)
                {
                    calibrationOption = Convert.ToString(calOptionValue);
                    // The match is exact and case-sensitive: any value other than "Low", "Medium"
                    // or "High" leaves the label unchanged.
                    switch (calibrationOption)
                    {
                        case "Low":
                            calibrationStartMessage.SetLabelText(Controller.ResourceProvider.GetString("res_startCalibrationMsgPageGL"));
                            break;

                        case "Medium":
                            calibrationStartMessage.SetLabelText(Controller.ResourceProvider.GetString("res_startCalibrationMsgPageGM"));
                            break;

                        case "High":
                            calibrationStartMessage.SetLabelText(Controller.ResourceProvider.GetString("res_startCalibrationMsgPageGH"));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// This method is executed when Next button is clicked on the Calibration option Start Message page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns without invoking the callback, so the wizard waits on this page if any of
            // these is missing.
            if (Wizard == null || Controller == null || Controller.ResourceProvider == null)
            {
                return;
            }

            // Applies the resource-only state first, then the Next flag, so the page ends with
            // Next plus resources.
            Wizard.SetButtonState(MethodPageButtonState.UseResources);
            Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.UseResources);

            /*Updating the message label with 'Starting Calibration..' message while Start Calibration is performed.*/
            StaticTextBlock calibrationStartMessage = Controller.GetControl("StartCalibrationMessage") as StaticTextBlock;
            if (calibrationStartMessage != null)
            {
                calibrationStartMessage.SetLabelText(Controller.ResourceProvider.GetString("res_startingCalibration"));
            }

            /*To initiate the calibration using StartCalibrationOnCalGas variable*/
            ItemValueCollection itemsToWrite = new ItemValueCollection();                        
            // Writing 1 starts the calibration on the calibration gas; the abort page writes 0 to
            // the same variable.
            itemsToWrite.Add(new ItemValue("StartCalibrationOnCalGas", 1));
            // The callback runs asynchronously; the page flow only advances once the device
            // answers.
            Controller.AsyncIO.WriteAsync(context: new OperationContext { Priority = (ushort)OperationPriority.Low },
                        items: itemsToWrite,
                        callback: new DeviceWriteCallback((writeCallback) =>
                        {
                            // All three checks must pass: a null response, a bad status or a
                            // missing result collection each take the abort path.
                            if (writeCallback != null && StatusCode.IsGood(writeCallback.Status) && writeCallback.ResultCollection != null)
                            {
                                /*To track whether calibration procedure has started - StartCalGasCalibration*/
                                WizardContainer.SetValue("IsCalStarted", true);
                                _Log.Debug("StartCalibrationMessagePage: StartCalibrationOnCalGas using Modbus Over HART");

                                //Checks whether the calibration is in progress before proceeding to the next page
                                VerifyCalibrationProgress(callback);
                            }
                            else
                            {
                                // The pages are cleared before the abort path is added, so
                                // "Process_Abort_Flow" becomes the only route left.
                                base.Leave();
                                //Aborting the menu workflow
                                Wizard.RemoveAllPages();
                                Wizard.IsCustomMethodAbort = true;    // Flag to track abortion of the LM
                                Wizard.AddMethodPath("Process_Abort_Flow");
                                Wizard.SetButtonState(MethodPageButtonState.OK);
                                // The callback is still invoked on failure so the wizard moves
                                // into the abort flow rather than staying here.
                                callback();
                            }
                        }));                
        }

        /// <summary>
        /// This method is executed before the Start Calibration option to verify if the calibration procedure has started.
        /// </summary>
        /// <param name="callback">The callback.</param>
        private void VerifyCalibrationProgress(LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null || Controller.Device == null)
            {
                return;
            }

            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("14_CalibrationInProgress"));            
            ItemValueResultCollection result = null;
            DiagnosticInfoCollection diagnosticInfoCollection;
            result = Controller.Device.ReadSync(new OperationContext { Priority = OperationPriority.Normal, SessionID = Controller.SessionID }, itemsToRead, out diagnosticInfoCollection);
                        
            // If the read fails or returns no value, the callback is never invoked and the page
            // stays where it is.
            if (result != null && result.Contains("14_CalibrationInProgress") && result["14_CalibrationInProgress"].Value != null)
            {
                Wizard.SetButtonState(MethodPageButtonState.Next);
                if (Convert.ToBoolean(result["14_CalibrationInProgress"].Value))
                {
                    //Once the calibration is in progress the page will proceed to the next
                    Wizard.SetButtonState(MethodPageButtonState.OK);
                    callback();
                }
                else
                {
                    // The device accepted the start command but reports no calibration running, so
                    // the flow is aborted.
                    base.Leave();
                    //Aborting the menu workflow
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    Wizard.SetButtonState(MethodPageButtonState.OK);
                    callback();
                }
            }
        }

        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button) on the Calibration option Start Message page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.Leave();
            // Sets the abort flag before swapping the page list, as the other cancel handlers do.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
