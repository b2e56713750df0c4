/*
 * Toggles the petroleum measurement feature on the device. It reads the current state from the API
 * object and writes its opposite to PetroleumMeasurementFeature_Hart. A No selection advances
 * without writing. Otherwise, on an error status, the write's completion delegate shows a dialog
 * listing the rejected parameters and switches to the abort flow. In either case it then calls
 * callback and clears the hot items.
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
    internal class PMEnableDisableOption : MethodPage
    {
        #region Constructor

        public PMEnableDisableOption(ILogger logger):base(logger)
        {
        }

        #endregion

        #region MethodPage overrides

        public override void Enter()
        {
            base.Enter();

            Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            bool EnaDis = false;
            bool Dirty = false; 

            // A missing Controller or Device returns here without calling callback, leaving the
            // wizard on this page with its buttons untouched.
            if (Controller == null || Controller.Device == null)
                return;

            //Disable "Next" button
            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);

            // Example: API reads false, so Dirty is false, EnaDis is true, and a Yes confirmation
            // writes true. A null object leaves EnaDis false.
            object EnDisvalue = Controller.GetObject("API");  //Cast to bool
            if (EnDisvalue != null)
            {
              Dirty = Convert.ToBoolean(EnDisvalue);
              EnaDis = !Dirty;
            }

            SOLRELIORadioButton RadioBtn = Controller.GetControl("Yes") as SOLRELIORadioButton;
            SOLRELIO.Data.DataItem EnableDisable = Controller.GetItem("Yes");
            if (RadioBtn != null &&EnableDisable != null)
            {
               if(RadioBtn.IsChecked())
               {
                  // This recomputes the same !Dirty value, so Yes does not change what is written.
                  EnaDis = !Dirty;
               }
            }

            RadioBtn = Controller.GetControl("No") as SOLRELIORadioButton;
            EnableDisable = Controller.GetItem("No");
            // No clears the hot items and advances with no device write. With neither button
            // checked, the write below still runs.
            if (RadioBtn != null && EnableDisable != null)
            {
                if (RadioBtn.IsChecked())
                {
                    Controller.ClearAllHotItems();
                    callback();
                    return;
                }
            }      

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("PetroleumMeasurementFeature_Hart", EnaDis));

            // No priority is set on this operation context; the page's callback is called only
            // from this delegate.
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null)
                    return;

                // The dialog is built only for an error status that has results. Any other
                // outcome, including a null response, reaches callback directly.
                if (writeResponse != null && writeResponse.ResultCollection != null && StatusCode.IsError(writeResponse.Status)) 
                {
                    _Log.Debug("PMEnableDisableOption :: PetroleumMeasurementFeature_Hart Write is failed");
                    //Create Message
                    System.Text.StringBuilder errorString = new System.Text.StringBuilder();
                    // The message holds the rejection text, then a Parameter line with the device
                    // label of each failed item, then the response text from the first result's
                    // status message.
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

                    // FirstOrDefault returns null for an empty result collection, so the response
                    // line is added only when a first result exists.
                    ItemResult firstResult = writeResponse.ResultCollection.FirstOrDefault();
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

                    if (Wizard != null)
                    {
                        // Replacing the pages here means the callback below moves into
                        // Process_Abort_Flow, with the Cancel button re-enabled.
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                        Wizard.SetButtonState(MethodPageButtonState.CancelEnabled);
                    }
                }

                // Called whether or not the write failed; the hot items are cleared after the
                // wizard has been told to move on.
                callback();
                Controller.ClearAllHotItems();
            });
        }

        /// <summary>
        /// Cancel clears IsMethodAborted after the base handler runs and replaces the current path
        /// with CancelFlow.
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
