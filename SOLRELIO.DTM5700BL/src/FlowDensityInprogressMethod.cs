/*
 * Monitors the flow density calibration started by the previous page and shows its result. Enter
 * disables both buttons and starts a two-second wait. The wait's handler subscribes, on the text
 * block's UI thread, to the functional-check progress, functional-check failure and sensor failure
 * flags. Each event updates the label: progress while the check runs, then failure or completion,
 * at which point the subscription is removed and the Next state is set. Next and Cancel release
 * the timer and subscription through the shared helper before changing the wizard path.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.DTM;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
    internal class FlowDensityInprogressMethod : MethodPage
    {
        /// <summary>
        /// Exists only from Enter until the first tick; the release helper takes it by reference
        /// and can therefore reset it.
        /// </summary>
        private System.Timers.Timer _Timer = null;
         /// <summary>
         /// Looked up again on each subscription event instead of reusing the one found in the
         /// timer handler.
         /// </summary>
         StaticTextBlock _TextControl;
         /// <summary>
         /// Null until the wait has elapsed, in which case the release helper receives null.
         /// </summary>
         IDeviceDataSubscription _InProgressSubscription;
         /// <summary>
         /// Result set of the latest accepted event, used only for the flag reads below.
         /// </summary>
         SOLRELIO.Data.ItemValueResultCollection _Results;
         /// <summary>
         /// Assigned and invoked within OnNext; no other member uses it.
         /// </summary>
         private SOLRELIO.UI.LoadNextCallback _Callback;

        public FlowDensityInprogressMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
                // The release call comes before the path change; passing the timer by reference
                // lets the helper clear the field.
                ZeroCalibrationInProgressMethod.ReleaseInProgressResources(ref _Timer, OnTimerElapsed, _InProgressSubscription, Controller);
                _Callback = callback;
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("CompleteFlow");
                // Next always goes to CompleteFlow; the outcome shown in the label does not change
                // the route.
                _Callback();
        }
        // On click of cancel , this rollback call gets invoked
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
                // Cancel sets the custom-abort flag and replaces only the current path, whereas
                // Next clears every page.
                ZeroCalibrationInProgressMethod.ReleaseInProgressResources(ref _Timer, OnTimerElapsed, _InProgressSubscription, Controller);
                Wizard.IsCustomMethodAbort = true;
                Wizard.RemoveCurrentMethodPath();
                Wizard.AddMethodPath("MethodCompleteFlow");
                callback();
        }

        public override void Enter()
        {
            // Neither button can be pressed until a final result is reported; only the event
            // handler changes the button state again.
            Wizard.SetButtonState(MethodPageButtonState.BothDisabled);
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 2000; // Wait for the 2 seconds before Subscribe
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
        }

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer would otherwise keep repeating, so the first tick stops and disposes it
            // and clears the field for cleanup.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
            if (null == Controller)
            {
                _Log.Error("FlowDensityInprogressMethod() :: OnTimerElapsed : Controller value is NULL.");
                return;
            }
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;
            // Elapsed runs on a thread-pool thread; the subscription is created through the
            // label's dispatcher, and Invoke waits for it to finish.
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
            // With any of these missing no subscription is created and both buttons remain
            // disabled.
            if (null == Controller || null == Controller.Device || null == _TextControl)
            {
                _Log.Error("FlowDensityInprogressMethod :: SubscribeWidgetParameters() : Verification value is NULL.");
                return;
            }
            // Subscribe for all DataItes , if any one of them changes , we will refer Next (NextCallback)
            _InProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            // The handler is attached to the dispatcher wrapper around the subscription rather
            // than to the subscription.
            var dispInProgress = new SOLRELIO.DTM.UIDispatcher(_InProgressSubscription);
            // All three flags must arrive in one response for the handler to act on it.
            _InProgressSubscription.AddItem(new Item("FunctionCheckFailed"));
            _InProgressSubscription.AddItem(new Item("SensorFailed"));
            _InProgressSubscription.AddItem(new Item("FunctionalCheckInProgress"));
            dispInProgress.DeviceSubscriptionEvent += OnInProgressDeviceSubscriptionEvent;
            // Settings are applied before the subscription is registered with the device and
            // started.
            _InProgressSubscription.PublishingInterval = 1;
            _InProgressSubscription.Priority = 0;
            Controller.Device.AddSubscription(_InProgressSubscription);
            _InProgressSubscription.Subscribe();
        }

        private void OnInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // A missing controller, device or wizard drops the event with an error log; the
            // subscription is not removed.
            if (null == Controller || null == Controller.Device || null == Wizard)
            {
                _Log.Error("FlowDensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent : Verification value is NULL.");
                return;
            }
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;

            if (null == eventArgs || null == eventArgs.Response || null == eventArgs.Response.ResultCollection)
            {
                _Log.Error("FlowDensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent : Response value is NULL.");
                return;
            }
            // Only a good status with all three flags present is evaluated; anything else falls to
            // the log at the end.
            if ((StatusCode.IsGood(eventArgs.Response.Status)) && (eventArgs.Response.ResultCollection.Contains("FunctionCheckFailed") && eventArgs.Response.ResultCollection.Contains("FunctionalCheckInProgress") && eventArgs.Response.ResultCollection.Contains("SensorFailed")))
            {
                _Results = eventArgs.Response.ResultCollection;
                // Example: FunctionalCheckInProgress 1 shows the progress label and waits for the
                // next event; 0 moves to the outcome checks. A null value converts to false.
                if (Convert.ToBoolean(_Results["FunctionalCheckInProgress"].Value))
                {
                    if (null != _TextControl)
                    {
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("calibration_progress_label"));
                    }
                    return;
                }
                else //FunctionalCheckInProgress = 0
                {
                    // Sensor failure takes precedence over the functional check failure flag; both
                    // lead to the same failed label.
                    if (Convert.ToBoolean(_Results["SensorFailed"].Value) && null != _TextControl)
                    {
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_Calibrationwasfailed"));
                        // Every final branch removes the subscription so no later event rewrites
                        // the result.
                        _InProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_InProgressSubscription);
                        // Next becomes enabled only if a custom abort was flagged; otherwise it is
                        // set disabled.
                        if (Wizard.IsCustomMethodAbort)
                            Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
                        else
                            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
                        return;
                    }
                    _Log.Debug("FlowDensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get SensorFailed Value");
                    if (Convert.ToBoolean(_Results["FunctionCheckFailed"].Value) && null != _TextControl)
                    {
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("res_Calibrationwasfailed"));
                        _InProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_InProgressSubscription);
                        if (Wizard.IsCustomMethodAbort)
                            Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
                        else
                            Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
                        return;
                    }
                    _Log.Debug("FlowDensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure Value");
                    // Arriving here means FunctionCheckFailed is false or the label is missing;
                    // with a label present this branch always runs and shows the completion label.
                    if (!Convert.ToBoolean(_Results["FunctionCheckFailed"].Value) && null != _TextControl)
                    {
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("dens_cal_complete_LABEL"));
                        
                          _InProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_InProgressSubscription);
                        if(Wizard.IsCustomMethodAbort)
                            Wizard.SetButtonState(MethodPageButtonState.NextEnabled);
                         else
                             Wizard.SetButtonState(MethodPageButtonState.NextDisabled);
                        return;
                    }

                    // Only reached when no label was found: nothing is displayed and the
                    // subscription remains active.
                    _Log.Debug("FlowDensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure Value");
                }
            }
            else
            {
                // A bad status or a result set lacking any flag is skipped until the next interval
                // event.
                _Log.Debug("FlowDensityInprogressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get  Verification Value");
            }
        }
    }
}
