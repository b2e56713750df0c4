/*
 * Runs a wizard page that shows the device's FrequencyOutputMode as six options, only one of them
 * checked, and writes the user's choice back. Enter disables Next and reads the mode
 * asynchronously. When the value is 0 to 5 it checks the matching option, then re-enables Next
 * unless Cancel was already pressed. OnNext turns the first checked option back into the same 0 to
 * 5 index, adds a method path chosen from it and writes the index. After the write it clears all
 * six option values and the controller's hot items. OnCancel sets the flag that Enter's read
 * callback checks, and replaces the wizard's pages with CancelFlow.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Each option name is used in two ways: as a data item key in BindableItemCollection and as a
    /// control name for Controller.GetControl. Enter checks the collection for the name and then
    /// sets the control, so each name must exist in both places to take effect.
    /// </summary>
    internal class ChannelBModePage : MethodPage
    {
        #region Fields

        /// <summary>
        /// Set only by OnCancel and never reset on this instance. Once it is true, a read that
        /// completes later in Enter leaves Next disabled instead of enabling it.
        /// </summary>
        private bool IsCancelButtonClicked;

        #endregion

        #region Constructors

        public ChannelBModePage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #endregion
        
        #region Overrides

        public override void Enter()
        {
            base.Enter();

            // Next stays disabled from here until the read callback enables it. If Controller or
            // Device is null, the method returns with Next still disabled.
            base.Wizard.SetButtonState(MethodPageButtonState.DisableNextButton);
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            ItemCollection readItemNames = new ItemCollection();
            readItemNames.Add(new Item("FrequencyOutputMode"));

            // The read runs at high priority in the controller's session. Everything inside the
            // delegate runs when the response arrives, so Enter returns before any option is
            // checked.
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.High, SessionID = Controller.SessionID }, readItemNames, delegate(ReadResponse readResponse)
            {
                // If the controller, response or result is missing, Next is enabled without
                // touching the options, and the user continues with whatever is already checked.
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("FrequencyOutputMode"))
                {
                    Wizard.SetButtonState(MethodPageButtonState.EnableNextButton);
                    return;
                }

                ItemValueResult result = readResponse.ResultCollection["FrequencyOutputMode"];
                // A null result or value skips the option update but still falls through to the
                // Next enable at the end of the callback.
                if (result != null && result.Value != null)
                {
                    // A null collection or a missing FrequencyOutputMode item returns here. Unlike
                    // the earlier failure path, this return leaves Next disabled.
                    DataItemCollection dataItemCollection = ((WidgetController)Controller).BindableItemCollection;
                    if (dataItemCollection == null)
                    {
                        return;
                    }
                    DataItem dataItem = dataItemCollection["FrequencyOutputMode"] as DataItem;
                    if (dataItem == null)
                    {
                        return;
                    }
                    // Convert.ToUInt16 throws OverflowException for a negative value or one above
                    // 65535. A value from 6 to 65535 matches no case, so no option changes and
                    // only the Next enable below runs.
                    int frequencyOutputModeValue = Convert.ToUInt16(result.Value);
                    // Each case clears the other five options first and sets its own option last,
                    // leaving exactly one of them true. For example, a value of 3 clears Single,
                    // Quadrature, Dual0deg and both phase-shift options, then checks Dual180deg.
                    // Each name is set only if the collection contains it.
                    switch (frequencyOutputModeValue)
                    {
                        // Value 0 maps to Single, the same index OnNext writes when Single is the
                        // checked option.
                        case 0:
                            if (dataItemCollection.Contains("Quadrature"))
                            {
                                SetControlValue("Quadrature", false);
                            }

                            if (dataItemCollection.Contains("Dual0deg"))
                            {
                                SetControlValue("Dual0deg", false);
                            }

                            if (dataItemCollection.Contains("Dual180deg"))
                            {
                                SetControlValue("Dual180deg", false);
                            }

                            if (dataItemCollection.Contains("DualwPositive90DegreePhaseShift"))
                            {
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("DualwNegative90DegreePhaseShift"))
                            {
                                SetControlValue("DualwNegative90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("Single"))
                            {
                                SetControlValue("Single", true);
                            }

                            break;

                        case 1:
                            if (dataItemCollection.Contains("Dual0deg"))
                            {
                                SetControlValue("Dual0deg", false);
                            }

                            if (dataItemCollection.Contains("Dual180deg"))
                            {
                                SetControlValue("Dual180deg", false);
                            }

                            if (dataItemCollection.Contains("DualwPositive90DegreePhaseShift"))
                            {
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("DualwNegative90DegreePhaseShift"))
                            {
                                SetControlValue("DualwNegative90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("Single"))
                            {
                                SetControlValue("Single", false);
                            }

                            if (dataItemCollection.Contains("Quadrature"))
                            {
                                SetControlValue("Quadrature", true);
                            }

                            break;

                        case 2:
                            if (dataItemCollection.Contains("Dual180deg"))
                            {
                                SetControlValue("Dual180deg", false);
                            }

                            if (dataItemCollection.Contains("DualwPositive90DegreePhaseShift"))
                            {
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("DualwNegative90DegreePhaseShift"))
                            {
                                SetControlValue("DualwNegative90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("Single"))
                            {
                                SetControlValue("Single", false);
                            }

                            if (dataItemCollection.Contains("Quadrature"))
                            {
                                SetControlValue("Quadrature", false);
                            }

                            if (dataItemCollection.Contains("Dual0deg"))
                            {
                                SetControlValue("Dual0deg", true);
                            }
                            break;

                        case 3:
                            if (dataItemCollection.Contains("DualwPositive90DegreePhaseShift"))
                            {
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("DualwNegative90DegreePhaseShift"))
                            {
                                SetControlValue("DualwNegative90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("Single"))
                            {
                                SetControlValue("Single", false);
                            }

                            if (dataItemCollection.Contains("Quadrature"))
                            {
                                SetControlValue("Quadrature", false);
                            }

                            if (dataItemCollection.Contains("Dual0deg"))
                            {
                                SetControlValue("Dual0deg", false);
                            }

                            if (dataItemCollection.Contains("Dual180deg"))
                            {
                                SetControlValue("Dual180deg", true);
                            }
                            break;

                        case 4:
                            if (dataItemCollection.Contains("DualwNegative90DegreePhaseShift"))
                            {
                                SetControlValue("DualwNegative90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("Single"))
                            {
                                SetControlValue("Single", false);
                            }

                            if (dataItemCollection.Contains("Quadrature"))
                            {
                                SetControlValue("Quadrature", false);
                            }

                            if (dataItemCollection.Contains("Dual0deg"))
                            {
                                SetControlValue("Dual0deg", false);
                            }

                            if (dataItemCollection.Contains("Dual180deg"))
                            {
                                SetControlValue("Dual180deg", false);
                            }

                            if (dataItemCollection.Contains("DualwPositive90DegreePhaseShift"))
                            {
                                SetControlValue("DualwPositive90DegreePhaseShift", true);
                            }
                            break;

                        // Value 5, the highest mapped value, checks
                        // DualwNegative90DegreePhaseShift, which is also the option that makes
                        // OnNext write 5.
                        case 5:
                            if (dataItemCollection.Contains("Single"))
                            {
                                SetControlValue("Single", false);
                            }

                            if (dataItemCollection.Contains("Quadrature"))
                            {
                                SetControlValue("Quadrature", false);
                            }

                            if (dataItemCollection.Contains("Dual0deg"))
                            {
                                SetControlValue("Dual0deg", false);
                            }

                            if (dataItemCollection.Contains("Dual180deg"))
                            {
                                SetControlValue("Dual180deg", false);
                            }

                            if (dataItemCollection.Contains("DualwPositive90DegreePhaseShift"))
                            {
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            }

                            if (dataItemCollection.Contains("DualwNegative90DegreePhaseShift"))
                            {
                                SetControlValue("DualwNegative90DegreePhaseShift", true);
                            }
                            break;
                    }
                }

                // Reached after a mapped value, an unmapped value or a null result. Only the two
                // early returns above skip it, and it does nothing when OnCancel ran before the
                // response arrived.
                if (!IsCancelButtonClicked)
                    Wizard.SetButtonState(MethodPageButtonState.EnableNextButton);
            });
        }

        /// <summary>
        /// Sets the checked state through the data item binding; names with no control, or with a
        /// control that is not a SOLRELIORadioButton, are ignored.
        /// </summary>
        private void SetControlValue(string controlName, bool status)
        {
            // Called only from Enter's read callback, once for each option name that the
            // collection contains, so controls change only after the read completes.
            IControl control = Controller.GetControl(controlName);
            if (control == null || !(control is SOLRELIORadioButton))
            {
                return;
            }

            SOLRELIORadioButton radioButton = control as SOLRELIORadioButton;
            if (radioButton == null)
            {
                return;
            }
            radioButton.SetDataItemChecked(status);

        }
        /// <summary>
        /// Both guards log and return without calling callback, so the wizard gets no completion
        /// from this page in those cases.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Wizard == null)
            {
                _Log.Error("ChannelBModePage :: OnNext : Wizard is NULL");
                return;
            }
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ChannelBModePage :: OnNext : FrequencyOutputMode  value is Null");
                return;
            }

            // Stays 0 if no option is checked. A write of 0 still happens in that case, although
            // no method path is added.
            ushort selectedIndex = 0;
            DataItemCollection dataCollection = ((WidgetController)Controller).BindableItemCollection;
            if (dataCollection == null)
            {
                _Log.Error("ChannelBModePage :: OnNext : DataItemCollection IS Null");
                return;
            }

            // Only the item's Name is used, as the target of the write of selectedIndex.
            DataItem modeDataItem = dataCollection["FrequencyOutputMode"] as DataItem;
            if (modeDataItem == null)
            {
                _Log.Error("ChannelBModePage :: OnNext : FrequencyOutputMode value is Null");
                return;
            }


            // Options are tested in index order and the first true UserValue wins. Single leads to
            // Frequency2Flow, and indexes 1 to 5 all lead to FrequencyOutput1Flow.
            // Convert.ToBoolean returns false for a null UserValue, so an unset option counts as
            // unchecked.
            if (dataCollection.Contains("Single") && Convert.ToBoolean(dataCollection["Single"].UserValue))
            {
                selectedIndex = 0;
                this.Wizard.AddMethodPath("Frequency2Flow");
            }
            else if (dataCollection.Contains("Quadrature") && Convert.ToBoolean(dataCollection["Quadrature"].UserValue))
            {
                selectedIndex = 1;
                this.Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("Dual0deg") && Convert.ToBoolean(dataCollection["Dual0deg"].UserValue))
            {
                selectedIndex = 2;
                this.Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("Dual180deg") && Convert.ToBoolean(dataCollection["Dual180deg"].UserValue))
            {
                selectedIndex = 3;
                this.Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("DualwPositive90DegreePhaseShift") && Convert.ToBoolean(dataCollection["DualwPositive90DegreePhaseShift"].UserValue))
            {
                selectedIndex = 4;
                this.Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("DualwNegative90DegreePhaseShift") && Convert.ToBoolean(dataCollection["DualwNegative90DegreePhaseShift"].UserValue))
            {
                selectedIndex = 5;
                this.Wizard.AddMethodPath("FrequencyOutput1Flow");
            }

            ItemValueCollection outputItems = new ItemValueCollection();
            outputItems.Add(new ItemValue(modeDataItem.Name, selectedIndex));

            // The method path is already added before this write. It uses a default
            // OperationContext, unlike Enter's high-priority read that carries the session ID.
            Controller.AsyncIO.WriteAsync(new OperationContext(), outputItems, delegate(WriteResponse writeCompleted)
            {
                if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    _Log.Info("ChannelBModePage :: OnNext : Write value is Successful");
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // The parent window is brought to the front only when the status is an error
                    // and HandleErrorWarningMessages returns true. A non-error failure status or a
                    // null response goes straight to the abort steps.
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(handle);
                        }
                    }
                    // Leave runs first. Then every remaining page, including the path added above,
                    // is replaced by Process_Abort_Flow before callback is invoked.
                    base.Leave();
                    
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                
                // callback runs after both success and failure, and before the option values are
                // reset.
                callback();

                // All six options are cleared after the callback whatever the write outcome, so on
                // a later Enter only the device read decides which option is checked. Hot items
                // are cleared a second time after these UserValue changes.
                if (dataCollection != null)
                {
                    if (dataCollection.Contains("Single"))
                    {
                        dataCollection["Single"].UserValue = false;
                    }
                    if (dataCollection.Contains("Quadrature"))
                    {
                        dataCollection["Quadrature"].UserValue = false;
                    }
                    if (dataCollection.Contains("Dual0deg"))
                    {
                        dataCollection["Dual0deg"].UserValue = false;
                    }
                    if (dataCollection.Contains("Dual180deg"))
                    {
                        dataCollection["Dual180deg"].UserValue = false;
                    }
                    if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                    {
                        dataCollection["DualwPositive90DegreePhaseShift"].UserValue = false;
                    }
                    if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                    {
                        dataCollection["DualwNegative90DegreePhaseShift"].UserValue = false;
                    }
                    Controller.ClearAllHotItems();
                }
            });
        }

        /// <summary>
        /// Unlike the other pages' OnCancel, this one sets IsCustomMethodAbort and removes all
        /// pages, not just the current method path.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // base.OnCancel runs first, even when Wizard is null and the method then returns
            // without calling callback.
            base.OnCancel(callback);

            if (this.Wizard == null)
            {
                _Log.Error("ChannelBModePage :: OnCancel : Wizard is NULL");
                return;
            }
            // Set before the pages are replaced, so a read still pending in Enter will not
            // re-enable Next.
            IsCancelButtonClicked = true;
            this.Wizard.IsCustomMethodAbort = true;
            this.Wizard.RemoveAllPages();
            this.Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
