/*
 * Toggles the concentration measurement feature on the device when the user confirms with Yes.
 * OnNext reads the current state from the CM object and sets the value to write to its opposite.
 * It skips the write when No is checked and otherwise writes ConcentrationMeasurementFeature_Hart.
 * On an error status the completion delegate shows a detailed dialog and switches to the abort
 * flow. It then advances the wizard whenever the Controller and Device are still present.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Timers;
using System.Windows.Controls;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;

namespace SOLRELIO.DTMOrion
{
    internal class CMEnableDisableOption : MethodPage
    {
        #region Constructor

        public CMEnableDisableOption(ILogger logger) : base(logger)
        {
           //empty
        }

        #endregion

        #region MethodPage overrides

        public override void Enter()
        {
            base.Enter();

            //Enable "Cancel" button
            Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            //Disable "Next" button
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);

            // If CM yields null, both stay false and the write sends false.
            bool EnaDis = false;
            bool Dirty = false;
            object EnDisvalue = Controller.GetObject("CM"); //Get the value
            if(EnDisvalue != null)
            {
                // Example: CM reads true, so Dirty is true, EnaDis is false, and the write turns
                // the feature off. CM false gives EnaDis true.
                Dirty = Convert.ToBoolean(EnDisvalue); //Cast to bool
                EnaDis = !Dirty; //Initilize the transmit value to opposite of the curernt status
            }

            SOLRELIORadioButton RadioBtn = Controller.GetControl("Yes") as SOLRELIORadioButton;
            SOLRELIO.Data.DataItem EnableDisable = Controller.GetItem("Yes");
            if (RadioBtn != null && EnableDisable != null)
            {
               if(RadioBtn.IsChecked())
               {
                  // This assigns the same !Dirty value computed above, so checking Yes leaves the
                  // value to write unchanged.
                  EnaDis = !Dirty; //User selected the radio button for enable, if this is enable, inititilize the EnaDis as non Dirty
               }
            }

            RadioBtn = Controller.GetControl("No") as SOLRELIORadioButton;
            EnableDisable = Controller.GetItem("No");
            // No only advances: hot items are cleared and callback runs without a write. When
            // neither button is checked, the write below still goes ahead.
            if (RadioBtn != null && EnableDisable != null)
            {
                if (RadioBtn.IsChecked())
                {
                    Controller.ClearAllHotItems();
                    callback();
                    return;
                }
            }

            //Transmit
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", EnaDis));

            // Priority 0 is set on the operation context, and the page's callback waits for this
            // delegate.
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null)
                    return;

                // Only an error status with a result collection builds the dialog. A null response
                // or any other status goes straight to callback below.
                if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status))//Bad 
                {
                    _Log.Debug("PMEnableDisableOption :: ConcentrationMeasurementFeature_Hart Write is failed");
                    //create message
                    System.Text.StringBuilder errorString = new System.Text.StringBuilder();
                    // The message lists the rejection text, then one Parameter line per failed
                    // item using the device label for its name, then a Response line from the
                    // first result's status.
                    errorString.AppendLine(Controller.Device.ResourceProvider.GetString("res_TransmitterRejected"));
                    string hotItemName = string.Empty;

                    foreach (ItemResult itemResult in writeResponse.ResultCollection)
                    {
                        if (StatusCode.IsError(itemResult.StatusCode))
                        {
                            hotItemName = Controller.Device.GetLabelForItem(itemResult.Name);
                            errorString.AppendLine(Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + hotItemName);
                        }
                    }

                    // An empty result collection makes FirstOrDefault return null, and then no
                    // response line is added.
                    var firstResult = writeResponse.ResultCollection.FirstOrDefault();
                    if (firstResult != null)
                        errorString.AppendLine(Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(firstResult.StatusCode.Message));
                    Controller.Device.ShowUserDialog(errorString.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button2, true);

                    // Bring DTM to front
                    IntPtr Wpf_ptr;
                    if (Controller.ParentWindow != null)
                    {
                        Wpf_ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(Wpf_ptr);
                    }

                    // The remaining pages are replaced with Process_Abort_Flow, so the callback
                    // below lands on the abort flow rather than the next page.
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
                    }
                }

                // callback runs before ClearAllHotItems here, the reverse of the order used in the
                // No branch.
                callback();
                Controller.ClearAllHotItems();
            });
        }

        /// <summary>
        /// Cancel runs the base handler, clears IsMethodAborted, then swaps the current method path
        /// for CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;

            // remove the current path
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
