/*
 * Wizard page that sets the concentration measurement feature on the device. On Next it derives
 * the value to write from the "CM" object. If the No radio button is checked, it advances straight
 * through the callback. Otherwise it writes ConcentrationMeasurementFeature_Hart at high priority.
 * On a write error the completion lists the label of each rejected item in a dialog and switches
 * the wizard to Process_Abort_Flow. Any completion that passes its null check invokes the callback
 * before clearing hot items.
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
    internal class CMEnableDisableOption : MethodPage
    {
        public CMEnableDisableOption(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();

            Wizard.SetButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            Wizard.SetButtonState(MethodPageButtonState.Cancel);

            // Both stay false when GetObject("CM") returns null, so the write below then sends
            // false.
            bool lblCMFeature = false;
            bool lblCMNone = false;

            var elementCM = Controller.GetObject("CM");
            if (elementCM != null)
            {
                // Example: a "CM" object that converts to true gives lblCMNone true and writes
                // false; one that converts to false writes true. Convert.ToBoolean throws
                // FormatException for text it cannot parse.
                lblCMNone = Convert.ToBoolean(elementCM);
                lblCMFeature = !lblCMNone;
            }

            var radioYes = Controller.GetControl("Yes") as SOLRELIORadioButton;
            var yesItem = Controller.GetItem("Yes");

            // A checked Yes assigns the same negation already computed above, so the value written
            // still depends only on "CM".
            if (radioYes != null && yesItem != null && radioYes.IsChecked())
            {
                lblCMFeature = !lblCMNone;
            }

            var radioNo = Controller.GetControl("No") as SOLRELIORadioButton;
            var noItem = Controller.GetItem("No");

            // A checked No wins: nothing is written and the wizard advances at once.
            if (radioNo != null && noItem != null && radioNo.IsChecked())
            {
                Controller.ClearAllHotItems();
                callback();
                return;
            }

            var valuesToWrite = new ItemValueCollection();
            valuesToWrite.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", lblCMFeature));

            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = OperationPriority.High }, valuesToWrite, (writeResponse) =>
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                // Only an error status counts as failure; any other status falls through to the
                // callback as a success.
                if (writeResponse != null && writeResponse.ResultCollection != null && (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status)))
                {
                    _Log.Debug("PMEnableDisableOption :: ConcentrationMeasurementFeature_Hart Write is failed");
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

                    // The Response line takes the status message of the first result, whichever
                    // item that result belongs to.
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
                // Reached after both success and failure; after a failure the callback continues
                // into the abort path queued just above. The earlier null check on Controller or
                // Device returns without invoking it.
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
