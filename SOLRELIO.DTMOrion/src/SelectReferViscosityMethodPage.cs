/*
 * Lets the user choose the referred viscosity method. On entry it reads the current method from
 * the device, shows a label naming it and loads the value into the select control. On Next it
 * queues the wizard path for the chosen method and writes that choice back to the device. Enter
 * holds the wizard in WORKING until the read returns, and the flag set by OnCancel stops a late
 * read from restoring Back and Next. A failed write replaces the remaining pages with the abort
 * flow.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class SelectReferViscosityMethodPage : MethodPage
    {
        /// <summary>
        /// Set by OnCancel and read by the Enter read callback. Nothing in this class sets it back
        /// to false, so after a cancel the read callback no longer restores Back and Next.
        /// </summary>
        private Boolean IsCancelButtonClicked;

        #region Constructors

        /// <summary>
        /// MethodPageWizard Constructor
        /// </summary>
        /// <param name="logger"></param>
        public SelectReferViscosityMethodPage(ILogger logger) : base(logger)
        {
            // Empty
        }

        #endregion

        #region Enter/Leave

        /// <summary>
        /// Executed when user enters page
        /// </summary>
        public override void Enter()
        {
            // Here the base Enter runs before the controller check, while
            // CalibrationFactorWritePage checks the controller first.
            base.Enter();

            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Back and Next are restored only inside the read callback. A read that fails, or
            // returns no method item, leaves the page in WORKING.
            Wizard.SetButtonState(MethodPageButtonState.WORKING);

           // Container control
            SelectControl referedVisco = Controller.GetControl("DEN_ReferredViscMethod") as SelectControl;

            ItemCollection actions = new ItemCollection();
            actions.Add(new Item("DEN_ReferredViscMethod"));
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, actions, delegate(ReadResponse readResponse)
            {
                // If the response lacks the method item, the label, the select control and the
                // buttons are all left untouched.
                if (Controller != null && Controller.Device != null && readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("DEN_ReferredViscMethod"))
                {
                    ItemValueResult actionResult = readResponse.ResultCollection["DEN_ReferredViscMethod"];
                    if (actionResult != null && actionResult.Value != null)
                    {
                        // A missing bound collection, or a missing method item in it, returns from
                        // the whole callback. The label, the select control and the button state
                        // are then not updated.
                        DataItemCollection items = (Controller as WidgetController).BindableItemCollection;
                        if (items == null)
                        {
                            return;
                        }
                        DataItem dataItem = items["DEN_ReferredViscMethod"] as DataItem;
                        if (dataItem == null)
                        {
                            return;
                        }
                        
                        Convert.ToUInt16(actionResult.Value);
                    }

                    if (readResponse.ResultCollection != null)
                    {
                        StaticTextBlock lngReferalVisco = Controller.GetControl("ReferredViscosityCalc") as StaticTextBlock;
                        if (lngReferalVisco != null)
                        {
                            String text = String.Empty;
                            // The label is the base selection text followed by the localized
                            // method name: 0 gives the single-curve label, 1 the multiple-curve
                            // label and 2 the matrix label. Any other value leaves text as
                            // String.Empty.
                            switch (Convert.ToInt32(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value))
                            {
                                case 0:
                                    text = "res_astmd341_sing_curve_label";
                                    break;
                                case 1:
                                    text = "res_astmd341_multiple_curve_label";
                                    break;
                                case 2:
                                    text = "res_ref_matrix_label";
                                    break;
                            }
                            lngReferalVisco.SetLabelText(String.Format("{0} {1}",Controller.ResourceProvider.GetString("res_base_viscosity_selection_1_label"),Controller.ResourceProvider.GetString(text)));
                        }
                    }
                    // Loads the value read from the device into the select control's data item.
                    referedVisco.DataItem.SetValue(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value);

                    if (!IsCancelButtonClicked)
                    {
                        Wizard.SetButtonState(MethodPageButtonState.BACK_NEXT);
                    }
                }
            });

        }

        /// <summary>
        /// Sets the control status and value.
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="dataCollection"></param>
        private void SetControlValue(String controlName, DataItemCollection dataCollection)
        {
            // The item's UserValue is set even when the control is missing or is not a radio
            // button. Only a radio button is marked as modified but not yet sent.
            dataCollection[controlName].UserValue = true;
            IControl control = Controller.GetControl(controlName);
            if (control == null || !(control is SOLRELIORadioButton))
            {
                return;
            }

            SOLRELIORadioButton radio = control as SOLRELIORadioButton;
            if (radio == null)
            {
                return;
            }

            radio.SetStatus(IOStatus.ModifiedNotSent);
        }

        #endregion

        #region OnNext/OnCancel

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // The choice comes from the bound item's Value and is compared as a string, so a
            // numeric 2 and the string "2" both pick ReferralMatrix.
            DataItemCollection items = (Controller as WidgetController).BindableItemCollection;
            DataItem dataItem = items["DEN_ReferredViscMethod"] as DataItem;
            // Returning here skips the callback, so the wizard stays on this page.
            if (dataItem == null || dataItem.Value == null)
            {
                _Log.Error("SelectReferViscosityMethodPage:: OnNext : DataItem is Null");
                return;
            }
           
            // The path is queued before the write starts. It stays queued after a good write, and
            // after a failure RemoveAllPages drops it in favour of the abort flow. Values other
            // than 0, 1 or 2 add no path.
            switch(dataItem.Value.ToString())
            {
                case "0":
                    Wizard.AddMethodPath("ReferredViscosityDashboard");
                    break;
                case "1":
                    Wizard.AddMethodPath("Astmd341MultipleCurve");
                    break;
                case "2":
                    Wizard.AddMethodPath("ReferralMatrix");
                   break;
                default:
                    break;
            }

            ItemValueCollection actions = new ItemValueCollection();
            // Only the method item is written, with its current bound value.
            actions.Add(new ItemValue(dataItem.Name, dataItem.Value));
            Controller.AsyncIO.WriteAsync(new OperationContext(), actions, delegate(WriteResponse writeCompleted)
            {
                // A null response or result collection returns without the callback, so the wizard
                // stays on this page.
                if (Controller == null || Controller.Device == null || writeCompleted == null ||
                    writeCompleted.ResultCollection == null) { return; }

                if (StatusCode.IsGood(writeCompleted.Status))
                {
                    _Log.Debug("SelectReferViscosityMethodPage :: ReferredViscosityCalc : Write is successfull");

                    // After a good write, the pending items and the bound collection are cleared,
                    // so the next page starts without this page's items.
                    Controller.ClearAllHotItems();
                    DataItemCollection bindableItemColl = (Controller as WidgetController).BindableItemCollection;
                    bindableItemColl.Clear();
                }
                else
                {
                    _Log.Debug("SelectReferViscosityMethodPage :: ReferredViscosityCalc : Write is failed");
                    // Only an error status opens the error dialog, and the parent window is
                    // brought forward again when that call returns true.
                    if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        bool isDestroyed = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (isDestroyed && Controller.ParentWindow != null)
                        {
                            IntPtr hWindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hWindow);
                        }
                    }

                    if (Wizard != null)
                    {
                        // Leave runs before the pages are removed and the abort flow is queued.
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // The callback runs after both good and failed writes; after a failure it advances
                // into Process_Abort_Flow.
                callback();
            });
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Setting the flag first stops the pending Enter read from restoring Back and Next.
            // This cancel removes all pages instead of only the current path, and it does not call
            // the base OnCancel.
            IsCancelButtonClicked = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
