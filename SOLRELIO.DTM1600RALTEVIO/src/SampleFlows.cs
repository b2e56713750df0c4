/*
 * Wizard pages for configuring a device and running zero verification and zero calibration, each
 * built on MethodPage and sharing its Controller, Wizard and _Log. The configuration pages write
 * the controller's changed ("hot") items asynchronously when Next is pressed. They then call the
 * wizard's callback to advance, add a follow-on path, or clear the queued pages and switch to
 * "Process_Abort_Flow". The verify-zero and calibration start pages write a start flag, then wait
 * on a System.Timers.Timer and run the callback saved from OnNext on a control's dispatcher
 * thread. Letter radio buttons decide whether the APIPressurePage path is added and which layout
 * the pressure page shows. Each page's OnCancel replaces the current path with "CancelFlow".
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;
using System.Linq;
using System.Windows;
using System.Timers;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM1600RALTEVIO
{
    #region Configuration_Methods
    /// <summary>
    /// Configuration page that commits edited items on Next. A good write clears the hot items and
    /// advances; any other outcome sends the wizard into the abort flow.
    /// </summary>
    internal class EnetrValuePage : MethodPage
    {
        public EnetrValuePage(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            // When Controller or Device is missing, the callback is never called, so the wizard
            // stays on this page and only the log records the problem.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("EnetrValuePage :: OnNext : Verification value is NULL");
                return;
            }
            // Back, Next and Cancel are enabled while the write is pending; each outcome below
            // narrows this to Next and Cancel or replaces the path.
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);

            // The device is written only when the controller reports changed items; otherwise the
            // page advances without any device I/O.
            if (Controller.IsDirty)
            {
                // Write any changed configuration to the device.
                Controller.AsyncIO.WriteHotItemsAsync(DeviceOperationPriority.High, writeCompleted =>
                {
                    // The write completes asynchronously, so the page state is checked again
                    // before it is used.
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("EnetrValuePage :: OnNext : Verification value is NULL");
                        return;
                    }
                   
                    // A null completion falls into the else branch. Because the error-dialog test
                    // also requires a non-null result, a null completion aborts the method without
                    // showing a message.
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("EnetrValuePage :: EnetrValuePage : Write Value Successful");
                        // Proceed
                        Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                        // Clear hot items.
                        Controller.ClearAllHotItems();
                        // Hot items are cleared only after a good write, so a failed write leaves
                        // the edited values pending.
                        callback();
                    }
                    else
                    {
                        // The parent window is brought back to the front only when the error
                        // handler reports that it showed a message.
                        if ((writeCompleted != null)  && (StatusCode.IsError(writeCompleted.Status)) && (Controller.HandleErrorWarningMessages(writeCompleted)))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hwnd);
                            }
                            
                        }
                        // Leave runs before the queued pages are discarded. The abort flag and the
                        // abort path are set before callback, so the wizard advances straight into
                        // Process_Abort_Flow instead of the next configuration page.
                        if (Wizard != null)
                        {
                            // Invoked only if writing/user input validation is unsuccessful. 
                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                       
                    }
                });
            }
            else
            {
                // No changes were made. Proceed
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                callback();
            }
        }
        /// <summary>
        /// Adds nothing to base.Enter.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            // Cancel replaces the current path with the cancel flow rather than marking the method
            // as aborted.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    /// <summary>
    /// Configuration page with the same write-then-advance handling as EnetrValuePage. After a good
    /// write, or when nothing changed, it chooses the next path from the letter radio buttons:
    /// APIPressurePage for any letter, SafePage when none is checked.
    /// </summary>
    internal class ReftempEnetrValuePage : MethodPage
    {
        public ReftempEnetrValuePage(Logger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ReftempEnetrValuePage :: OnNext : Verification value is NULL");
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
            // The letter is captured before the asynchronous write starts, so the path chosen in
            // the write callback reflects the selection at the moment Next was pressed.
            string selectedLetter = GetAPILetterSelection();
            // The method stops without advancing when the PressureCompensation item is missing or
            // has no value; beyond this check the item plays no part here.
            EnumDataItem dataItemApi = Controller.GetItem("PressureCompensation") as EnumDataItem;
            if (dataItemApi == null || dataItemApi.Value == null)
            {
                _Log.Error("ReftempEnetrValuePage :: OnNext : Verification value is null.");
                return;
            }

            // Both branches below apply the same letter test. The only difference is whether the
            // write to the device happens first.
            if (Controller.IsDirty)
            {
                // Write any changed configuration to the device.
                Controller.AsyncIO.WriteHotItemsAsync(DeviceOperationPriority.High, writeCompleted =>
                {
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("ReftempEnetrValuePage :: OnNext : Verification value is NULL");
                        return;
                    }
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("ReftempEnetrValuePage :: OnNext : Write Value Successful");
                        Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                        // Clear hot items.
                        Controller.ClearAllHotItems();
                        // Any of the five letter options sends the flow to the pressure page; with
                        // none selected the helper returns an empty string and the flow goes to
                        // SafePage.
                        if (selectedLetter == "LetterE" || selectedLetter == "LetterA" || selectedLetter == "LetterB" || selectedLetter == "LetterC" || selectedLetter == "LetterD")
                        {
                            if (Wizard == null)
                            {
                                _Log.Error("ReftempEnetrValuePage :: OnNext : Wizard is Null.");
                                return;
                            }
                            Wizard.AddMethodPath("APIPressurePage");
                        }
                        else
                        {
                            // The pressure page is removed so that a path added on an earlier pass
                            // through this page is not visited.
                            Wizard.RemovePage("APIPressurePage");
                            if (Wizard == null)
                            {
                                _Log.Error("ReftempEnetrValuePage :: OnNext : Wizard is Null.");
                                return;
                            }
                            Wizard.AddMethodPath("SafePage");
                        }
                        callback();
                    }
                    else
                    {
                        // The parent window is brought to the front only when the error handler
                        // reports that it handled the result, as on EnetrValuePage.
                        if ((writeCompleted != null) && (StatusCode.IsError(writeCompleted.Status)) && (Controller.HandleErrorWarningMessages(writeCompleted)))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hwnd);
                            }
                        }
                        if (Wizard != null)
                        {
                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }
                       
                    }
                });
            }
            else
            {

                // The letters are tested in a different order than in the write branch, but the
                // set is the same five, so both branches choose the same path for a given
                // selection.
                if (selectedLetter == "LetterA" || selectedLetter == "LetterB" || selectedLetter == "LetterC" || selectedLetter == "LetterD" || selectedLetter == "LetterE")
                {
                    if (Wizard == null)
                    {
                        _Log.Error("ReftempEnetrValuePage :: OnNext : Wizard is Null.");
                        return;
                    }
                    Wizard.AddMethodPath("APIPressurePage");
                }
                else
                {
                    Wizard.RemovePage("APIPressurePage");
                  if (Wizard == null)
                    {
                        _Log.Error("ReftempEnetrValuePage :: OnNext : Wizard is Null.");
                        return;
                    }
                    Wizard.AddMethodPath("SafePage");
                }
                // No changes were made. Proceed
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                callback();
            }
        }
        /// <summary>
        /// Returns the first checked option in the order A to E, or an empty string when none is
        /// checked or Controller is null.
        /// </summary>
        private string GetAPILetterSelection()
        {
            string selectedLetter = String.Empty;
            string[] letters = { "LetterA", "LetterB", "LetterC", "LetterD", "LetterE" };
            foreach (string letter in letters)
            {
                // A control that is missing or is not a SOLRELIORadioButton is skipped. For
                // example, with LetterB absent and LetterC checked, the loop passes over LetterA
                // and LetterB and returns "LetterC".
                if(Controller==null)
                {
                    _Log.Error("ReftempEnetrValuePage :: GetAPILetterSelection : Controller is null");
                    return String.Empty;
                }
                SOLRELIORadioButton radioButton = Controller.GetControl(letter) as SOLRELIORadioButton;
                if(radioButton!=null && radioButton.IsChecked())
                {
                    selectedLetter = letter;
                    break;
                }
            }
            return selectedLetter;
        }
        /// <summary>
        /// Adds nothing to base.Enter.
        /// </summary>
        public override void Enter()
        {            
            base.Enter();
           
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    /// <summary>
    /// Configuration page that shows one of two layouts on Enter, chosen from the letter selection.
    /// It writes edited items on Next with the same handling as EnetrValuePage.
    /// </summary>
    internal class PressureEnetrValuePage : MethodPage
    {
        public PressureEnetrValuePage(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        public override void Enter()
        {            
            base.Enter();
            // If any check fails, neither layout is toggled, so both layouts keep whatever
            // visibility they already had.
            if (Controller == null || Controller.Device == null || Controller.BindableItemCollection == null || Wizard == null)
            {
                _Log.Error("PressureEnetrValuePage :: Enter : Verification value is NULL");
                return;
            }
            // Example: with LetterE checked, the result is "LetterE" and only
            // APIVapourPressureLayout is visible. With LetterB checked, or with nothing checked,
            // only APIPressurePageLayout is visible.
            string selectedLetter = GetAPILetterSelection();
            if (Controller.BindableItemCollection == null)
            {
                _Log.Error("PressureEnetrValuePage :: Enter : Verification value is null.");
                return;
            }
            // Letter E shows the vapour-pressure layout; every other selection, including none,
            // shows the general pressure layout.
            if (selectedLetter == "LetterE")
            {
                HideOrShowControl("APIVapourPressureLayout", true);
                HideOrShowControl("APIPressurePageLayout", false);
            }
            else
            {
                HideOrShowControl("APIVapourPressureLayout", false);
                HideOrShowControl("APIPressurePageLayout", true);
            }

        }
        /// <summary>
        /// The layout chosen on Enter has no effect here; only the controller's dirty state and the
        /// write result decide whether the page advances or aborts.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("PressureEnetrValuePage :: OnNext : Verification value is NULL");
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);

            if (Controller.IsDirty)
            {
                // Write any changed configuration to the device.
                Controller.AsyncIO.WriteHotItemsAsync(DeviceOperationPriority.High, writeCompleted =>
                {
                    // Page state is checked again inside the asynchronous callback because the
                    // page may have changed while the write was pending.
                    if (Controller == null || Controller.Device == null  || Wizard == null)
                    {
                        _Log.Error("PressureEnetrValuePage :: OnNext : Verification value is NULL");
                        return;
                    }
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("PressureEnetrValuePage :: OnNext : Write Value Successful");
                        Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                        // Clear hot items.
                        Controller.ClearAllHotItems();
                        callback();
                    }
                    else
                    {
                        if ((writeCompleted != null) && (StatusCode.IsError(writeCompleted.Status)) && (Controller.HandleErrorWarningMessages(writeCompleted)))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hwnd);
                            }
                        }
                        if(Wizard!=null)
                        {
                            Leave();
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback();
                        }                      
                    }
                });
            }
            else
            {
                // No changes were made. Proceed
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                callback();
            }
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        /// <summary>
        /// Same lookup as on ReftempEnetrValuePage: it returns the first checked option from
        /// LetterA to LetterE, or an empty string when none is checked or Controller is null.
        /// </summary>
        private string GetAPILetterSelection()
        {
            string selectedLetter = String.Empty;
            string[] letters = { "LetterA", "LetterB", "LetterC", "LetterD", "LetterE" };
            foreach (string letter in letters)
            {
                if (Controller == null)
                {
                    _Log.Error("PressureEnetrValuePage :: GetAPILetterSelection : Controller is null");
                    return String.Empty;
                }
                SOLRELIORadioButton radioButton = Controller.GetControl(letter) as SOLRELIORadioButton;
                if (radioButton != null && radioButton.IsChecked())
                {
                    selectedLetter = letter;
                    break;
                }
            }
            return selectedLetter;
        }
        /// <summary>
        /// Only StackLayout controls are toggled; a missing control or one of another type is
        /// skipped silently.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Controller is not checked here; the only caller, Enter, has already returned early
            // when Controller is null.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StackLayout sl = control as StackLayout;
                if (sl != null)
                {
                    sl.Visible = status;
                }
            }
        }
    }
    #endregion Configuration_Methods

    #region Verify_Zero_Methods
    /// <summary>
    /// Verify-zero page. Next writes the start command, and the write callback shows the
    /// verification text and starts a 20 s timer. When the timer fires, the callback saved from
    /// OnNext advances the wizard.
    /// </summary>
    internal class PerformVerifyZeroMethod : MethodPage
    {
        /// <summary>
        /// Created in HandleVisible and set back to null by the elapsed handler. A non-null value
        /// means a wait is in progress, which OnCancel uses to detach and stop it.
        /// </summary>
        private System.Timers.Timer _Timer;
        /// <summary>
        /// Saved in OnNext so that the timer handler, which runs later and outside OnNext, can
        /// advance the wizard.
        /// </summary>
        private LoadNextCallback _Callback;
        /// <summary>
        /// Looked up on the timer tick and used only for its Dispatcher, to run the callback on the
        /// control's UI thread.
        /// </summary>
        private StaticTextBlock _TextControl;

        public PerformVerifyZeroMethod(Logger logger) : base(logger)
        {
            _Log = logger;

        }
        public override void OnNext(LoadNextCallback callback)
        {
            // The callback is stored before any check, so a stale callback from an earlier press
            // can still be held when Controller turns out to be null below.
            _Callback = callback;
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
            ItemValueCollection itemValues = new ItemValueCollection();
            // Writing true to StartZeroVerification triggers the device check; the result is read
            // later by the result page.
            itemValues.Add(new ItemValue("StartZeroVerification", true));
            // When Controller is null, nothing is written and the wizard does not advance.
            if (Controller == null)
            {
                _Log.Error("PerformVerifyZeroMethod :: OnNext : Controller value is NULL.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = DeviceOperationPriority.High }, itemValues, writeResponse =>
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("CalibrationMethods :: OnNext : Verification value is Null");
                    return;
                }
                // A null response is treated as success here, so the page goes on to the waiting
                // display.
                if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    // The handler's result is not used here, and the parent window is not brought
                    // forward, unlike on the configuration pages. The method goes to the abort
                    // flow regardless.
                    Controller.HandleErrorWarningMessages(writeResponse);
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }
                else
                {
                    // On success the page does not call callback here; advancing is left to the
                    // timer started by HandleVisible.
                    HandleVisible();
                }
            });

        }
        /// <summary>
        /// Runs from the write callback after a start command that did not fail. It swaps the
        /// warning text for the verification text and then starts the wait.
        /// </summary>
        void HandleVisible()
        {
            // SetButtonState is called twice in a row; Ready is the last state set before the
            // timer's handler changes it to Back.
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
            Wizard.SetButtonState(MethodPageButtonState.Ready);
            // The warning is hidden and the verification text is shown; if either control is
            // missing, no timer starts and the page never advances by itself.
            var control1 = Controller.GetControl("ChangingConfigWarningLayout");
            if (control1 != null)
            {
                control1.Visible = false;
                var control = Controller.GetControl("ZeroVerification");
                if (control != null)
                {
                    control.Visible = true;
                }
                else
                {
                    _Log.Error("PerformVerifyZeroMethod :: HandleVisible : ZeroVerification value is NULL.");
                    return;
                }
            }
            else
            {
                _Log.Error("PerformVerifyZeroMethod :: HandleVisible :ChangingConfigWarningLayout is NULL.");
                return;
            }
            // The verify-zero page waits 20000 ms (20 s) after the start command before advancing;
            // Back is the only button enabled once it fires.
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 20000;
            _Timer.Enabled = true;
            _Timer.Start();
            // Elapsed is attached after Start; the handler stops and disposes the timer on its
            // first tick, so the page advances once per started timer.
            _Timer.Elapsed += OnTimerElapsed;

        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
        /// is set, which is why the callback is handed to a control's Dispatcher below.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Only Back stays enabled while the result page loads, so the user cannot press Next
            // or Cancel twice during the transition.
            Wizard.SetButtonState(MethodPageButtonState.Back);
            // After the timer is cleared, a later OnCancel sees null and skips detaching a timer
            // that is already disposed.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
            if (Controller == null)
            {
                _Log.Error("PerformVerifyZeroMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            // If the control cannot be found, the callback is never invoked and the page stays
            // where it is with only Back enabled.
            _TextControl = Controller.GetControl("ZeroVerification") as StaticTextBlock;

            if (_TextControl == null)
            {
                _Log.Error("PerformVerifyZeroMethod :: OnTimerElapsed : ZeroVerification value is NULL.");
                return;
            }
            // When CheckAccess is true, the handler is already on the UI thread and calls the
            // callback directly. Otherwise Invoke blocks the timer thread until the callback
            // finishes on the UI thread.
            if (_TextControl.Dispatcher.CheckAccess())
            {
                _Callback();
            }
            else _TextControl.Dispatcher.Invoke(() =>
            {
                _Callback();
            });
        }
        /// <summary>
        /// Detaching the handler before stopping means a timer still counting no longer calls the
        /// stored callback after the cancel path has been set.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (_Timer != null)
            {
                _Timer.Elapsed -= OnTimerElapsed;
                _Timer.Stop();
            }
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    /// <summary>
    /// Result page for zero verification. Enter reads zero_check_result from the device and shows
    /// the matching text; Next only advances.
    /// </summary>
    internal class ZeroVerificationResultMethod : MethodPage
    {
        public ZeroVerificationResultMethod(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// No device I/O happens on Next; the read on Enter is the page's only device access.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            callback();
        }
        public override void Enter()
        {
            base.Enter();
            if (Controller == null)
            {
                _Log.Error("ZeroVerificationResultMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
            ItemCollection itemValues = new ItemCollection();
            itemValues.Add(new Item("zero_check_result"));
            // The read runs asynchronously, so the page is shown first and the result text fills
            // in when the response arrives.
            Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = DeviceOperationPriority.High }, itemValues, readResponse =>
            {
                // If the read fails or the value is missing, only a debug message is written and
                // the page keeps Back, Next and Cancel enabled.
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("zero_check_result") && readResponse.ResultCollection["zero_check_result"].Value != null)
                {
                    // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767
                    // and FormatException for non-numeric strings; either would escape this
                    // callback.
                    int value = System.Convert.ToInt16(readResponse.ResultCollection["zero_check_result"].Value);
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("ZeroVerificationResultMethod :: Enter : Controller value is NULL.");
                        return;
                    }
                    // The enumeration must exist and have at least one child. Otherwise the method
                    // returns with no text shown and Back, Next and Cancel still enabled.
                    EnumerationDefinition enumeration = Controller.Device.GetEnumeration("zero_check_result_enum");
                    if (enumeration == null || enumeration.Children == null || enumeration.Children.Count <= 0)
                    {
                        _Log.Error("ZeroVerificationResultMethod :: Enter : Verification value is NULL.");
                        return;
                    }
                    var control1 = Controller.GetControl("ZeroVerificationResult");
                    if (control1 == null || !(control1 is StaticTextBlock))
                    {
                        _Log.Error("ZeroVerificationResultMethod :: Enter : ZeroVerificationResult value is NULL.");
                        return;
                    }
                    StaticTextBlock control = control1 as StaticTextBlock;
                    if (control == null)
                    {
                        _Log.Error("ZeroVerificationResultMethod :: Enter : Verification value is NULL.");
                        return;
                    }
                    // A missing ResourceProvider skips both the text and the button change,
                    // leaving all three buttons enabled.
                    if (enumeration != null && Controller != null && Controller.ResourceProvider != null)
                    {
                        string strZVRFail = String.Empty;
                        object objZVRFail = Controller.GetObject("ZVRFail");
                        if (objZVRFail != null)
                        {
                            strZVRFail = objZVRFail.ToString();
                        }
                        // ZVRFail is stored as an object, so it is compared through its string
                        // form; a value of "True" shows the after-calibration text and then resets
                        // the flag to false.
                        if (strZVRFail == "True")
                        {
                            control.SetLabelText(Controller.ResourceProvider.GetString("ZeroCheckSucessAfterCal"));
                            // Because the flag is reset here, a later visit to this page shows the
                            // device's own result instead of the after-calibration text.
                            Controller.SetObject("ZVRFail", false);
                        }
                        else
                        {
                            // The raw result is converted with ToInt16 and matched against the
                            // device enumeration; its label is used as a resource key for the text
                            // shown.
                            control.SetLabelText(Controller.ResourceProvider.GetString(enumeration.GetItemMatchingValue(value).Label));
                        }
                        // Only Back is left enabled once a result is shown, so the user cannot go
                        // forward from the result.
                        Wizard.SetButtonState(MethodPageButtonState.Back);
                    }
                }
                else
                {
                    _Log.Debug("ZeroVerificationResultMethod :: Enter : Failed to get verification Value");
                }
            });
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    /// <summary>
    /// Page with no Next handling of its own; Enter defers to the base class, and Cancel switches
    /// to CancelFlow like the other pages.
    /// </summary>
    internal class ProcessAbortPage : MethodPage
    {
        public ProcessAbortPage(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        public override void Enter()
        {
            base.Enter();
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    #endregion Verify_Zero_Methods

    #region Zero_Calibration_Methods
    /// <summary>
    /// Zero-verification input page. It rejects entries that fail their input mask and then writes
    /// edited items. Unlike the configuration pages, a failed write keeps the user here instead of
    /// aborting.
    /// </summary>
    internal class ZeroVerificationUserValuePageMethod : MethodPage
    {

        public ZeroVerificationUserValuePageMethod(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ZeroVerificationUserValuePageMethod :: OnNext : Verification value is NULL.");
                return;
            }
            // Entries that fail their input mask block the write; a warning is shown and the user
            // stays on this page to correct them.
            if (Controller.IsInValidHotItemsExist())
            {
                // The message and title are passed as resource keys with a single OK button and a
                // warning icon; nothing is written and the wizard does not advance.
                Controller.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (Controller.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                // Back is left out of the button state after a mask failure, so only Next (to
                // retry) and Cancel stay available.
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                return;
            }
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);

            // Valid entries that were not changed skip the device write and advance directly.
            if (Controller.IsDirty)
            {
                // Write any changed configuration to the device.
                Controller.AsyncIO.WriteHotItemsAsync(DeviceOperationPriority.High, writeCompleted =>
                {
                    // Page state is checked again inside the asynchronous callback because the
                    // page may have changed while the write was pending.
                    if (Controller == null || Controller.Device == null || Wizard == null)
                    {
                        _Log.Error("ZeroVerificationUserValuePageMethod :: OnNext : Verification value is NULL.");
                        return;
                    }
                    if (writeCompleted != null && StatusCode.IsGood(writeCompleted.Status))
                    {
                        _Log.Info("ZeroVerificationUserValuePageMethod :: OnNext :Write value is Successful");
                        // Proceed
                        Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                        // Clear hot items.
                        Controller.ClearAllHotItems();
                        callback();
                    }
                    else
                    {
                        // A failed write keeps the user on this page with Next and Cancel enabled,
                        // so the write can be retried; callback is not called.
                        Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                        if ((writeCompleted != null) && (StatusCode.IsError(writeCompleted.Status)) && (Controller.HandleErrorWarningMessages(writeCompleted)))
                        {
                            if (Controller.ParentWindow != null)
                            {
                                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hwnd);
                            }
                        }
                    }
                });
            }
            else
            {
                // No changes were made. Proceed
                Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                callback();
            }
        }
        /// <summary>
        /// Back, Next and Cancel are enabled on entry so the user can edit values and press Next.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    /// <summary>
    /// Zero calibration start page. Next writes the auto-zero command; on success it queues
    /// StartPage and starts a 1 s timer whose tick advances the wizard through the callback saved
    /// in OnNext.
    /// </summary>
    internal class ZeroCalibrationStartMethod : MethodPage
    {
        private System.Timers.Timer _Timer;
        /// <summary>
        /// Saved in OnNext so that the timer handler can advance the wizard after the write
        /// callback has returned.
        /// </summary>
        private LoadNextCallback _Callback;
        /// <summary>
        /// Looked up on the timer tick and used only for its Dispatcher, to get the callback onto
        /// the UI thread.
        /// </summary>
        StaticTextBlock _TextControl;
        public ZeroCalibrationStartMethod(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            // As on the verify-zero page, the callback is stored before the Controller check.
            _Callback = callback;
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
            ItemValueCollection itemValues = new ItemValueCollection();
            // Writing true to PerformAutoFlowZero is the command that starts the calibration on
            // the device.
            itemValues.Add(new ItemValue("PerformAutoFlowZero", true));
            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnNext : Controller value is NULL.");
                return;
            }
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = DeviceOperationPriority.High }, itemValues, writeCallback =>
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("CalibrationMethods :: OnNext : Verification value is Null");
                    return;
                }
                // The status code is cast before the check here, whereas the other pages pass the
                // status object directly.
                if (writeCallback != null && StatusCode.IsGood((StatusCode)writeCallback.Status.Code))
                {
                    // The page advances once, through the stored callback, when the timer fires.
                    HandleVisible();
                    // StartPage is added right after the timer starts and before its 1000 ms tick,
                    // so the path is queued by the time the stored callback runs.
                    Wizard.AddMethodPath("StartPage");
                    Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                }
                else
                {
                    // On a failed write the current path is replaced with the abort flow, but the
                    // remaining pages are kept, unlike the write-failure branches on the
                    // configuration pages.
                    Wizard.SetButtonState(MethodPageButtonState.Next | MethodPageButtonState.Cancel);
                    Wizard.IsMethodAborted = false;
                    Wizard.RemoveCurrentMethodPath();
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }
            });
        }
        /// <summary>
        /// Unlike the verify-zero page, no controls are shown or hidden here; only the buttons are
        /// set before the wait starts.
        /// </summary>
        void HandleVisible()
        {
            Wizard.SetButtonState(MethodPageButtonState.Back | MethodPageButtonState.Next | MethodPageButtonState.Cancel);
            // The calibration page advances about 1000 ms (1 s) after the write succeeds, through
            // the same dispatcher hand-off as the verify-zero page.
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 1000;
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += OnTimerElapsed;
        }
        /// <summary>
        /// Unlike the verify-zero handler, this one leaves the button state unchanged. It clears
        /// the timer first, so it advances only once per started timer.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            // If the label is missing, the callback is never called and the wizard stays on this
            // page.
            _TextControl = Controller.GetControl("FlowMustBeZeroLabel") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnNext : FlowMustBeZeroLabel value is NULL.");
                return;
            }
            if (_TextControl.Dispatcher.CheckAccess())
            {
                _Callback();
            }
            else _TextControl.Dispatcher.Invoke(() =>
            {
                _Callback();
            });
        }
        /// <summary>
        /// Detaching the handler and stopping the timer keep a pending wait from advancing the
        /// wizard after CancelFlow is queued.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (_Timer != null)
            {
                _Timer.Elapsed -= OnTimerElapsed;
                _Timer.Stop();
            }
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    /// <summary>
    /// Retry-or-abort page shown around zero calibration. On Next, the Abort radio button decides
    /// whether the method ends in the abort path or the calibration start page runs again.
    /// </summary>
    internal class ZeroCalibrationRetryMethod : MethodPage
    {
        public ZeroCalibrationRetryMethod(Logger logger) : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationStartMethod :: OnNext : Controller value is NULL.");
                return;
            }
            // Only the Abort radio button is read, so any state other than Abort checked counts as
            // a retry.
            IControl control = Controller.GetControl("Abort");
            if (control == null || !(control is SOLRELIORadioButton))
            {
                _Log.Error("ZeroCalibrationRetryMethod :: OnNext : Abort value is NULL.");
                return;
            }
            SOLRELIORadioButton radioButton = control as SOLRELIORadioButton;
            // Any failed lookup returns before callback, leaving the wizard on this page.
            if (radioButton == null || Wizard == null)
            {
                _Log.Error("ZeroCalibrationRetryMethod :: OnNext : radioButton value is NULL.");
                return;
            }
            // Abort clears the remaining pages and switches to the abort path; otherwise the
            // current path is replaced with the start page so the calibration is run again.
            if (radioButton.IsChecked())
            {
                Leave();
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath("ProcessAbort");
            }
            else
            {
                Wizard.IsMethodAborted = false;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("StartPage");

            }
            // Both branches end in the callback, so the wizard moves to whichever path was just
            // queued.
            callback();
        }
        public override void OnCancel(LoadCancelCallback callback)
        {
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
    }
    #endregion Zero_Calibration_Methods
}
