/*
 * Wizard page for the setup parameters, built like SetupEventTriggerMethod. On Next it writes
 * pending hot items. After a good write it checks "FRFMVRecurringTime": a value from 0 to 1000
 * hides "SetupLayout", shows "ProgressText" and advances after a 2-second timer. Any other value
 * clears the pages and goes to "MethodProgressFlow". A failed write goes to "Process_Abort_Flow".
 * Enter disables every button. EndTick, which both setup pages use, stops each timer and tells
 * whether its tick still counts.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using System;
using System.Timers;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// 4.1.12.2	Change Setup Parameters
    /// </summary>
    internal class SetupMethod : MethodPage
    {
        #region Member Variables

        /// <summary>
        /// Same timer, callback and progress-text roles as the fields of SetupEventTriggerMethod.
        /// </summary>
        private System.Timers.Timer _Timer;
        private LoadNextCallback _Callback;
        private StaticTextBlock _TextControl;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Type of ILogger</param>
        public SetupMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Appends the forward path name when ever user clicks the yes button.
        /// </summary>
        /// <param name="callback">method with no parameters that returns Void(doesn't returns nothing)</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // The callback is saved even when the controller check below fails.
            _Callback = callback;
            if (Controller == null)
            {
                _Log.Error("SetupEventTriggerMethod :: OnNext : Controller is Null.");
                return;
            }
            // With no hot items, nothing is written and the recurring-time range is not checked.
            ItemValueCollection hotItem = Controller.GetHotItems();
            if (hotItem != null && hotItem.Count > 0)
            {
                Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, (writeCallback) =>
                {
                    if (writeCallback == null)
                    {
                        _Log.Error("SetupMethod :: OnNext : writeCallback value is Null");
                        return;
                    }
                    // These guards return without invoking the callback, so the wizard does not
                    // advance.
                    if (Controller == null || Wizard == null)
                    {
                        _Log.Error("SetupMethod :: OnNext : Verification value is Null");
                        return;
                    }
                    else
                    {
                        // A failed write aborts at once and invokes the callback directly, without
                        // the timer.
                        if (StatusCode.IsError(writeCallback.Status))
                        {
                            Controller.HandleErrorWarningMessages(writeCallback);
                            Leave(); 
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                        else
                        {
                            //to check Recurring Time
                            DataItem recurTime = Controller.GetItem("FRFMVRecurringTime");
                            // A missing item or value logs and returns, and the buttons stay
                            // disabled because no path is chosen.
                            if (recurTime == null || recurTime.Value==null)
                            {
                                _Log.Error("SetupMethod :: OnNext : FRFMVRecurringTime value is Null");
                                return;
                            }
                            // Convert.ToInt16 throws OverflowException for numbers outside
                            // -32768..32767, so such values never reach the range test.
                            Int16 recurTimeValue = global::System.Convert.ToInt16(recurTime.Value);
                            // Both conditions together accept 0 through 1000. For example, 500
                            // shows the progress text and advances after 2 seconds, while 1001 or
                            // -5 go to "MethodProgressFlow".
                            if (recurTimeValue == 0 || (recurTimeValue >= 1 && recurTimeValue <= 1000))
                                HandleVisible();
                            else
                            {
                                if (Wizard != null)
                                {
                                    // An out-of-range value leaves the page, sets the abort flag
                                    // and moves on at once, without showing the progress text.
                                    Leave();   
                                    Wizard.RemoveAllPages();
                                    Wizard.IsCustomMethodAbort = true;
                                    Wizard.AddMethodPath("MethodProgressFlow");
                                    callback.Invoke();
                                }
                            }
                        }
                    }
                });
            }
            else
            {
                HandleVisible();
            }
        }

        /// <summary>
        /// Overriding  the OnCancel method
        /// </summary>
        /// <param name="callback">Type of LoadCancelCallback delegate</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            //To rollback the changes in UI
            base.OnCancel(callback);
            // Same cancel sequence as SetupEventTriggerMethod: the aborted flag is cleared and
            // only the current path is replaced with "CancelFlow".
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        /// <summary>
        /// Including the presentation elements
        /// </summary>
        private void HandleVisible()
        {
            // This repeats the check from OnNext because HandleVisible is also called from the
            // write lambda.
            if(Controller == null || Wizard == null)
            {
                _Log.Error("SetupEventTriggerMethod :: OnNext : Controller is Null.");
                return;
            }    
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled | MethodPageButtonState.YesEnabled);
           

            // If the layout control is missing, no timer starts and the page does not advance by
            // itself.
            var control = Controller.GetControl("SetupLayout");
            if (control != null)
            {
                control.Visible = false;
                var progressTextControl = Controller.GetControl("ProgressText");
                if (progressTextControl != null)
                {
                    progressTextControl.Visible = true;
                }
            }
            else
            {
                _Log.Error("SetupMethod :: HandleVisible : Verification is failed.");
                return;
            }
            // Replacing the timer makes sure that only the newest timer can invoke the saved
            // callback.
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
            }
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 2000;  // 2000 milliseconds = 2 seconds
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }


        /// <summary>
        /// Stops and releases the timer that ticked, and clears the page's pending timer. Returns
        /// false for a tick of a timer the page has already replaced (this page and
        /// SetupEventTriggerMethod).
        /// </summary>
        internal static bool EndTick(ref System.Timers.Timer pendingTimer, object sender)
        {
            // A sender that is not a Timer is not stopped, and the comparison below then fails
            // unless pendingTimer is null.
            var timer = sender as System.Timers.Timer;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
            // The comparison is by reference. Example: timer A is replaced by B. When A ticks, A
            // is released, pendingTimer is still B, and the result is false. When B ticks, B is
            // released, pendingTimer becomes null, and the result is true.
            if (pendingTimer != timer)
                return false;
            pendingTimer = null;
            return true;
        }

        /// <summary>
        /// called to set set up
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //Enable yes button
            Wizard.SetButtonState(MethodPageButtonState.YesEnabled);
            // A tick from a replaced timer ends here, after it has enabled Yes, so the saved
            // callback runs only once for each started timer.
            if (!EndTick(ref _Timer, sender))
                return;
            _TextControl = Controller.GetControl("ProgressText") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("SetupMethod :: OnTimerElapsed : ProgressText value is Null");
                return;
            }

            // The callback always runs on the ProgressText control's dispatcher thread; from the
            // timer thread, Invoke blocks until it finishes.
            if (_TextControl.Dispatcher.CheckAccess())
                _Callback.Invoke();
            else
                _TextControl.Dispatcher.Invoke(new System.Action(() => _Callback.Invoke()), null);



        }



        #endregion

        /// <summary>
        /// After base setup, every button is disabled when the page opens.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
        }
    }
}
