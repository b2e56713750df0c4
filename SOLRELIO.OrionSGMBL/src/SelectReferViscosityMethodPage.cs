/*
 * Lets the user choose how referred viscosity is calculated and routes the wizard to the matching
 * method. Enter reads DEN_ReferredViscMethod from the device and shows the chosen method in the
 * ReferredViscosityCalc label. It also puts the value into the select control and keeps the
 * buttons busy until the read returns. OnNext queues ReferredViscosityDashboard,
 * Astmd341MultipleCurve or ReferralMatrix for values 0, 1 or 2, writes the value if the controller
 * is dirty, and advances once the write reports back. IsCancelButtonClicked links OnCancel and the
 * read callback, so a late read cannot re-enable the buttons after a cancel.
 */
#region Using Directives
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

#endregion 

namespace SOLRELIO.OrionSGMBL
{
    class SelectReferViscosityMethodPage : MethodPage
    {
        #region Fields
        /// <summary>
        /// Set only by OnCancel and never reset on this page; once it is true, the read callback in
        /// Enter leaves the button state alone.
        /// </summary>
        private bool IsCancelButtonClicked; 
        #endregion

        #region Constructor
        public SelectReferViscosityMethodPage(ILogger logger)
           :
            base(logger)
        {
        }
        #endregion

        #region MethodPage Members

        public override void Enter()
        {
            base.Enter();

            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Busy until the read callback fills in the selection. If the read fails or lacks the
            // item, the buttons are enabled again without a selection.
            Wizard.SetButtonState(MethodPageButtonState.Busy);

            // Fetched here and captured by the read callback, which later sets its DataItem to the
            // value read from the device.
            SelectControl referedVisco = Controller.GetControl("DEN_ReferredViscMethod") as SelectControl;

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("DEN_ReferredViscMethod"));

            // The result is handled in the lambda, which may run after the user has already
            // cancelled.
            var operation = Controller.AsyncIO.ReadAsync(
                                                new OperationContext()
                                                {
                                                    Priority = 0
                                                },
                                                itemCollection,
                                                readResponse =>
                                                {

                                                    // If the page or its device is gone, or the item is
                                                    // absent from the result, the buttons are re-enabled
                                                    // unless cancelled and nothing is displayed.
                                                    if (Controller == null || Controller.Device == null || readResponse == null
                                                        || readResponse.ResultCollection == null
                                                        || !readResponse.ResultCollection.Contains("DEN_ReferredViscMethod"))
                                                    {
                                                        if (!IsCancelButtonClicked)
                                                        {
                                                            Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                                        }
                                                        return;
                                                    }


                                                    // A present value is also checked against the
                                                    // bindable item collection. When that collection
                                                    // lacks a DataItem of this name, the callback
                                                    // returns here and the buttons stay Busy.
                                                    if ((readResponse != null) && (readResponse.ResultCollection != null) && (readResponse.ResultCollection.Contains("DEN_ReferredViscMethod")))
                                                    {
                                                        ItemValueResult itemValRes = readResponse.ResultCollection["DEN_ReferredViscMethod"];
                                                        if (itemValRes != null && itemValRes.Value != null)
                                                        {
                                                            DataItemCollection devdataset = (Controller as WidgetController).BindableItemCollection;
                                                            if (devdataset == null || !(devdataset["DEN_ReferredViscMethod"] is DataItem))
                                                            {
                                                                return;
                                                            }
                                                            Convert.ToUInt16(itemValRes.Value);
                                                        }
                                                    }
                                      

                                    ////Check that response is not null and also results
                                    if (readResponse.ResultCollection != null)
                                    {
                                        // To display the selected parameters in title label 
                                        StaticTextBlock viscosityCalcLabel = Controller.GetControl("ReferredViscosityCalc") as StaticTextBlock;
                                        // The label shows the fixed prefix text, a space, then the
                                        // method text. For example, value 1 gives the
                                        // res_base_viscosity_selection_1_label string followed by
                                        // the res_astmd341_multiple_curve_label string. Values
                                        // other than 0, 1 and 2 leave the key empty.
                                        if (viscosityCalcLabel != null)
                                        {
                                            string referValue = string.Empty;
                                            switch (Convert.ToInt32(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value))
                                            {
                                                case 0:
                                                    referValue = "res_astmd341_sing_curve_label";
                                                    break;
                                                case 1:
                                                    referValue = "res_astmd341_multiple_curve_label";
                                                    break;
                                                case 2:
                                                    referValue = "res_ref_matrix_label";
                                                    break;
                                                default:
                                                    break;
                                            }

                                            viscosityCalcLabel.SetLabelText(string.Format("{0} {1}", Controller.ResourceProvider.GetString("res_base_viscosity_selection_1_label"), Controller.ResourceProvider.GetString(referValue)));
                                        }
                                        //for setting the custom binding
                                        referedVisco.DataItem.SetValue(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value);

                                        // Buttons are enabled only after the label and the select
                                        // control have been updated, so Next cannot run before the
                                        // selection reflects the device value; after a cancel they
                                        // stay as OnCancel left them.
                                        if (!IsCancelButtonClicked)
                                        {
                                            Wizard.SetButtonState(MethodPageButtonState.Enabled);
                                        }
                                        
                                    }
                                });

        }

        /// <summary>
        /// Marks an item's user value true and, if its control is a radio button, shows that button
        /// with Bad status. It expects dataCollection to hold an entry named controlName.
        /// </summary>
        private void SetControlValue(string controlName, DataItemCollection dataCollection)
        {
            dataCollection[controlName].UserValue = true;
            IControl control = Controller.GetControl(controlName);
            if (control == null || !(control is SOLRELIORadioButton))
            {
                return;
            }

            SOLRELIORadioButton rb = control as SOLRELIORadioButton;
            if (rb == null)
            {
                return;
            }

            rb.SetStatus(IOStatus.Bad);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // A null item or null value stops the method here without calling callback, so the
            // page stays where it is.
            DataItem method = (Controller as WidgetController).BindableItemCollection["DEN_ReferredViscMethod"] as DataItem;
            if (method == null || method.Value == null)
            {
                _Log.Error("SelectReferViscosityMethodPage:: OnNext : DataItem is Null");
                return;
            }

            // The value is compared as text after ToString, and any value outside 0 to 2 queues no
            // path.
            switch (method.Value.ToString())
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
            }

            // Only this single item is written, not all hot items. The path chosen above is
            // already queued, so a failed write has to replace it.
            if (Controller.IsDirty)
            {
                ItemValueCollection collection = new ItemValueCollection();
                collection.Add(new ItemValue(method.Name, method.Value));
                Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext(),
                                        collection,
                                        writeCompleted =>
                                        {
                                            // Callback runs only inside this check, so if the
                                            // controller, device, result or its ResultCollection
                                            // is null, the wizard is not advanced from here.
                                            if (Controller != null
                                                && Controller.Device != null
                                                && writeCompleted != null
                                                && writeCompleted.ResultCollection != null)
                                            {
                                               if (StatusCode.IsGood(writeCompleted.Status))
                                                {
                                                    _Log.Debug("SelectReferViscosityMethodPage :: ReferredViscosityCalc : Write is successfull");

                                                    // After success, the hot items and bound items are
                                                    // cleared so the next page starts without this
                                                    // selection pending.
                                                    Controller.ClearAllHotItems();
                                                    (Controller as WidgetController).BindableItemCollection.Clear();
                                                }
                                                else
                                                {
                                                    _Log.Debug("SelectReferViscosityMethodPage :: ReferredViscosityCalc : Write is failed");

                                                    // Messages are shown only for an error status; after
                                                    // that, the queued method path is replaced by
                                                    // Process_Abort_Flow before callback advances into
                                                    // it.
                                                    if (writeCompleted != null && StatusCode.IsError(writeCompleted.Status))
                                                    {
                                                        if (Controller.HandleErrorWarningMessages(writeCompleted))
                                                        {
                                                            if (Controller.ParentWindow != null)
                                                            {
                                                                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                                                DTMPopupWindow.SetForegroundWindow(hwnd);
                                                            }
                                                        }
                                                    }

                                                    // Leave runs before the pages are removed, so this
                                                    // page's own leave handling happens before the abort
                                                    // flow is queued.
                                                    if (Wizard != null)
                                                    {
                                                        Leave();
                                                        Wizard.RemoveAllPages();
                                                        Wizard.AddMethodPath("Process_Abort_Flow");
                                                    }
                                                }

                                                callback();
                                            }

                                        });
            }
            else
            {
                // The selection is unchanged, so there is nothing to write and the queued path is
                // followed at once.
                callback();
            }
        }

        /// <summary>
        /// Unlike the other pages here, cancel does not call base.OnCancel and removes all pages
        /// instead of only the current path. The flag is set first so that a read still pending
        /// from Enter does not enable the buttons afterwards.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            IsCancelButtonClicked = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
