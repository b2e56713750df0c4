/*
 * Drives three wizard pages that configure a device's frequency scaling and frequency output mode.
 * Each page reads the option the user picked from radio-button flags in the controller's bindable
 * item collection, writes the matching number to one device item, and adds the follow-up method
 * path for that choice. The write is asynchronous: its callback either clears the hot items or
 * shows errors and switches the wizard to an abort path, then invokes the wizard callback and
 * clears the option flags. The mode page also reads the current mode when entered, so its radio
 * buttons start out showing the device's value.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Wizard page that chooses how the FO3 frequency output is scaled: FreqFlow, PulseUnit or
    /// UnitPulses map to 0, 1 or 2 and are written to FrequencyOutputScalingMethod.
    /// </summary>
    class FO3ScalingOptionMethod : MethodPage
    {
        /// <summary>
        /// The logger is passed to the base and also stored in _Log, which the error paths below
        /// use.
        /// </summary>
        public FO3ScalingOptionMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Picks the follow-up path and writes the option number; the wizard callback runs only
        /// from inside the write callback, so the page does not advance until the write answers.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller and device there is nothing to write to, so the method logs and
            // returns without invoking the callback.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("FO3ScalingOptionMethod :: OnNext : Verification value is Null");
                return;
            }
            // Stays 0 if no flag is set, so the write still sends 0 but no follow-up path is
            // added.
            UInt16 scalingOption = 0;
            // The same collection is captured by the write callback below, which clears the option
            // flags in it.
            var dataCollection = (Controller as WidgetController).BindableItemCollection;
            if (dataCollection == null)
            {
                _Log.Error("FO3ScalingOptionMethod :: OnNext : DataItemCollection value is Null");
                return;
            }
            // Only the Name of this item is used, as the target of the write.
            var freqOuputScale = dataCollection["FrequencyOutputScalingMethod"] as DataItem;
            if (freqOuputScale == null)
            {
                _Log.Error("FO3ScalingOptionMethod :: OnNext : FrequencyOutputScalingMethod value is Null");
                return;
            }
            // Flags are tested in this order and the first true one wins. For example, PulseUnit
            // true and FreqFlow false gives 1 and FO3ScalingPulseUnitFlow.
            if (dataCollection.Contains("FreqFlow") && Convert.ToBoolean(dataCollection["FreqFlow"].UserValue))
            {
                scalingOption = 0;
                Wizard.AddMethodPath("FO3ScalingFrequencyFlow");
            }
            else if (dataCollection.Contains("PulseUnit") && Convert.ToBoolean(dataCollection["PulseUnit"].UserValue))
            {
                scalingOption = 1;
                Wizard.AddMethodPath("FO3ScalingPulseUnitFlow");
            }
            else if (dataCollection.Contains("UnitPulses") && Convert.ToBoolean(dataCollection["UnitPulses"].UserValue))
            {
                scalingOption = 2;
                Wizard.AddMethodPath("FO3ScalingUnitPulseFlow");
            }

            // A one-item write: the scaling item name paired with the chosen number.
            var writeValue = new ItemValueCollection();
            writeValue.Add(new ItemValue(freqOuputScale.Name, scalingOption));

            OperationContext context = new OperationContext();
            Controller.AsyncIO.WriteAsync(context, writeValue, delegate (WriteResponse writeCompleted)
            {
                // If the controller or the response is gone, the callback returns before the
                // wizard callback is invoked, so the wizard is not advanced.
                if (Controller == null || writeCompleted == null)
                {
                    return;
                }

                // A good status only clears the hot items. The follow-up path added before the
                // write stays in place.
                if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // Only an error status shows messages. A status that is neither good nor error
                    // skips this block but still takes the abort steps below.
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        var result = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (result == true)
                        {
                            // When HandleErrorWarningMessages returns true and a parent window
                            // exists, its handle is brought to the foreground.
                            if (Controller.ParentWindow != null)
                            {
                                var ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(ptr);
                            }
                        }
                    }

                    // On any non-good result, the page leaves, all wizard pages are removed and
                    // the abort path is queued.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }
                }

                // Invoked on both success and failure, before the flags are reset.
                callback.Invoke();
                // Setting all three flags to false means a later visit to this page starts with no
                // option checked. Clearing the hot items again follows these UserValue changes.
                if (dataCollection != null)
                {
                    if (dataCollection.Contains("FreqFlow"))
                        dataCollection["FreqFlow"].UserValue = false;
                    if (dataCollection.Contains("PulseUnit"))
                        dataCollection["PulseUnit"].UserValue = false;
                    if (dataCollection.Contains("UnitPulses"))
                        dataCollection["UnitPulses"].UserValue = false;
                    Controller.ClearAllHotItems();
                }

            });
        }

        /// <summary>
        /// Cancelling resets IsMethodAborted, drops only the current method path and queues
        /// CancelFlow, then invokes the callback.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }


    /// <summary>
    /// Same flow as FO3ScalingOptionMethod, but it uses the flags with suffix 1, writes
    /// FrequencyInputScalingMethod and adds the FO4 follow-up paths.
    /// </summary>
    class FI3ScalingOptionMethod : MethodPage
    {
        public FI3ScalingOptionMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Unlike the FO3 page, this check also requires a wizard, because AddMethodPath is
            // called before the write.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("FI3ScalingOptionMethod :: OnNext : Verification value is Null");
                return;
            }
            UInt16 scalingOption = 0;
            var dataCollection = (Controller as WidgetController).BindableItemCollection;
            // Returns without logging and without invoking the callback.
            if (dataCollection == null)
            {
                return;
            }
            var freqInputScale = dataCollection["FrequencyInputScalingMethod"] as DataItem;

            if (freqInputScale == null)
            {
                _Log.Error("FI3ScalingOptionMethod :: OnNext : FrequencyInputScalingMethod value is Null");
                return;
            }

            // The first true flag wins. For example, UnitPulses1 true gives 2 and
            // FO4ScalingUnitPulseFlow.
            if (dataCollection.Contains("FreqFlow1") && Convert.ToBoolean(dataCollection["FreqFlow1"].UserValue))
            {
                scalingOption = 0;
                Wizard.AddMethodPath("FO4ScalingFrequencyFlow");
            }
            else if (dataCollection.Contains("PulseUnit1") && Convert.ToBoolean(dataCollection["PulseUnit1"].UserValue))
            {
                scalingOption = 1;
                Wizard.AddMethodPath("FO4ScalingPulseUnitFlow");
            }
            else if (dataCollection.Contains("UnitPulses1") && Convert.ToBoolean(dataCollection["UnitPulses1"].UserValue))
            {
                scalingOption = 2;
                Wizard.AddMethodPath("FO4ScalingUnitPulseFlow");
            }
            // The chosen number goes to the input scaling item under its own Name.
            var writeValue = new ItemValueCollection();
            writeValue.Add(new ItemValue(freqInputScale.Name, scalingOption));

            OperationContext context = new OperationContext();
            // The callback handles status the same way as the FO3 page: good clears hot items,
            // error shows messages, and any non-good status aborts.
            Controller.AsyncIO.WriteAsync(context, writeValue, delegate (WriteResponse writeCompleted)
            {
                // A missing controller or response leaves the wizard callback uninvoked.
                if (Controller == null || writeCompleted == null)
                {
                    return;
                }

                if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    Controller.ClearAllHotItems();
                }
                else
                {
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        var result = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (result == true)
                        {
                            if (Controller.ParentWindow != null)
                            {
                                var ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(ptr);
                            }
                        }
                    }

                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }

                }

                // Reached after both the success branch and the abort branch.
                callback.Invoke();

                // Clears the suffix-1 flags so no option stays checked on a later visit, then
                // clears the hot items again.
                if (dataCollection != null)
                {
                    if (dataCollection.Contains("FreqFlow1"))
                        dataCollection["FreqFlow1"].UserValue = false;
                    if (dataCollection.Contains("PulseUnit1"))
                        dataCollection["PulseUnit1"].UserValue = false;
                    if (dataCollection.Contains("UnitPulses1"))
                        dataCollection["UnitPulses1"].UserValue = false;
                    Controller.ClearAllHotItems();
                }

            });
        }

        /// <summary>
        /// Same cancel sequence as the FO3 page: reset IsMethodAborted, remove the current path,
        /// queue CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }

    /// <summary>
    /// Wizard page for the frequency output mode. Enter shows the device's current
    /// FrequencyOutputMode (0 to 5) on six radio buttons. OnNext writes the checked button's number
    /// back to the device.
    /// </summary>
    class ChannelDModePage : MethodPage
    {
        /// <summary>
        /// Set by OnCancel so that a read answer arriving after cancel does not switch the buttons
        /// back to Next and Cancel.
        /// </summary>
        bool IsCancelButtonClicked = false;
        public ChannelDModePage(ILogger logger):base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Sets the buttons first, then starts an asynchronous read of FrequencyOutputMode whose
        /// callback checks the matching radio button.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            // Next is enabled while the read runs. Only the failure path switches to Cancel only;
            // the normal end of the read keeps Next and Cancel.
            Wizard.SetButtonState(MethodPageButtonState.NextAndCancel);

            // With no device, the page keeps Next and Cancel and skips the read.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // A single-item read of FrequencyOutputMode in the controller's session at normal
            // priority.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("FrequencyOutputMode"));
            OperationContext ctx = new OperationContext();
            ctx.Priority = OperationPriority.NormalPriority;
            ctx.SessionID = Controller.SessionID;
            Controller.AsyncIO.ReadAsync(ctx, items, delegate (ReadResponse readResponse)
            {
                // A missing controller, device, response or result for FrequencyOutputMode leaves
                // only Cancel available.
                if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null || readResponse.ResultCollection.Contains("FrequencyOutputMode") == false)
                {
                    Wizard.SetButtonState(MethodPageButtonState.Cancel);
                    return;
                }

                ItemValueResult item = readResponse.ResultCollection["FrequencyOutputMode"];
                // A null result value skips the switch but still reaches the button reset at the
                // end.
                if (item != null && item.Value != null)
                {
                    // These two returns exit before the button reset at the end, leaving the state
                    // set in Enter.
                    var dataCollection = (Controller as WidgetController).BindableItemCollection;
                    if (dataCollection == null)
                        return;
                    var freqOuputMode = dataCollection["FrequencyOutputMode"] as DataItem;
                    if (freqOuputMode == null)
                        return;
                    // Convert.ToUInt16 throws for a value outside 0 to 65535 or for a non-numeric
                    // string.
                    int modeValue = Convert.ToUInt16(item.Value);
                    // Each case clears the five other options and checks its own last. For
                    // example, 3 leaves only Dual180deg checked. A value outside 0 to 5 changes no
                    // button.
                    switch (modeValue)
                    {
                        // The case numbers match the numbers OnNext writes, so a value read here
                        // is written back unchanged if the user keeps it.
                        case 0:
                            //Single Frequency 
                            if (dataCollection.Contains("Quadrature"))
                                SetControlValue("Quadrature", false);
                            if (dataCollection.Contains("Dual0deg"))
                                SetControlValue("Dual0deg", false);
                            if (dataCollection.Contains("Dual180deg"))
                                SetControlValue("Dual180deg", false);
                            if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                SetControlValue("DualwNegative90DegreePhaseShift", false);

                            if (dataCollection.Contains("Single"))
                                SetControlValue("Single", true);
                            break;

                        case 1:
                            //Quadrature
                            if (dataCollection.Contains("Dual0deg"))
                                SetControlValue("Dual0deg", false);
                            if (dataCollection.Contains("Dual180deg"))
                                SetControlValue("Dual180deg", false);
                            if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                SetControlValue("DualwNegative90DegreePhaseShift", false);

                            if (dataCollection.Contains("Single"))
                                SetControlValue("Single", false);

                            if (dataCollection.Contains("Quadrature"))
                                SetControlValue("Quadrature", true);
                            break;
                        case 2:
                            //**Dual 0 Degree
                            if (dataCollection.Contains("Dual180deg"))
                                SetControlValue("Dual180deg", false);
                            if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                SetControlValue("DualwNegative90DegreePhaseShift", false);

                            if (dataCollection.Contains("Single"))
                                SetControlValue("Single", false);

                            if (dataCollection.Contains("Quadrature"))
                                SetControlValue("Quadrature", false);

                            if (dataCollection.Contains("Dual0deg"))
                                SetControlValue("Dual0deg", true);
                            break;
                        case 3:
                            //**Dual 180 degree
                            if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                SetControlValue("DualwPositive90DegreePhaseShift", false);
                            if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                SetControlValue("DualwNegative90DegreePhaseShift", false);

                            if (dataCollection.Contains("Single"))
                                SetControlValue("Single", false);

                            if (dataCollection.Contains("Quadrature"))
                                SetControlValue("Quadrature", false);

                            if (dataCollection.Contains("Dual0deg"))
                                SetControlValue("Dual0deg", false);

                            if (dataCollection.Contains("Dual180deg"))
                                SetControlValue("Dual180deg", true);
                            break;
                        case 4:
                            //**Dual w +90 degree phase shift
                            if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                SetControlValue("DualwNegative90DegreePhaseShift", false);

                            if (dataCollection.Contains("Single"))
                                SetControlValue("Single", false);

                            if (dataCollection.Contains("Quadrature"))
                                SetControlValue("Quadrature", false);

                            if (dataCollection.Contains("Dual0deg"))
                                SetControlValue("Dual0deg", false);

                            if (dataCollection.Contains("Dual180deg"))
                                SetControlValue("Dual180deg", false);

                            if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                SetControlValue("DualwPositive90DegreePhaseShift", true);
                            break;
                        case 5:
                            //**Dual w -90 degree phase shift
                            if (dataCollection.Contains("Single"))
                                SetControlValue("Single", false);

                            if (dataCollection.Contains("Quadrature"))
                                SetControlValue("Quadrature", false);

                            if (dataCollection.Contains("Dual0deg"))
                                SetControlValue("Dual0deg", false);

                            if (dataCollection.Contains("Dual180deg"))
                                SetControlValue("Dual180deg", false);

                            if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                                SetControlValue("DualwPositive90DegreePhaseShift", false);

                            if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                                SetControlValue("DualwNegative90DegreePhaseShift", true);
                            break;
                    }
                }

                // The buttons are restored only while the page has not been cancelled.
                if (IsCancelButtonClicked == false)
                {
                    Wizard.SetButtonState(MethodPageButtonState.NextAndCancel);
                }
            });
        }

        /// <summary>
        /// Sets a radio button's bound item by control name. Names with no control, or whose
        /// control is not a SOLRELIORadioButton, are ignored.
        /// </summary>
        private void SetControlValue(string controlName, bool status)
        {
            var control = Controller.GetControl(controlName);
            if (control == null || !(control is SOLRELIORadioButton))
            {
                return;
            }
            var radioButton = control as SOLRELIORadioButton;
            if (radioButton == null)
            {
                return;
            }
            radioButton.SetDataItemChecked(status);
        }
        /// <summary>
        /// Turns the checked button into a mode number, adds its follow-up path and writes the
        /// number to FrequencyOutputMode.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ChannelDModePage :: OnNext : Verification value is Null");
                return;
            }
            // Stays 0 if no button is checked, so Single's value is written, but no path is added.
            UInt16 modeType = 0;
            var dataCollection = (Controller as WidgetController).BindableItemCollection;
            if (dataCollection == null)
            {
                _Log.Error("ChannelDModePage :: OnNext : DataItemCollection is Null");
                return;
            }
            var freqOuputMode = dataCollection["FrequencyOutputMode"] as DataItem;
            if (freqOuputMode == null)
            {
                _Log.Error("ChannelDModePage :: OnNext : FrequencyOutputMode value is Null");
                return;
            }
            // Tested in this order and the first true one wins. Single gives 0 and Frequency2Flow.
            // Every other mode gives 1 to 5 and FrequencyOutput1Flow. For example, Dual180deg
            // gives 3.
            if (dataCollection.Contains("Single") && Convert.ToBoolean(dataCollection["Single"].UserValue))
            {
                modeType = 0;
                Wizard.AddMethodPath("Frequency2Flow");
            }
            else if (dataCollection.Contains("Quadrature") && Convert.ToBoolean(dataCollection["Quadrature"].UserValue))
            {
                modeType = 1;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("Dual0deg") && Convert.ToBoolean(dataCollection["Dual0deg"].UserValue))
            {
                modeType = 2;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("Dual180deg") && Convert.ToBoolean(dataCollection["Dual180deg"].UserValue))
            {
                modeType = 3;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("DualwPositive90DegreePhaseShift") && Convert.ToBoolean(dataCollection["DualwPositive90DegreePhaseShift"].UserValue))
            {
                modeType = 4;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("DualwNegative90DegreePhaseShift") && Convert.ToBoolean(dataCollection["DualwNegative90DegreePhaseShift"].UserValue))
            {
                modeType = 5;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }

            var writeValue = new ItemValueCollection();
            writeValue.Add(new ItemValue(freqOuputMode.Name, modeType));

            OperationContext context = new OperationContext();
            // This callback has no early return for a missing response: a null response takes the
            // abort branch, and the wizard callback is still invoked.
            Controller.AsyncIO.WriteAsync(context, writeValue, delegate (WriteResponse writeCompleted)
            {
                if (writeCompleted != null && Controller != null && StatusCode.IsGood(writeCompleted.Status))
                {
                    Controller.ClearAllHotItems();
                }
                else
                {
                    // Error messages are shown only for an error status. Any non-good result still
                    // aborts.
                    if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status))
                    {
                        var result = Controller.HandleErrorWarningMessages(writeCompleted);
                        if (result == true)
                        {
                            if (Controller.ParentWindow != null)
                            {
                                var ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(ptr);
                            }
                        }
                    }

                    // The abort removes all pages and queues Process_Abort_Flow.
                    if (Wizard != null)
                    {
                        Leave();
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("Process_Abort_Flow");
                    }

                }

                // Invoked after either outcome, before the six mode flags are cleared.
                callback.Invoke();

                // Unchecks all six mode flags so the next Enter shows only what the device read
                // returns.
                if (dataCollection != null)
                {
                    if (dataCollection.Contains("Single"))
                        dataCollection["Single"].UserValue = false;
                    if (dataCollection.Contains("Quadrature"))
                        dataCollection["Quadrature"].UserValue = false;
                    if (dataCollection.Contains("Dual0deg"))
                        dataCollection["Dual0deg"].UserValue = false;
                    if (dataCollection.Contains("Dual180deg"))
                        dataCollection["Dual180deg"].UserValue = false;
                    if (dataCollection.Contains("DualwPositive90DegreePhaseShift"))
                        dataCollection["DualwPositive90DegreePhaseShift"].UserValue = false;
                    if (dataCollection.Contains("DualwNegative90DegreePhaseShift"))
                        dataCollection["DualwNegative90DegreePhaseShift"].UserValue = false;
                    Controller.ClearAllHotItems();
                }

            });
        }

        /// <summary>
        /// Cancelling here removes all pages, not just the current path, and marks the abort as
        /// custom before queuing CancelFlow.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Checked by the pending read callback in Enter, which then leaves the buttons as they
            // are.
            IsCancelButtonClicked = true;
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
