/*
 * Wizard page for the event-trigger setting. On Next it writes any pending hot items, then hides
 * "SetupEventTriggerLayout", shows "ProgressText" and starts a 2-second timer. When the timer
 * elapses, the Next callback saved earlier is run on the text control's dispatcher thread, and
 * that moves the wizard on. A failed write shows the device messages and goes to
 * "Process_Abort_Flow" at once. SetupMethod.EndTick stops each timer and ignores ticks from
 * replaced timers.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using System;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using System.Timers;
namespace SOLRELIO.DTM5700BL
{ 
    /// <summary>
    /// 4.1.12.4	Change Event Triggered Setting
    /// </summary>
    internal class SetupEventTriggerMethod : MethodPage
    {        
        #region Member Variables

        /// <summary>
        /// At most one timer is pending at a time. HandleVisible replaces it, and EndTick resets it
        /// to null once its tick has been handled.
        /// </summary>
        private System.Timers.Timer _Timer;
        /// <summary>
        /// Saved so the timer handler can advance the wizard after the delay.
        /// </summary>
        private LoadNextCallback _Callback;
        /// <summary>
        /// Only its Dispatcher is used, to run the callback on the control's thread.
        /// </summary>
        private StaticTextBlock _TextControl;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Type of ILogger</param>
        public SetupEventTriggerMethod(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Appends the forward path name when ever user clicks the yes button.
        /// </summary>
        /// <param name="callback">method with no parameters that returns Void(doesn't returns nothing)</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Saved before the write starts; a later Next overwrites it, and the timer then
            // invokes the newest callback.
            _Callback = callback;
            // Hot items are the pending edits; when there are none, no write is sent and the
            // progress display starts at once.
            ItemValueCollection hotItem = Controller.GetHotItems();
            if (hotItem != null && hotItem.Count > 0)
            {
                Controller.AsyncIO.WriteHotItemsAsync(OperationPriority.Normal, (writeCallback) =>
                {
                    if (writeCallback == null)
                    {
                        _Log.Error("SetupEventTriggerMethod :: OnNext : writeCallback value is Null");
                        return;
                    }
                    // A failed write aborts at once and invokes the callback directly, not through
                    // the timer.
                    if (StatusCode.IsError(writeCallback.Status))
                    {
                        if (Controller == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
                        {
                            _Log.Error("SetupEventTriggerMethod :: OnNext : Verification value is Null");
                            return;
                        }
                        Controller.HandleErrorWarningMessages(writeCallback);
                        Leave(); 
                        if (Wizard != null)
                        {
                            Wizard.RemoveAllPages();
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("Process_Abort_Flow");
                            callback.Invoke();
                        }
                    }
                    else
                    {
                        //Write is successful
                        HandleVisible();
                    }
                });
            }
            else
            {
                // Also reached when GetHotItems returns null.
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
            // Unlike the printer pages, this clears the aborted flag and removes only the current
            // method path, not all pages, before adding "CancelFlow".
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
            // The second call leaves the combination of AllDisabled and YesEnabled in effect while
            // the progress text is shown.
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled);
            Wizard.SetButtonState(MethodPageButtonState.AllDisabled | MethodPageButtonState.YesEnabled);
            //Check if parent control is not null
            if (Controller == null)
            {
                _Log.Error("SetupEventTriggerMethod :: HandleVisible : Verification is failed.");
                return;
            }
            var control = Controller.GetControl("SetupEventTriggerLayout");
            // If the layout control is missing, the method logs and returns before a timer is
            // created.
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
                _Log.Error("SetupEventTriggerMethod :: HandleVisible : Verification is failed.");
                return;
            }
            // The earlier timer is stopped and released so that only the newest one can advance
            // the page; EndTick also ignores any tick of the old timer that was already in flight.
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
            }
            // Interval is 2000 ms. AutoReset is not changed, but EndTick stops the timer on its
            // first tick, so it acts as a one-shot delay.
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 2000;  // 2000 milliseconds = 2 seconds
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }


        /// <summary>
        /// called to set EventtriggerChange
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //Enable yes button
            Wizard.SetButtonState(MethodPageButtonState.YesEnabled);
            // The Yes button is enabled before this check, so even a tick from a replaced timer
            // changes the button state.
            if (!SetupMethod.EndTick(ref _Timer, sender))
                return;

            //Check if parent control is not null
            if (Controller == null)
            {
                _Log.Error("SetupEventTriggerMethod :: OnTimerElapsed : Controller is Null.");
                return;
            }
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the control's
            // Dispatcher is needed to run the callback on the UI thread.
            _TextControl = Controller.GetControl("ProgressText") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("SetupEventTriggerMethod :: OnTimerElapsed : ProgressText value is Null");
                return;
            }

            // CheckAccess is true only on the dispatcher's thread. Otherwise Invoke runs the
            // callback synchronously, and the timer thread waits until it finishes.
            if (_TextControl.Dispatcher.CheckAccess())
                _Callback.Invoke();
            else
                _TextControl.Dispatcher.Invoke(new System.Action(() => _Callback.Invoke()), null);
        }
        #endregion
    }
}
