/*
 * Shows the abort message for a gas calibration and, if the device still reports a calibration
 * running, tells it to stop before the wizard may move on. Enter first sets the message through
 * HandleMessage, which uses the CalibrationType held in the wizard container or, when none is
 * held, reads it from the device asynchronously. Enter then reads 14_CalibrationInProgress
 * synchronously and copies it into the shared IsCalStarted value. When that value is true, Enter
 * writes 0 to StartCalibrationOnCalGas. A failed write switches the wizard to Process_Abort_Flow,
 * and Cancel ends the method through MethodCompleteFlow.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Client;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class ELVABEXAbortPage is a child class of MethodPage. It indicates the abort state of the calibration procedure. 
    /// </summary>    
    class ELVABEXAbortPage : MethodPage
    {
        public ELVABEXAbortPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is executed when user enters ELVABEXAbortPage.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (Wizard == null || Controller == null || WizardContainer == null)
            {
                return;
            }
            // Buttons stay in the UseResources state while the device is queried; both branches
            // that later test IsCalStarted switch them to Next.
            Wizard.SetButtonState(MethodPageButtonState.UseResources);

            #region Update message based on the Calibration Type selected            
            // Runs before the progress read so the message is set either way; its own device read,
            // if it needs one, finishes independently of the code below.
            HandleMessage();            
            #endregion

            ItemCollection item = new ItemCollection();
            item.Add(new Item("14_CalibrationInProgress"));
            ItemValueResultCollection result = null;
            DiagnosticInfoCollection diagnosticInfoCollection;
            // Synchronous read, so IsCalStarted is refreshed before it is tested below; the
            // returned diagnostics are not used.
            result = Controller.Device.ReadSync(new OperationContext { Priority = OperationPriority.Normal, SessionID = Controller.SessionID }, item, out diagnosticInfoCollection);
            // Only a result holding the item with a non-null value overwrites IsCalStarted;
            // otherwise the value already in the container is tested unchanged, such as the true
            // stored by StartCalibrationMessagePage after its start write.
            if (result != null && result.Contains("14_CalibrationInProgress") && result["14_CalibrationInProgress"].Value != null)
            {
                if (Convert.ToBoolean(result["14_CalibrationInProgress"].Value))
                {
                    WizardContainer.SetValue("IsCalStarted", true);
                }
                else
                {
                    WizardContainer.SetValue("IsCalStarted", false);
                }
            }
            object calStarted = WizardContainer.GetValue("IsCalStarted");
            // If IsCalStarted was never set and the read gave no value, neither branch runs and
            // the buttons remain in the UseResources state.
            if (calStarted != null)
            {
                if (Convert.ToBoolean(calStarted))
                {
                    /*Proceed once if Cal is Started else directly called OnCancel from base via Cancel button*/
                    ItemValueCollection itemsToWrite = new ItemValueCollection();                   
                    // Writes 0 to the item that StartCalibrationMessagePage sets to 1 to begin the
                    // calibration, at low priority and without a session ID.
                    itemsToWrite.Add(new ItemValue("StartCalibrationOnCalGas", 0));
                    Controller.AsyncIO.WriteAsync(context: new OperationContext { Priority = (ushort)OperationPriority.Low },
                        items: itemsToWrite,
                        callback: new DeviceWriteCallback((writeCallback) =>
                        {
                            // Next is enabled before the status is checked, so it comes back on
                            // whether the write succeeded or not.
                            Wizard.SetButtonState(MethodPageButtonState.Next);
                            if (writeCallback != null && StatusCode.IsGood(writeCallback.Status) && writeCallback.ResultCollection != null)
                            {
                                _Log.Debug("ELVABEXAbortPage : " + itemsToWrite[0].Name + " Write Successful ");
                            }
                            else
                            {
                                // A null response, bad status or missing results ends the method:
                                // pages are cleared and Process_Abort_Flow is queued, with no
                                // callback to call because this runs from Enter.
                                base.Leave();
                                //Aborting the menu workflow
                                Wizard.RemoveAllPages();
                                Wizard.IsCustomMethodAbort = true;    // Flag to track the method interruption
                                Wizard.AddMethodPath("Process_Abort_Flow");
                            }
                        }));                                        
                }
                else
                {
                    // No calibration is running, so nothing needs stopping and Next is enabled at
                    // once.
                    Wizard.SetButtonState(MethodPageButtonState.Next);
                }
            }
        }
        #region HandleMessage
        /// <summary>
        /// This method is used to display the appropriate calibration message based on the calibration type selected.
        /// </summary>
        private void HandleMessage()
        {
            if (Wizard == null || Controller == null || Controller.ResourceProvider == null || WizardContainer == null)
            {
                return;
            }
            // The container value takes priority; the device is asked only when the container
            // holds no CalibrationType.
            object calTypeVal = WizardContainer.GetValue("CalibrationType");
            if (calTypeVal != null)
            {
                int calibrationType = Convert.ToInt32(calTypeVal);
                StaticTextBlock calOptionResultMessage = Controller.GetControl("ELVABEXAbortmsg") as StaticTextBlock;
                if (calOptionResultMessage != null)
                {
                    // Only 2 picks the cal2 text; every other value, for example 3 or 0, shows the
                    // cal3 text.
                    if (calibrationType == 2)
                    {
                        calOptionResultMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal2abortMsg"));
                    }
                    else
                    {
                        calOptionResultMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal3abortMsg"));
                    }
                }
            }
            else
            {
                if (Controller == null)
                {
                    return;
                }
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("CalibrationType"));
                // The type read from the device only sets the label and is not stored in the
                // container, so a later entry with an empty container reads it again.
                Controller.AsyncIO.ReadAsync(context: new OperationContext { Priority = OperationPriority.Normal },
                    items: itemCollection,
                    callback: new DeviceReadCallback((readResponse) =>
                    {
                        if (Controller == null || readResponse == null || readResponse.ResultCollection == null || Controller.ResourceProvider == null)
                        {
                            return;
                        }
                        // A bad status, or a result without a non-null CalibrationType, leaves the
                        // label as it was.
                        if (StatusCode.IsGood(readResponse.Status))
                        {
                            if (readResponse.ResultCollection.Contains("CalibrationType") && readResponse.ResultCollection["CalibrationType"].Value != null)
                            {
                                int calTypeInt = Convert.ToInt32(readResponse.ResultCollection["CalibrationType"].Value);
                                StaticTextBlock calOptionResultMessage = Controller.GetControl("ELVABEXAbortmsg") as StaticTextBlock;
                                if (calOptionResultMessage != null)
                                {
                                    if (calTypeInt == 2)
                                    {
                                        calOptionResultMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal2abortMsg"));
                                    }
                                    else
                                    {
                                        calOptionResultMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal3abortMsg"));
                                    }
                                }
                            }
                        }
                    }));
            }
        }
        #endregion

        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button) on the Cal Result Abort Message page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Clears IsMethodAborted after the base cancel handling, then replaces the remaining
            // pages with MethodCompleteFlow before invoking the callback.
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("MethodCompleteFlow");
            callback();
            // Set only after the callback returns, so the flag is still unchanged while the
            // callback runs.
            Wizard.IsCustomMethodAbort = true;
        }
    }
}
