/*
 * Drives a wizard page where the user picks one frequency output mode from six radio options and
 * writes the choice back to the device. Enter puts the wizard buttons in the Invalid state, reads
 * FrequencyOutputMode asynchronously and checks the radio button that matches the value read,
 * unchecking the five others, then enables Next. OnNext turns the checked option back into the
 * same numeric value, adds the matching method path and writes FrequencyOutputMode. Its write
 * callback either clears hot items or switches to the abort flow, then resets all six option
 * booleans. The option-to-value pairs in Enter must stay in step with those in OnNext. OnCancel
 * sets a flag that stops a late read from re-enabling Next.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Controls.Widget;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    //Wizard page for IO channel selection
    class IOChannelDModePage : MethodPage
    {
        /// <summary>
        /// Set by OnCancel and read in Enter's read callback; once true, a read that completes
        /// after cancel leaves the button state as it is instead of enabling Next. Nothing resets
        /// it, so it holds for the life of the page instance.
        /// </summary>
        private bool IsCancelButtonClicked = false;
        public IOChannelDModePage(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            base.Enter();

            // Buttons are set Invalid while the device read is pending and set to Next only inside
            // the read callback; if the controller or device is missing, the method returns with
            // the buttons left Invalid.
            Wizard.SetButtonState(MethodPageButtonState.Invalid);

            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("FrequencyOutputMode"));

            // Priority 0 and the controller's SessionID are set on this context; the write in
            // OnNext uses a fresh context without setting them.
            OperationContext context = new OperationContext();
            context.Priority = 0;
            context.SessionID = Controller.SessionID;
            Controller.AsyncIO.ReadAsync(context, itemCollection, delegate(ReadResponse readResponse)
            {
                // A missing response, result collection or FrequencyOutputMode entry enables Next
                // without touching the radio buttons, so whatever was selected before stays
                // selected.
                if (Controller == null || Controller.Device == null || readResponse == null
                || readResponse.ResultCollection == null || readResponse.ResultCollection.Contains("FrequencyOutputMode") == false)
                {
                    // Next is enabled here even if OnCancel has already run, since this path
                    // returns before the IsCancelButtonClicked check at the end.
                    Wizard.SetButtonState(MethodPageButtonState.Next);
                    return;
                }

                ItemValueResult frequencyOutputModeItemValueResult = readResponse.ResultCollection["FrequencyOutputMode"];

                // A null value skips the switch but still falls through to enabling Next below.
                if (frequencyOutputModeItemValueResult != null && frequencyOutputModeItemValueResult.Value != null)
                {
                    // The collection is only used to test which option names exist; the checked
                    // state itself is changed through the controls by SetControlValue.
                    DataItemCollection dataCollection = (Controller as WidgetController).BindableItemCollection;

                    // This return and the one below leave the buttons in the Invalid state set at
                    // the start of Enter, because they skip the SetButtonState call at the end of
                    // the callback.
                    if (dataCollection == null)
                    {
                        return;
                    }


                    // The mode item must be a DataItem; otherwise the radio buttons are left
                    // untouched.
                    if (dataCollection["FrequencyOutputMode"] is DataItem == false)
                    {
                        return;
                    }

                    // Convert.ToUInt16 throws on a value outside 0 to 65535 or one that cannot be
                    // converted; the result is widened to int so it can be compared with the enum
                    // cases. A value matching no case leaves every radio button unchanged.
                    int response = Convert.ToUInt16(frequencyOutputModeItemValueResult.Value);
                    // Each case unchecks the five other options first and checks the option for
                    // the value read last, each only if the data collection holds an item of that
                    // name. Example: Dual180 unchecks DualwPositive90DegreePhaseShift,
                    // DualwNegative90DegreePhaseShift, Single, Quadrature and Dual0deg, then
                    // checks Dual180deg.
                    switch (response)
                    {
                        //Dump mode
                        case (int)IODeviceVariableFlowConfigurationOptions.DumpMode:
                            {
                                // DumpMode is shown by the Single option, and OnNext maps Single
                                // back to DumpMode.
                                if (dataCollection.Contains("Quadrature"))
                                {
                                    SetControlValue("Quadrature", false);
                                }
                                if (dataCollection.Contains("Dual0deg"))
                                {
                                    SetControlValue("Dual0deg", false);
                                }
                                if (dataCollection.Contains("Dual180deg"))
                                {
                                    SetControlValue("Dual180deg", false);
                                }
                                if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwPositive90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwNegative90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("Single"))
                                {
                                    SetControlValue("Single", true);
                                }

                                break;
                            }
                        //Focus/Spare mode-Quadrature Output mode
                        case (int)IODeviceVariableFlowConfigurationOptions.FocusSpareMode:
                            {
                                // FocusSpareMode is shown by the Quadrature option.
                                if (dataCollection.Contains("Dual0deg"))
                                {
                                    SetControlValue("Dual0deg", false);
                                }
                                if (dataCollection.Contains("Dual180deg"))
                                {
                                    SetControlValue("Dual180deg", false);
                                }
                                if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwPositive90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwNegative90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("Single"))
                                {
                                    SetControlValue("Single", false);
                                }
                                if (dataCollection.Contains("Quadrature"))
                                {
                                    SetControlValue("Quadrature", true);
                                }

                                break;
                            }
                        //Dual Mode with output 0 degree
                        case (int)IODeviceVariableFlowConfigurationOptions.Dual0:
                            {
                                if (dataCollection.Contains("Dual180deg"))
                                {
                                    SetControlValue("Dual180deg", false);
                                }
                                if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwPositive90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwNegative90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("Single"))
                                {
                                    SetControlValue("Single", false);
                                }
                                if (dataCollection.Contains("Quadrature"))
                                {
                                    SetControlValue("Quadrature", false);
                                }
                                if (dataCollection.Contains("Dual0deg"))
                                {
                                    SetControlValue("Dual0deg", true);
                                }

                                break;
                            }
                        //Dual Mode with output 180 degree
                        case (int)IODeviceVariableFlowConfigurationOptions.Dual180:
                            {
                                if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwPositive90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwNegative90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("Single"))
                                {
                                    SetControlValue("Single", false);
                                }
                                if (dataCollection.Contains("Quadrature"))
                                {
                                    SetControlValue("Quadrature", false);
                                }
                                if (dataCollection.Contains("Dual0deg"))
                                {
                                    SetControlValue("Dual0deg", false);
                                }
                                if (dataCollection.Contains("Dual180deg"))
                                {
                                    SetControlValue("Dual180deg", true);
                                }

                                break;
                            }
                        //Dual Mode with output 90 degree
                        case (int)IODeviceVariableFlowConfigurationOptions.Dual90:
                            {
                                // Dual90 maps to DualwPositive90DegreePhaseShift and Dual270 below
                                // to DualwNegative90DegreePhaseShift; OnNext uses the same pairs
                                // in reverse.
                                if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwNegative90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("Single"))
                                {
                                    SetControlValue("Single", false);
                                }
                                if (dataCollection.Contains("Quadrature"))
                                {
                                    SetControlValue("Quadrature", false);
                                }
                                if (dataCollection.Contains("Dual0deg"))
                                {
                                    SetControlValue("Dual0deg", false);
                                }
                                if (dataCollection.Contains("Dual180deg"))
                                {
                                    SetControlValue("Dual180deg", false);
                                }
                                if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwPositive90DegreePhaseShift", true);
                                }
                                break;
                            }
                        //Dual Mode with output 270 degree
                        case (int)IODeviceVariableFlowConfigurationOptions.Dual270:
                            {
                                if (dataCollection.Contains("Single"))
                                {
                                    SetControlValue("Single", false);
                                }
                                if (dataCollection.Contains("Quadrature"))
                                {
                                    SetControlValue("Quadrature", false);
                                }
                                if (dataCollection.Contains("Dual0deg"))
                                {
                                    SetControlValue("Dual0deg", false);
                                }
                                if (dataCollection.Contains("Dual180deg"))
                                {
                                    SetControlValue("Dual180deg", false);
                                }
                                if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwPositive90DegreePhaseShift", false);
                                }
                                if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                {
                                    SetControlValue("DualwNegative90DegreePhaseShift", true);
                                }
                                break;
                            }
                    }
                }
                // Skipped after OnCancel, so a read finishing late does not re-enable Next on a
                // cancelled page.
                if (!IsCancelButtonClicked)
                    Wizard.SetButtonState(MethodPageButtonState.Next);
            });
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Commit the selections in the next page to device. 
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOChannelDModePage :: OnNext : Verification value is Null");
                return;
            }
            // Stays 0 if no option is true; 0 is then written and no method path is added.
            ushort selectedValue = 0;

            // The controller is cast to WidgetController to reach BindableItemCollection, the same
            // collection Enter inspects.
            DataItemCollection dataCollection = (Controller as WidgetController).BindableItemCollection;

            DataItem frequencyOutputMode = dataCollection["FrequencyOutputMode"] as DataItem;
            // Returns before any path is added or any write starts when FrequencyOutputMode is not
            // a DataItem in the collection.
            if (frequencyOutputMode == null)
            {
                _Log.Error("IOChannelDModePage :: OnNext : FrequencyOutputMode value is Null");
                return;
            }

            // Options are tried in a fixed order: Single, Quadrature, Dual0deg, Dual180deg,
            // DualwPositive90DegreePhaseShift, DualwNegative90DegreePhaseShift. The first that
            // exists and converts to true decides the value. Only Single adds Frequency2DFlow; the
            // other five all add FrequencyOutput1ChannelDFlow and differ only in the value
            // written.
            if (dataCollection != null && dataCollection.Contains("Single") == true
                && Convert.ToBoolean(dataCollection["Single"].UserValue))
            {
                selectedValue = (ushort)IODeviceVariableFlowConfigurationOptions.DumpMode;
                Wizard.AddMethodPath("Frequency2DFlow");
            }
            else if (dataCollection != null && dataCollection.Contains("Quadrature") == true
                && Convert.ToBoolean(dataCollection["Quadrature"].UserValue))
            {
                selectedValue = (ushort)IODeviceVariableFlowConfigurationOptions.FocusSpareMode;
                Wizard.AddMethodPath("FrequencyOutput1ChannelDFlow");
            }
            else if (dataCollection != null && dataCollection.Contains("Dual0deg") == true
                && Convert.ToBoolean(dataCollection["Dual0deg"].UserValue))
            {
                selectedValue = (ushort)IODeviceVariableFlowConfigurationOptions.Dual0;
                Wizard.AddMethodPath("FrequencyOutput1ChannelDFlow");
            }
            else if (dataCollection != null && dataCollection.Contains("Dual180deg") == true
                && Convert.ToBoolean(dataCollection["Dual180deg"].UserValue))
            {
                selectedValue = (ushort)IODeviceVariableFlowConfigurationOptions.Dual180;
                Wizard.AddMethodPath("FrequencyOutput1ChannelDFlow");
            }
            else if (dataCollection != null && dataCollection.Contains("DualwPositive90DegreePhaseShift") == true
                && Convert.ToBoolean(dataCollection["DualwPositive90DegreePhaseShift"].UserValue))
            {
                selectedValue = (ushort)IODeviceVariableFlowConfigurationOptions.Dual90;
                Wizard.AddMethodPath("FrequencyOutput1ChannelDFlow");
            }
            else if (dataCollection != null && dataCollection.Contains("DualwNegative90DegreePhaseShift") == true
                && Convert.ToBoolean(dataCollection["DualwNegative90DegreePhaseShift"].UserValue))
            {
                selectedValue = (ushort)IODeviceVariableFlowConfigurationOptions.Dual270;
                Wizard.AddMethodPath("FrequencyOutput1ChannelDFlow");
            }


            // Only FrequencyOutputMode is written, under the name of the item found in the
            // collection, with selectedValue boxed as a ushort.
            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue(frequencyOutputMode.Name, selectedValue));

            // The method path chosen above is already added when the write starts; a failed write
            // removes the pages and adds the abort flow in the callback.
            Controller.AsyncIO.WriteAsync(new OperationContext(), itemValues, delegate(WriteResponse writeCompleted)
            {
                // A missing response is treated as a failed write, so the abort flow is queued and
                // callback still runs. A page whose controller is gone returns.
                bool writeVerified = true;
                if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                {
                    _Log.Error("IOChannelDModePage :: OnNext : Verification value is Null");
                    if (Controller == null || Controller.Device == null)
                        return;
                    writeVerified = false;
                }
                if (writeVerified && writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // HandleErrorWarningMessages is only called for an error status, and the
                    // parent window is raised only when it returns true; any non-good result,
                    // error or not, reaches the abort flow.
                    if (writeCompleted != null && Controller != null &&
                        StatusCode.IsError(writeCompleted.Status) && Controller.HandleErrorWarningMessages(writeCompleted))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                    }

                    // Leave runs before RemoveAllPages, and the abort path is added last, after
                    // the pages are removed.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }
                // callback runs on success and on failure, before the six option booleans are
                // reset.
                callback();


                    // Reset the Boolean values to false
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

                        // Hot items are cleared a second time after the resets, on every path that
                        // reaches here.
                        Controller.ClearAllHotItems();
                    }
            }
            );
        }

        /// <summary>
        /// Set the Value as false or remaining all control based on the currently changed items
        /// </summary>
        private void SetControlValue(string controlName, bool status)
        {
            // Looks the control up by name and sets its checked state through SetDataItemChecked.
            // A missing control, or one that is not a SOLRELIORadioButton, is skipped silently, so
            // a name with no radio button on the page has no effect.
            IControl control = Controller.GetControl(controlName);
            if (control == null || ((control is SOLRELIORadioButton) == false))
            {
                return;
            }

            SOLRELIORadioButton rdbtnControl = control as SOLRELIORadioButton;
            if (rdbtnControl == null)
            {
                return;
            }

            // True checks the radio button and false unchecks it; in Enter, every case passes
            // false for the other options before passing true for the matching one.
            rdbtnControl.SetDataItemChecked(status);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // base.OnCancel runs first. The flag is then set before the pages are removed, and
            // callback runs last, after CancelFlow is added.
            base.OnCancel(callback);
            IsCancelButtonClicked = true;
            // Sets IsCustomMethodAbort true, as IODSetFreqOutputPage does, whereas
            // IOCSetFreqOutputPage clears IsMethodAborted instead.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

    }
}
