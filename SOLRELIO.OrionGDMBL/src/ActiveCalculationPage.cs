/*
 * Drives a wizard page that shows the device's special equation type as one of four radio buttons
 * and, on Next, writes the user's choice back and queues the matching method flow. Enter marks the
 * buttons Busy and reads DEN_SpecialEquationType at low priority. The read callback checks one
 * radio through SetControlValue and unchecks the others, then makes the buttons Ready. OnNext
 * reads the radios through CheckRadioButtonState, maps the checked one to a code (0, 1, 2 or 99),
 * adds its flow path and writes the code; the write callback either clears hot items or switches
 * to the abort flow, then calls back. IsCancelButtonClicked links OnCancel with the Enter read
 * callback.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionGDMBL
{
    class ActiveCalculationPage : MethodPage
    {
        /// <summary>
        /// Set only by OnCancel. The Enter read callback checks it before making the buttons Ready,
        /// because the read can complete after the user has cancelled.
        /// </summary>
        bool IsCancelButtonClicked = false;
        public ActiveCalculationPage(ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            base.Enter();

            // The buttons stay Busy until the asynchronous read below answers.
            Wizard.SetButtonState(MethodPageButtonState.Busy);

            if ((null == Controller) || (null == Controller.Device))
            {
                return;
            }

            _Log.Debug("ActiveCalculationPage : Enter.");

            ItemCollection items = new ItemCollection();
            // Only the special equation type is read; its numeric value chooses which radio gets
            // checked.
            items.Add(new Item("DEN_SpecialEquationType"));

            // The delegate runs when the response arrives, not during Enter, so Controller and
            // Device are checked again inside it.
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.Low },
            items,
            delegate(ReadResponse readResponse)
            {
                // Any missing piece skips the selection, but the buttons are still made Ready unless
                // the user has cancelled.
                if ((null == Controller)
                || (null == Controller.Device)
                || (null == readResponse)
                || (null == readResponse.ResultCollection)
                || (false == readResponse.ResultCollection.Contains("DEN_SpecialEquationType")))
                {
                    if (IsCancelButtonClicked == false)
                        Wizard.SetButtonState(MethodPageButtonState.Ready);
                    return;
                }

                // The Contains test above means this lookup only runs when the item is in the
                // result collection.
                ItemValueResult iResult = readResponse.ResultCollection["DEN_SpecialEquationType"];

                if (iResult != null && iResult.Value != null)
                {
                    // The bindable item collection is consulted only to learn which radio items
                    // exist before they are unchecked.
                    DataItemCollection bindableItems = (Controller as WidgetController).BindableItemCollection;

                    // Returning here also skips the Ready step at the end of the delegate.
                    if (null == bindableItems)
                        return;

                    // The equation type item must be a DataItem in the bindable collection;
                    // otherwise no radio is changed and the delegate returns before the Ready
                    // step.
                    if (!(bindableItems["DEN_SpecialEquationType"] is DataItem))
                        return;

                    // Convert.ToUInt16 accepts 0 to 65535 and throws OverflowException outside
                    // that range; the result is then widened to int. For example, a read value of
                    // 2 leads to the Quartic case.
                    int MethodNameparam = Convert.ToUInt16(iResult.Value);
                    // Each case unchecks whichever of the other three radios exist and then checks
                    // the one for the code. A code other than 0, 1, 2 or 99 matches no case, so
                    // every radio stays as it was.
                    switch (MethodNameparam)
                    {
                        case 0:
                            if (bindableItems.Contains("Type2"))
                            {
                                SetControlValue("Type2", false);
                            }
                            if (bindableItems.Contains("Quartic"))
                            {
                                SetControlValue("Quartic", false);
                            }
                            if (bindableItems.Contains("SpecialNone"))
                            {
                                SetControlValue("SpecialNone", false);
                            }
                            // The chosen radio is set without a Contains check; SetControlValue
                            // simply returns if no such radio control exists.
                            SetControlValue("Type1", true);
                            break;
                        case 1:
                            if (bindableItems.Contains("Type1"))
                            {
                                SetControlValue("Type1", false);
                            }
                            if (bindableItems.Contains("Quartic"))
                            {
                                SetControlValue("Quartic", false);
                            }
                            if (bindableItems.Contains("SpecialNone"))
                            {
                                SetControlValue("SpecialNone", false);
                            }
                            SetControlValue("Type2", true);
                            break;
                        case 2:
                            if (bindableItems.Contains("Type1"))
                            {
                                SetControlValue("Type1", false);
                            }
                            if (bindableItems.Contains("Type2"))
                            {
                                SetControlValue("Type2", false);
                            }
                            if (bindableItems.Contains("SpecialNone"))
                            {
                                SetControlValue("SpecialNone", false);
                            }
                            SetControlValue("Quartic", true);
                            break;
                        // 99 stands for SpecialNone, the same value OnNext writes by default when
                        // no other radio is checked.
                        case 99:
                            if (bindableItems.Contains("Type1"))
                            {
                                SetControlValue("Type1", false);
                            }
                            if (bindableItems.Contains("Type2"))
                            {
                                SetControlValue("Type2", false);
                            }
                            if (bindableItems.Contains("Quartic"))
                            {
                                SetControlValue("Quartic", false);
                            }
                            SetControlValue("SpecialNone", true);
                            break;
                    }

                }
                // Reached after the switch and also when the read value is null, but skipped once
                // OnCancel has run.
                if (IsCancelButtonClicked == false)
                    Wizard.SetButtonState(MethodPageButtonState.Ready);
            });

        }
        /// <summary>
        /// Sets the radio button values
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="status"></param>
        private void SetControlValue(string controlName, bool status)
        {
            // Does nothing when the named control is missing or is not a SOLRELIORadioButton.
            IControl ctrl = Controller.GetControl(controlName);
            // The 'is' test is false for null, so this one test covers both a missing control and
            // a control of another type.
            if (null == ctrl || false == ctrl is SOLRELIORadioButton)
            {
                return;
            }

            SOLRELIORadioButton solrelioRadioButton = (ctrl as SOLRELIORadioButton);
            if (null == solrelioRadioButton)
            {
                return;
            }
            solrelioRadioButton.SetDataItemChecked(status);
        }

        /// <summary>
        /// Maps the checked radio to its equation code, queues that radio's method flow and writes
        /// the code. When the write answers, it either clears hot items or replaces the queued
        /// pages with the abort flow, then calls back.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Controller.Device))
            {
                return;
            }

            // 99 is the default. If no radio is checked, no method path is added, but 99 is still
            // written.
            ushort MethodName = 99;
#region Write Special Equation Type
            Wizard.SetButtonState(MethodPageButtonState.Ready);

            // The four checks run in the order SpecialNone, Type1, Type2, Quartic and do not
            // exclude each other. If two radios reported checked, both paths would be added and
            // the later code would be written, for example Quartic's 2 over Type1's 0.
            if (true == CheckRadioButtonState("SpecialNone"))
            {
                MethodName = 99;
                Wizard.AddMethodPath("NoUDCalcFlow");
            }

            if (true == CheckRadioButtonState("Type1"))
            {
                MethodName = 0;
                Wizard.AddMethodPath("ActiveCalc1Flow");
            }
            if (true == CheckRadioButtonState("Type2"))
            {
                MethodName = 1;
                Wizard.AddMethodPath("ActiveCalc2Flow");
            }

            if (true == CheckRadioButtonState("Quartic"))
            {
                MethodName = 2;
                Wizard.AddMethodPath("ActiveCalc3Flow");
            }

            // One-item write of the chosen code to the same DEN_SpecialEquationType item that
            // Enter reads.
            ItemValueCollection Items = new ItemValueCollection();
            Items.Add(new ItemValue("DEN_SpecialEquationType", MethodName));
            // Uses a default OperationContext, unlike the low-priority read in Enter.
            Controller.AsyncIO.WriteAsync(new OperationContext(),
                Items,
                delegate(WriteResponse writeCompleted)
                {
                    // On any of these checks the delegate returns before callback.Invoke, so the
                    // wizard does not move on.
                    if ((null == Controller)
                        || (null == Controller.Device)
                        || (null == writeCompleted)
                        || (null == writeCompleted.ResultCollection))
                    {
                        return;
                    }
                    if (StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Debug("ActiveCalculationPage : CalculationPage : write is successfull.");
                        /// After a successful write, all the writable hot items needs to be cleared.
                        /// The next write should be based on new changes.
                        this.Controller.ClearAllHotItems();
                    }
                    else
                    {
                        // Messages are shown only for error statuses, but any status that is not
                        // good still takes the abort steps below.
                        if ((null != writeCompleted) && (StatusCode.IsError(writeCompleted.Status)))
                        {
                            _Log.Debug("ActiveCalculationPage : CalculationPage : write is failed.");
                            /// Display the error/warning messages, if the current write has error/warning result.
                            if ((true == Controller.HandleErrorWarningMessages(writeCompleted))
                                && (null != Controller.ParentWindow))
                            {
                                // Brings the parent window back to the foreground once the error
                                // or warning messages have been handled.
                                IntPtr enableptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(enableptr);
                            }
                        }
                        // Leaves the page, drops every queued page including the flow path added
                        // above, and queues the abort flow in its place.
                        if (null != Wizard)
                        {
                            this.Leave();
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    // Runs after both good and failed writes, so the wizard moves on either to the
                    // chosen flow or to the abort flow.
                    callback.Invoke();
                }
            );
            #endregion

        }

        /// <summary>
        /// Sets the flag first so that a pending Enter read does not make the buttons Ready. It
        /// then replaces all pages with CancelFlow and calls back at once, without writing
        /// anything.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            IsCancelButtonClicked = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
        /// <summary>
        /// Returns the radio button data connected to the active calculation methods
        /// </summary>
        /// <param name="controlName"></param>
        /// <returns></returns>
        private bool CheckRadioButtonState(string controlName)
        {
            // Looks up the controller's data item by name and returns its Checked flag. A missing
            // item counts as unchecked.
            DataItem radioButtonItem = Controller.GetItem(controlName);
            if (null != radioButtonItem)
            {
                //Check if the radio item is selected 
                if (true == radioButtonItem.Checked)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
