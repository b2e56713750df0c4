/*
 * Watches a running density calibration on the device and reports its outcome. Enter disables both
 * buttons and starts a two-second wait; when it fires, the handler moves to the UI thread of the
 * InProgressControl text block and creates an interval subscription to three device flags. Each
 * subscription event refreshes the label while calibration runs; once the in-progress flag drops,
 * it shows failure or success, removes the subscription and sets the Next button state. Next and
 * Cancel both hand the timer, its handler and the subscription to the shared release helper before
 * switching the wizard path.
 */
using System;
using System.Linq;
using System.Text;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    class DensityInprogressMethod : MethodPage
    {
        /// <summary>
        /// Lives only between Enter and the first tick; it is passed by reference to the release
        /// helper, so that helper can reset this field.
        /// </summary>
        private System.Timers.Timer _Timer = null;
        /// <summary>
        /// Fetched again from the controller on every subscription event rather than reused from
        /// the timer handler.
        /// </summary>
        StaticTextBlock _TextControl;
        /// <summary>
        /// Stays null until the timer has fired, so Next or Cancel before then pass null to the
        /// release helper.
        /// </summary>
        IDeviceDataSubscription _InProgressSubscription;
        /// <summary>
        /// Last accepted result set, read only for the flag lookups in the event handler.
        /// </summary>
        ItemValueResultCollection _Results;
        /// <summary>
        /// Set in OnNext and invoked there right away; nothing else reads it.
        /// </summary>
        private SOLRELIO.UI.LoadNextCallback _Callback;

        public DensityInprogressMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
                // Cleanup is requested before the wizard path changes; the timer goes by reference
                // so the helper can clear the field.
                ZeroCalibrationInProgressMethod.ReleaseInProgressResources(ref _Timer, OnTimerElapsed, _InProgressSubscription, Controller);
                _Callback = callback;
                Wizard.RemoveAllPages();
                // Whatever outcome the label showed, Next leads to the completion path; the flags
                // are not read again here.
                Wizard.AddMethodPath("CompleteFlow");
                _Callback();
        }
        
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
                ZeroCalibrationInProgressMethod.ReleaseInProgressResources(ref _Timer, OnTimerElapsed, _InProgressSubscription, Controller);
                // Cancel flags a custom abort and swaps only the current path, rather than
                // clearing all pages as Next does.
                Wizard.IsCustomMethodAbort = true;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("MethodCompleteFlow");
                callback();
        }

        public override void Enter()
        {
            // Both buttons stay disabled until a final result arrives; in this class only the
            // event handler changes the button state again.
            Wizard.SetButtonState(MethodPageButtonState.BothDisabled);
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 2000; // Wait for the 2 seconds before Subscribe
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
        }

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so stopping and disposing it on the first
            // tick makes the wait fire once; nulling the field tells cleanup there is no live
            // timer.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
            if (null == Controller)
            {
                _Log.Error("DensityInprogressMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;
            // The timer fires on a thread-pool thread, so the subscription is set up through the
            // label's dispatcher; Invoke blocks until it has run.
            if (_TextControl.Dispatcher.CheckAccess())
            {
                SubscribeWidgetParameters();
            }
            else
            {
                _TextControl.Dispatcher.Invoke((Action)(() => { SubscribeWidgetParameters(); }));
            }
        }

        private void SubscribeWidgetParameters()
        {
            // If any of the three is missing, no subscription is made and the page keeps both
            // buttons disabled.
            if (null == Controller || null == Controller.Device || null == _TextControl)
            {
                _Log.Error("DensityInprogressMethod :: SubscribeWidgetParameters : Verification value is NULL.");
                return;
            }
           // Subscribe for all DataItes , if any one of them changes , we will refer Next (NextCallback)
           _InProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
           // Events are taken from the dispatcher wrapper built around the subscription, not from
           // the subscription itself.
           var dispInProgress = new SOLRELIO.DTM.UIDispatcher(_InProgressSubscription);
           // The handler needs all three flags in the same response; a response missing any of
           // them is only logged.
           _InProgressSubscription.AddItem(new Item("14_CalibrationInProgress"));
           _InProgressSubscription.AddItem(new Item("8_CalibrationFailure"));
           _InProgressSubscription.AddItem(new Item("SensorFailed"));
           dispInProgress.DeviceSubscriptionEvent += OnInProgressDeviceSubscriptionEvent;
           // Interval and priority are set before the subscription is added to the device and
           // started.
           _InProgressSubscription.PublishingInterval = 1;
           _InProgressSubscription.Priority = 0;
           Controller.Device.AddSubscription(_InProgressSubscription);
           _InProgressSubscription.Subscribe();
        }

        private void OnInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Without a controller, device or wizard the event is dropped with an error log and
            // the subscription stays active.
            if (null == Controller || null == Controller.Device || null == Wizard)
            {
                _Log.Error("DensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent : Verification value is NULL.");
                return;
            }
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;
            if (null == eventArgs || null == eventArgs.Response || null == eventArgs.Response.ResultCollection)
            {
                _Log.Error("DensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent : Response value is NULL.");
                return;
            }
            // A response is acted on only when its status is good and all three flags are present.
            if ((StatusCode.IsGood(eventArgs.Response.Status)) && (eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress") && eventArgs.Response.ResultCollection.Contains("8_CalibrationFailure") && eventArgs.Response.ResultCollection.Contains("SensorFailed")))
            {
                    _Results = eventArgs.Response.ResultCollection;
                    // Example: an in-progress value of 1 refreshes the progress label and keeps
                    // listening; 0 moves on to the outcome checks. A null value converts to false.
                    if (Convert.ToBoolean(_Results["14_CalibrationInProgress"].Value))
                    {
                        if (null != _TextControl)
                        {
                            _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("calibration_progress_label"));
                        }
                        return;
                    }
                    else //14_CalibrationInProgress = 0
                    {
                            // Sensor failure is checked before the calibration failure flag, and
                            // both show the same failed label.
                            if (Convert.ToBoolean(_Results["SensorFailed"].Value) && null != _TextControl)
                            {
                                _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_Calibrationwasfailed"));
                                // Each final branch unsubscribes and removes the subscription, so
                                // later flag changes no longer reach the label.
                                _InProgressSubscription.Unsubscribe();
                                Controller.Device.RemoveSubscription(_InProgressSubscription);
                                // Next is enabled only when a custom abort is flagged; otherwise
                                // it stays disabled.
                                if (Wizard.IsCustomMethodAbort)
                                    Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
                                else
                                    Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
                                return;
                            }
                            _Log.Debug("DensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get SensorFailed Value");
                            if (Convert.ToBoolean(_Results["8_CalibrationFailure"].Value) && null != _TextControl)
                            {
                                // density configuration Failure
                                _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_Calibrationwasfailed"));
                                _InProgressSubscription.Unsubscribe();
                                Controller.Device.RemoveSubscription(_InProgressSubscription);
                                if (Wizard.IsCustomMethodAbort)
                                    Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
                                else
                                    Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
                                return;
                            }
                            _Log.Debug("DensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure Value");
                            // Reaching this test means the failure flag is false or the label is
                            // missing; with a label present this branch always runs and reports
                            // success.
                            if (!Convert.ToBoolean(_Results["8_CalibrationFailure"].Value) && null != _TextControl)
                            {
                                // Density configuration Success
                                _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_Calibrationwassuccessful"));
                                _InProgressSubscription.Unsubscribe();
                                Controller.Device.RemoveSubscription(_InProgressSubscription);
                                if (Wizard.IsCustomMethodAbort)
                                    Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
                                else
                                    Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
                                return;
                            }
                            // Reached only when the label lookup returned null: nothing is shown
                            // and the subscription keeps running.
                            _Log.Debug("DensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure Value");
                    }
            }
            else
            {
                  // A bad status or an incomplete result set is ignored, and the next interval
                  // event is awaited.
                  _Log.Debug("DensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get  Verification Value");
            }
        }
    }
}
