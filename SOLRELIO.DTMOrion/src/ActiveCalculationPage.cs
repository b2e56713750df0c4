/*
 * Wizard page that lets the user pick one of four equation types, shown as radio buttons, and
 * stores the choice in the device item DEN_SpecialEquationType. Enter reads the current device
 * value asynchronously and checks the matching button, and Back stays disabled until that read
 * completes. OnNext turns the checked button back into a code, queues the method path that follows
 * it, writes the code and then either continues or switches to the abort flow. OnCancel sets a
 * flag that the read callback also checks, so a read that completes late does not re-enable Back.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion {

    internal class ActiveCalculationPage : MethodPage {
        /// <summary>
        /// Set by OnCancel and read by the asynchronous callback in Enter; once it is true, a read
        /// that completes afterwards leaves the Back button as it is.
        /// </summary>
        bool IsCancelButtonClicked = false;

        public ActiveCalculationPage(ILogger logger) : base(logger) {
        }

        public override void Enter() {
            base.Enter();
            // Back is disabled before the read starts and enabled again only at the end of the
            // read callback, so the user cannot go back while the page is still being filled from
            // the device.
            Wizard.SetButtonState(MethodPageButtonState.BackDisabled);

            if (this.Controller == null || this.Controller.Device == null) {
                return;
            }
            _Log.Debug("ActiveCalculationPage : Enter.");
            ItemCollection itemToRead = new ItemCollection {
                new Item("DEN_SpecialEquationType")
            };
            // Priority 0 is passed in the context; the callback runs after the read completes, so
            // every member it touches is checked for null again.
            this.Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 0 }, itemToRead, (readResponse) => {

                // Any missing piece ends the callback here, which also skips re-enabling Back.
                if(this.Controller == null || this.Controller.Device == null || readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("DEN_SpecialEquationType")) {
                    return;
                }

                var value = readResponse.ResultCollection["DEN_SpecialEquationType"];
                if(value != null && value.Value != null) {

                    // The cast assumes the controller is a WidgetController; its bindable items
                    // are used to check which radio buttons exist before they are cleared.
                    var items = (this.Controller as WidgetController).BindableItemCollection;
                    if (items == null) {
                        return;
                    }

                    var dataItem = items["DEN_SpecialEquationType"] as DataItem;
                    if (dataItem == null) {
                        return;
                    }

                    // Codes map as 0 to Type1, 1 to Type2, 2 to Quartic and 99 to SpecialNone; any
                    // other code matches no case and leaves all buttons unchanged. In each case
                    // the other three buttons are cleared first and the chosen one is set last, so
                    // code 2 clears Type1, Type2 and SpecialNone and then checks Quartic.
                    int equationType = Convert.ToUInt16(value.Value);
                    switch(equationType) {
                        case 0:
                            if (items.Contains("Type2")) {
                                SetControlValue("Type2", false);
                            }
                            if (items.Contains("Quartic")) {
                                SetControlValue("Quartic", false);
                            }
                            if (items.Contains("SpecialNone")) {
                                SetControlValue("SpecialNone", false);
                            }
                            SetControlValue("Type1", true);
                            break;
                        case 1:
                            if (items.Contains("Type1")) {
                                SetControlValue("Type1", false);
                            }
                            if (items.Contains("Quartic")) {
                                SetControlValue("Quartic", false);
                            }
                            if (items.Contains("SpecialNone")) {
                                SetControlValue("SpecialNone", false);
                            }
                            SetControlValue("Type2", true);
                            break;
                        case 2:
                            if (items.Contains("Type1")) {
                                SetControlValue("Type1", false);
                            }
                            if (items.Contains("Type2")) {
                                SetControlValue("Type2", false);
                            }
                            if (items.Contains("SpecialNone")) {
                                SetControlValue("SpecialNone", false);
                            }
                            SetControlValue("Quartic", true);
                            break;
                        case 99:
                            if (items.Contains("Type1")) {
                                SetControlValue("Type1", false);
                            }
                            if (items.Contains("Type2")) {
                                SetControlValue("Type2", false);
                            }
                            if (items.Contains("Quartic")) {
                                SetControlValue("Quartic", false);
                            }
                            SetControlValue("SpecialNone", true);
                            break;
                    }
                }
                // Reached by any read that got past the checks above, including one with a null
                // value or an unknown code.
                if(!IsCancelButtonClicked) {
                    Wizard.SetButtonState(MethodPageButtonState.BackEnabled);
                }
            });
        }

        /// <summary>
        /// Sets the checked state through the radio button's data item; a missing control, or one
        /// that is not a SOLRELIORadioButton, is ignored, which is why the selected button in Enter
        /// needs no Contains check.
        /// </summary>
        private void SetControlValue(string controlName, bool status) {
            var radioButtonControl = Controller.GetControl(controlName);
            if (radioButtonControl != null) {
                if(radioButtonControl is SOLRELIORadioButton) {
                    var radiobutton = radioButtonControl as SOLRELIORadioButton;
                    if (radiobutton != null) {
                        radiobutton.SetDataItemChecked(status);
                    }
                }
            }
        }

        public override void OnNext(LoadNextCallback callback) {

            if (this.Controller == null || this.Controller.Device == null) {
                return;
            }
            // Starts at 99, so 99 is written when none of the four buttons is checked; no method
            // path is added in that case.
            ushort specialEquationType = 99;
            Wizard.SetButtonState(MethodPageButtonState.BackEnabled);

            // Each checked button sets the code that Enter maps back to it and adds the flow the
            // wizard runs next.
            if (CheckRadioButtonState("SpecialNone")) {
                specialEquationType = 99;
                Wizard.AddMethodPath("NoUDCalcFlow");
            }
            if (CheckRadioButtonState("Type1")) {
                specialEquationType = 0;
                Wizard.AddMethodPath("ActiveCalc1Flow");
            }
            if (CheckRadioButtonState("Type2")) {
                specialEquationType = 1;
                Wizard.AddMethodPath("ActiveCalc2Flow");
            }
            if (CheckRadioButtonState("Quartic")) {
                specialEquationType = 2;
                Wizard.AddMethodPath("ActiveCalc3Flow");
            }

            ItemValueCollection itemToWrite = new ItemValueCollection();
            itemToWrite.Add(new ItemValue("DEN_SpecialEquationType", specialEquationType));

            // The write uses a default context; the callback decides whether the wizard continues
            // to the queued flow or to the abort flow.
            this.Controller.AsyncIO.WriteAsync(new OperationContext(), itemToWrite, (writeCompleted) => {

                if(this.Controller == null || this.Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null) {
                    return;
                }

                // On success the hot items are cleared, so no change from this page is left
                // pending.
                if(StatusCode.IsGood(writeCompleted.Status)) {
                    _Log.Debug("ActiveCalculationPage : CalculationPage : write is successfull.");
                    this.Controller.ClearAllHotItems();
                } else {
                    if(writeCompleted != null && StatusCode.IsError(writeCompleted.Status)) {
                        _Log.Debug("ActiveCalculationPage : CalculationPage : write is failed.");
                        bool display = this.Controller.HandleErrorWarningMessages(writeCompleted);
                        if(display && this.Controller.ParentWindow != null) {
                            IntPtr parent = DTM.DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(parent);
                        }
                    }

                    // Any status that is not good, whether it counts as an error or not, drops the
                    // queued pages and replaces them with the abort flow; only the error case
                    // shows messages first.
                    if(Wizard != null) {
                        base.Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // Invoked after both outcomes, so the wizard moves to whichever path is now
                // queued.
                callback.Invoke();
            });
        }

        public override void OnCancel(LoadCancelCallback callback) {
            // Set before the pages are replaced, so a read still pending from Enter will not turn
            // Back on again.
            IsCancelButtonClicked = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        private bool CheckRadioButtonState(string controlName) {
            // Reads the checked state from the data item rather than from the control; a missing
            // item, or any Checked value other than true, counts as unchecked.
            DataItem item = Controller.GetItem(controlName);
            if(item != null) {
                if(item.Checked == true) {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
