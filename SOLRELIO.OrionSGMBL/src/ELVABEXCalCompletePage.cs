using System;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class ELVABEXCalCompletePage is a child class of MethodPage and indicates the completion of calibration. 
    /// </summary>    
    class ELVABEXCalCompletePage : MethodPage
    {
        public ELVABEXCalCompletePage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is executed when user enters ELVABEXCalCompletePage.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (WizardContainer == null || Controller == null || Controller.ResourceProvider == null)
            {
                return;
            }

            // Two-point is the default; it is replaced by the stored value, or by the device value
            // when nothing is stored.
            Int16 calibrationType = 2;
            StaticTextBlock calOptionCompleteMessage;
            object calTypeVal = WizardContainer.GetValue("CalibrationType");
            if (calTypeVal != null)
            {
                calibrationType = Convert.ToInt16(calTypeVal);
                calOptionCompleteMessage = Controller.GetControl("ELVABEXCalCompleteMsg") as StaticTextBlock;
                if (calOptionCompleteMessage != null)
                {
                    // Only 2 selects the two-point message; every other value shows the
                    // three-point text.
                    if (calibrationType == 2)
                    {
                        calOptionCompleteMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal2pointcomplete"));
                    }
                    else
                    {
                        calOptionCompleteMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal3pointcomplete"));
                    }
                }
            }
            else
            {
                // The label is not set when CalibrationType is missing from the wizard container,
                // so it is read from the device instead.
                if (Controller == null)
                {
                    return;
                }
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("CalibrationType"));
                Controller.AsyncIO.ReadAsync(context: new OperationContext { Priority = OperationPriority.Normal },
                    items: itemCollection,
                    callback: new DeviceReadCallback((readResponse) =>
                    {
                        // The page may have been torn down before the read returns, so the
                        // controller is checked again here.
                        if (Controller == null || readResponse == null || readResponse.ResultCollection == null || Controller.ResourceProvider == null)
                        {
                            return;
                        }
                        // On a bad status the label keeps its default text.
                        if (StatusCode.IsGood(readResponse.Status))
                        {
                            if (readResponse.ResultCollection.Contains("CalibrationType") && readResponse.ResultCollection["CalibrationType"].Value != null)
                            {
                                calibrationType = Convert.ToInt16(readResponse.ResultCollection["CalibrationType"].Value);
                                calOptionCompleteMessage = Controller.GetControl("ELVABEXCalCompleteMsg") as StaticTextBlock;
                                if (calOptionCompleteMessage != null)
                                {
                                    if (calibrationType == 2)
                                    {
                                        calOptionCompleteMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal2pointcomplete"));
                                    }
                                    else
                                    {
                                        calOptionCompleteMessage.SetLabelText(Controller.ResourceProvider.GetString("res_cal3pointcomplete"));
                                    }
                                }
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// This method is executed when Yes button is clicked on page with message - "Would you like to perform another calibration?"
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null)
            {
                return;
            }
            /*Loading the Methods relating to re-do gas calibration */
            Wizard.AddMethodPath("GasCalOptionFlow");
            callback();
        }

        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button) or No button is clicked on page with message - "Would you like to perform another calibration?"
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {            
            base.OnCancel(callback);
            /*Loading the Methods relating to Exit flow */
            Wizard.IsMethodAborted = false;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
            // Set only after the callback has already run.
            Wizard.IsCustomMethodAbort = true;          
        }
    }
}
