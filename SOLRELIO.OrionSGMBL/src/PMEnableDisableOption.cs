/*
 * Wizard page that sets the petroleum measurement feature on the device. On Next it derives the
 * value from the "API" object. A checked No advances without writing. Otherwise it writes
 * PetroleumMeasurementFeature_Hart with a default operation context. On a write error the
 * completion shows a dialog listing each rejected item and switches the wizard to
 * Process_Abort_Flow. It then invokes the callback and clears hot items.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    internal class PMEnableDisableOption : MethodPage
    {
        public PMEnableDisableOption(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();

            Wizard.SetButtonState(MethodPageButtonState.Next);
        }


        public override void OnNext(LoadNextCallback callback)
        {
            // Both default to false, so a null "API" object leads to writing false.
            bool lblPMFeature = false;
            bool lblPrimaryNone = false;
            
                        
            if (Controller == null || Controller.Device == null)
                return;

            Wizard.SetButtonState(MethodPageButtonState.Cancel);

            var elementAPI = Controller.GetObject("API");
            if (elementAPI != null)
            {
                // Example: an "API" object that converts to true sets lblPrimaryNone and writes
                // false; one that converts to false writes true.
                lblPrimaryNone = Convert.ToBoolean(elementAPI);
                lblPMFeature = !lblPrimaryNone;
            }

            var radioYes = Controller.GetControl("Yes") as SOLRELIORadioButton;
            var yesItem = Controller.GetItem("Yes");

            // A checked Yes repeats the negation computed above, so the value written still
            // follows "API" alone.
            if (radioYes != null && yesItem != null && radioYes.IsChecked())
            {
                lblPMFeature = !lblPrimaryNone;
            }

            var radioNo = Controller.GetControl("No") as SOLRELIORadioButton;
            var noItem = Controller.GetItem("No");

            // No takes priority over the write: hot items are dropped and the wizard advances at
            // once.
            if (radioNo != null && noItem != null && radioNo.IsChecked())
            {
                Controller.ClearAllHotItems();
                callback();
                return;
            }

            var valuesToWrite = new ItemValueCollection();
            valuesToWrite.Add(new ItemValue("PetroleumMeasurementFeature_Hart", lblPMFeature));

            // Uses a default OperationContext, unlike the high-priority write on the concentration
            // page.
            Controller.AsyncIO.WriteAsync(new OperationContext(), valuesToWrite, (writeResponse) =>
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                // Only IsError is treated as failure; every other status continues as if the write
                // succeeded.
                if (writeResponse != null && writeResponse.ResultCollection != null && (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status)))
                {
                    _Log.Debug("PMEnableDisableOption :: PetroleumMeasurementFeature_Hart Write is failed");
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Controller.Device.ResourceProvider.GetString("res_TransmitterRejected"));

                    foreach (var result in writeResponse.ResultCollection)
                    {
                        if (SOLRELIO.Common.StatusCode.IsError(result.StatusCode))
                        {
                            string label = Controller.Device.GetLabelForItem(result.Name);
                            sb.AppendLine(Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + label);

                        }
                    }

                    // The Response line uses the status message of the first result, even when
                    // another result holds the error.
                    var firstResult = writeResponse.ResultCollection.FirstOrDefault();
                    if (firstResult != null)
                        sb.AppendLine(Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(firstResult.StatusCode.Message));

                    Controller.Device.ShowUserDialog(sb.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);

                    if (Controller.ParentWindow != null)
                    {
                        IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(windowHandle);
                    }

                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        Wizard.SetButtonState(MethodPageButtonState.Next);
                    }
                }
                // Invoked after success and failure alike; after a failure it follows the
                // Process_Abort_Flow path set above. A missing Controller or Device returns
                // earlier and never reaches it.
                callback();
                Controller.ClearAllHotItems();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
}
