/*
 * Drives a wizard page where the user picks one of six frequency output modes for IO channel B
 * with radio buttons. Enter limits the buttons to Cancel and reads FrequencyOutputMode from the
 * device. It checks the radio button for the returned mode, unchecks the rest, then re-enables the
 * buttons unless Cancel was pressed meanwhile. OnNext maps the first checked button to a mode
 * number from 0 to 5, appends the matching method path and writes that number to
 * FrequencyOutputMode; after the write, all six button items are set back to false. OnCancel sets
 * the flag that the read callback in Enter checks and sends the wizard to CancelFlow.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Course page to select IO Channel - B mode in AO Mapping Method
    /// </summary>
    class IOChannelBModePage : MethodPage
    {
        /// <summary>
        /// Set by OnCancel and read by the FrequencyOutputMode read callback in Enter, which can
        /// finish after Cancel is pressed; while true, that callback leaves the button state alone.
        /// </summary>
        bool IsCancelButtonClicked;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public IOChannelBModePage(ILogger logger)
            : base(logger)
        {
            // Keeps the logger in _Log for the error messages written by OnNext and its write
            // callback.
            _Log = logger;
        }
        /// <summary>
        /// Enter Method of Page
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Disable the next button in until page is loaded 
            // until all data items loaded
            Wizard.SetButtonState(MethodPageButtonState.OnlyCancel);

            // Without a controller or device no read is made, so the buttons are enabled at once
            // and the radio buttons keep whatever state they had.
            if (Controller == null || Controller.Device == null)
            {
                // Enable the buttons here
 
                Wizard.SetButtonState(MethodPageButtonState.Enabled);

                return;
            }

            // Only FrequencyOutputMode is read. The request carries priority 0 and the
            // controller's session ID, and the result arrives in the delegate below.
            ItemCollection outputModeItem = new ItemCollection();

            outputModeItem.Add(new Item("FrequencyOutputMode"));

            Controller.AsyncIO.ReadAsync(new OperationContext{Priority = 0, SessionID = Controller.SessionID },
                outputModeItem, delegate(ReadResponse readResponse)
                {
                    // If the response lacks FrequencyOutputMode, the buttons are enabled and no
                    // radio button is changed.
                    if (Controller == null || Controller.Device == null || readResponse == null || readResponse.ResultCollection == null 
                        || !readResponse.ResultCollection.Contains("FrequencyOutputMode"))
                    {
                      
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);

                        return;

                    }

                    ItemValueResult result = readResponse.ResultCollection["FrequencyOutputMode"];
                    
                    // A null result or value skips the switch but still reaches the button-state
                    // step at the end.
                    if (result != null && result.Value != null)
                    {
                        // Controller must be a WidgetController here, because its bindable item
                        // collection holds the radio button entries that the switch checks.
                        DataItemCollection dataCollection = (Controller as WidgetController).BindableItemCollection;

                        // This return and the one below skip the button-state step at the end, so
                        // the page keeps only Cancel enabled.
                        if (dataCollection == null)
                            return;

                        if (!(dataCollection["FrequencyOutputMode"] is DataItem))
                            return;

                        // Convert.ToUInt16 accepts 0 to 65535 and throws OverflowException outside
                        // that range. Only 0 to 5 have a case, so for example 7 leaves every radio
                        // button as it was, while 3 checks Dual180deg.
                        int value = Convert.ToUInt16(result.Value);

                        // Each case unchecks the other five mode buttons and checks the chosen one
                        // last, so nothing in the case unchecks it afterwards. Buttons absent from
                        // the collection are skipped, and SetControlValue also ignores names
                        // without a radio button control.
                        switch (value)
                        {
                            case 0: // Single Point

                                // Mode 0 leaves only Single checked; Single is the one button that
                                // OnNext sends to Frequency2Flow rather than FrequencyOutput1Flow.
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

                            case 1: // Quadrature

                                // Mode 1 leaves only Quadrature checked, which OnNext turns back
                                // into 1 with FrequencyOutput1Flow.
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

                            case 2: // Split Frequency 0°

                                // Mode 2 leaves only Dual0deg checked, which OnNext writes back as
                                // 2.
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

                            case 3: // Split Frequency 180°

                                // Mode 3 leaves only Dual180deg checked, which OnNext writes back
                                // as 3.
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

                            case 4: // Split Frequency 90° Positive Phase Shift

                                // Mode 4 leaves only DualwPositive90DegreePhaseShift checked,
                                // which OnNext writes back as 4.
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

                            case 5: // Split Frequency 90° Negative Phase Shift

                                // Mode 5 leaves only DualwNegative90DegreePhaseShift checked,
                                // which OnNext writes back as 5.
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

                    // If Cancel was pressed before the read finished, the buttons are not
                    // re-enabled for the cancelled page.
                    if (!IsCancelButtonClicked)
                    {
                        // Enable the buttons here
                        Wizard.SetButtonState(MethodPageButtonState.Enabled);
                    }
                }
            );
        }

         /// <summary>
        /// Set a value to a radio button
        /// </summary>
        /// <param name="controlName">control name to assign</param>
        /// <param name="status">status to set</param>
        void SetControlValue(string controlName, bool status)
        {
            // The control is looked up by name on the controller. A missing control or one that is
            // not a SOLRELIORadioButton is ignored; otherwise SetDataItemChecked applies the state
            // through the button's data item, whose UserValue OnNext later reads.
            IControl control = Controller.GetControl(controlName);

            if (control == null || !(control is SOLRELIORadioButton))
                return;

            SOLRELIORadioButton radioButton = control as SOLRELIORadioButton;

            if (radioButton == null)
                return;

            radioButton.SetDataItemChecked(status);
        }

        /// <summary>
        /// On Next Button Event Handler 
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device nothing is written and the callback is not invoked.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("IOChannelBModePage :: OnNext : Verification value is Null");

                return;
            }

            // Stays 0 when no mode button is checked, so 0 is still written even though no method
            // path is added.
            ushort retValue = 0;

            // Controller must be a WidgetController here; a null collection returns without
            // writing or invoking the callback.
            DataItemCollection dataCollection = (Controller as WidgetController).BindableItemCollection;
            
            if (dataCollection == null)
                return;

            // The FrequencyOutputMode item supplies only the name used for the write; its current
            // value is not read.
            DataItem item = dataCollection["FrequencyOutputMode"] as DataItem;

            if (item == null)
            {
                _Log.Error("IOChannelBModePage :: OnNext : Verification value is Null");

                return;
            }

            // The buttons are tested in a fixed order and the first checked one wins.
            // Convert.ToBoolean turns a null UserValue into false. For example, with Dual0deg
            // checked, retValue becomes 2 and FrequencyOutput1Flow is added. Only Single leads to
            // Frequency2Flow; modes 1 to 5 share FrequencyOutput1Flow and differ only in the value
            // written.
            if (dataCollection.Contains("Single") && Convert.ToBoolean(dataCollection["Single"].UserValue))
            {
                retValue = 0;
                Wizard.AddMethodPath("Frequency2Flow");
            }
            else if (dataCollection != null && dataCollection.Contains("Quadrature") && Convert.ToBoolean(dataCollection["Quadrature"].UserValue))
            {
                retValue = 1;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection.Contains("Dual0deg") && Convert.ToBoolean(dataCollection["Dual0deg"].UserValue))
            {
                retValue = 2;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection != null && dataCollection.Contains("Dual180deg") && Convert.ToBoolean(dataCollection["Dual180deg"].UserValue))
            {
                retValue = 3;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
             else if (dataCollection != null && dataCollection.Contains("DualwPositive90DegreePhaseShift") && Convert.ToBoolean(dataCollection["DualwPositive90DegreePhaseShift"].UserValue))
            {
                retValue = 4;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }
            else if (dataCollection != null && dataCollection.Contains("DualwNegative90DegreePhaseShift") && Convert.ToBoolean(dataCollection["DualwNegative90DegreePhaseShift"].UserValue))
            {
                retValue = 5;
                Wizard.AddMethodPath("FrequencyOutput1Flow");
            }

            // The computed mode number is written as a ushort under the item's name.
            ItemValueCollection coll = new ItemValueCollection();
            coll.Add(new ItemValue(item.Name, retValue));

            Controller.AsyncIO.WriteAsync(
                new OperationContext(),
                coll, delegate(WriteResponse writeCompleted)
                {
                    // A missing response or result collection returns without invoking the
                    // callback and without resetting the button items.
                    if (Controller == null || Controller.Device == null || writeCompleted == null || writeCompleted.ResultCollection == null)
                    {
                        _Log.Error("IOChannelBModePage :: OnNext : Verification value is Null");

                        return;
                    }
                    // On success only the hot items are cleared before the callback runs.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        Controller.ClearAllHotItems();
                    }
                    else
                    {
                        // HandleErrorWarningMessages is consulted only for error statuses; a true
                        // result brings the parent window to the foreground.
                        if (writeCompleted != null && Controller != null && StatusCode.IsError(writeCompleted.Status)
                            && Controller.HandleErrorWarningMessages(writeCompleted))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr pwindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(pwindow);
                            }
                        }
                        // Any status that is not good leaves the page and routes the wizard to
                        // Process_Abort_Flow before the callback runs.
                        if (Wizard != null)
                        {

                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("Process_Abort_Flow");
                        }
                    }
                    // The callback runs on success and failure alike, before the button items are
                    // reset below.
                    callback.Invoke();

                    // dataCollection is the collection captured when OnNext ran. All six button
                    // items are set back to false after the write, and hot items are then cleared
                    // once more.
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
                    
                }
            );

        }

        /// <summary>
        /// On Cancel Button Event Handler 
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Set right after base.OnCancel, so a read still pending from Enter will not re-enable
            // the buttons.
            IsCancelButtonClicked = true;

            // IsCustomMethodAbort is set and every page removed before CancelFlow is added, so the
            // wizard continues only into the cancel flow once the callback runs.
            Wizard.IsCustomMethodAbort = true;

            Wizard.RemoveAllPages();

            Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }
        
    }
}
