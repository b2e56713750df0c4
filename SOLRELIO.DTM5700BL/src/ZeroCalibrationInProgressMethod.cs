using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DTM;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// class is used to subscriber values that are got while performing Zero calibration
    /// </summary>
    class ZeroCalibrationInProgressMethod : MethodPage
    {
        /// <summary>
        /// declaring member variables
        /// </summary>
        private System.Timers.Timer _Timer = null;
        /// <summary>
        /// The text block is set on a timer thread and read again on each subscription event, so it
        /// is shared between threads.
        /// </summary>
        private StaticTextBlock _TextControl = null;
        private IDeviceDataSubscription _InProgressSubscription = null;
        private ItemValueResultCollection _Results = null;
        private LoadNextCallback _Callback = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public ZeroCalibrationInProgressMethod(ILogger logger)
            : base(logger)
        {
            // _Log is assigned again here after the base constructor has received the same logger.
            _Log = logger;
        }

        /// <summary>
        /// Method is used to check whether the method path has ended or not and in process
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard != null)
            {
                ReleaseInProgressResources(ref _Timer, OnTimerElapsed, _InProgressSubscription, Controller);
                //store callback delegate to variable
                _Callback = callback;
                // All queued pages are dropped before the completion path is added, so Next after
                // this page always leads only to "CompleteFlow".
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("CompleteFlow");
                _Callback();
            }
        }

        /// <summary>
        /// Method enters the current page
        /// </summary>
        public override void Enter()
        {
            // Next stays enabled while the calibration runs; the result handler narrows this to
            // Previous and Cancel once a failure arrives.
            Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
            // The subscription starts 2000 ms after the page is entered, not at once, so the
            // page's controls exist before they are looked up.
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 2000;
            _Timer.Enabled = true;
            _Timer.Start();
            // The handler is attached after Start; with a 2000 ms interval the first tick cannot
            // fire before this line runs.
            _Timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Method calls when cancel button is clicked
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            ReleaseInProgressResources(ref _Timer, OnTimerElapsed, _InProgressSubscription, Controller);
            // The base handler runs first; the cancel path is then replaced, so Cancel leads to
            // "CancelFlow" rather than an abort.
            base.OnCancel(callback);
            //Overrides the base class API and process when Cancel button is Pressed
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        /// <summary>
        /// Stops the pending timer and the device subscription when an in-progress page is left
        /// (this page, DensityInprogressMethod and FlowDensityInprogressMethod)
        /// </summary>
        internal static void ReleaseInProgressResources(ref System.Timers.Timer pendingTimer, System.Timers.ElapsedEventHandler onTimerElapsed,
            IDeviceDataSubscription subscription, IWidgetController controller)
        {
            System.Timers.Timer timer = pendingTimer;
            pendingTimer = null;
            if (timer != null)
            {
                timer.Elapsed -= onTimerElapsed;
                timer.Stop();
                timer.Dispose();
            }
            // The page keeps its subscription field, because a result event already queued still reads it.
            if (subscription != null)
            {
                subscription.Unsubscribe();
                if (controller != null && controller.Device != null)
                {
                    controller.Device.RemoveSubscription(subscription);
                }
            }
        }

        /// <summary>
        /// called when the timer is elapsed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">time elapsed args</param>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so it is stopped and disposed on the first
            // tick to make the subscription happen only once.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;

            //Controller object is null
            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationInProgressMethod :: OnTimerElapsed : Controller value is NULL.");
                return;
            }

            //retrieving the control
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;

            // The Elapsed event runs on a thread-pool thread, so subscribing is marshalled onto
            // the control's dispatcher thread.
            if (_TextControl == null || _TextControl.Dispatcher.CheckAccess())
            {
                SubscribeWidgetParameters();
            }
            else
            {
                _TextControl.Dispatcher.Invoke(delegate
                {
                    SubscribeWidgetParameters();
                });
            }
        }

        /// <summary>
        /// Method is used to subscribe the device
        /// </summary>
        private void SubscribeWidgetParameters()
        {

            // The text control may be missing; the event handler looks it up again on each event.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("ZeroCalibrationInProgressMethod :: SubscribeWidgetParameters : Verification value is NULL.");
                return;
            }

            // A fresh GUID names each subscription, so entering the page again never reuses an
            // earlier subscription id.
            _InProgressSubscription
                = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            // Events are raised through UIDispatcher, so the handler can set label text and button
            // states directly.
            UIDispatcher _InprogressDispatcher = new UIDispatcher(_InProgressSubscription);

            //add the required items
            _InProgressSubscription.AddItem(new Item("14_CalibrationInProgress"));
            _InProgressSubscription.AddItem(new Item("8_CalibrationFailure"));
            _InProgressSubscription.AddItem(new Item("SensorFailed"));

            _InprogressDispatcher.DeviceSubscriptionEvent += OnInProgressDeviceSubscriptionEvent;
            // Priority and interval are set before the subscription is added to the device and
            // started.
            _InProgressSubscription.PublishingInterval = 1;
            _InProgressSubscription.Priority = 0;

            Controller.Device.AddSubscription(_InProgressSubscription);
            _InProgressSubscription.Subscribe();
        }

        /// <summary>
        /// Method is used to retrieve the current values of the items from subscription 
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">subscription event args</param>
        private void OnInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // The control is looked up again on every event before Controller is null-checked, so
            // a null Controller fails on this line, not at the check below.
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error(
                    "ZeroCalibrationInProgressMethod :: OnInProgressDeviceSubscriptionEvent : Verification value is NULL.");
                return;
            }

            // An event without a response or result collection is only logged; the subscription
            // stays active and waits for the next event.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error(
                    "ZeroCalibrationInProgressMethod :: OnInProgressDeviceSubscriptionEvent : Verification value is NULL.");
                return;
            }
            //status validation
            if (StatusCode.IsGood(eventArgs.Response.Status)
                && eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress")
                && eventArgs.Response.ResultCollection.Contains("8_CalibrationFailure")
                && eventArgs.Response.ResultCollection.Contains("SensorFailed"))
            {

                // The three flags are read in a fixed order: in progress first, then sensor
                // failure, then calibration failure. All three must be present in a good response.
                _Results = eventArgs.Response.ResultCollection;
                if (_Results["14_CalibrationInProgress"].Value != null
                    && Convert.ToBoolean(_Results["14_CalibrationInProgress"].Value))
                {
                    if (_TextControl != null)
                    {
                        // While the calibration is in progress only the label changes; the
                        // subscription keeps running.
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("calibration_progress_label"));
                    }
                }
                else
                {

                    //Checking Device Malfunction
                    if (_Results["SensorFailed"].Value != null
                        && Convert.ToBoolean(_Results["SensorFailed"].Value)
                        && _TextControl != null)
                    {
                        // Sensor failure takes precedence over the calibration failure flag, and
                        // both show the same zero-fail text.
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("mmi_str_zero_fail"));
                        // Each final state unsubscribes and removes the subscription, so no
                        // further events overwrite the result label.
                        _InProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_InProgressSubscription);
                        Wizard.SetButtonState(MethodPageButtonState.PreviousAndCancel);
                    }
                    else
                    {
                        _Log.Debug(
                            "ZeroCalibrationInProgressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get SensorFailed verification Value");
                        //Check for auto-zero calibration fail
                        if (_Results["8_CalibrationFailure"].Value != null
                            && Convert.ToBoolean(_Results["8_CalibrationFailure"].Value)
                            && _TextControl != null)
                        {
                            _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("mmi_str_zero_fail"));
                            _InProgressSubscription.Unsubscribe();
                            Controller.Device.RemoveSubscription(_InProgressSubscription);
                            Wizard.SetButtonState(MethodPageButtonState.PreviousAndCancel);
                        }
                        else
                        {
                            _Log.Debug(
                            "ZeroCalibrationInProgressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure verification Value");
                            //auto zero calibration is successful
                            if (_Results["8_CalibrationFailure"].Value != null
                                && (Convert.ToBoolean(_Results["8_CalibrationFailure"].Value)) == false
                                && _TextControl != null)
                            {
                                // Success is reported only when the failure flag is present and
                                // false; a null flag falls through to the log below and keeps
                                // polling.
                                _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("zero_comp_label"));
                                _InProgressSubscription.Unsubscribe();
                                Controller.Device.RemoveSubscription(_InProgressSubscription);
                                Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
                            }
                            else
                            {
                                _Log.Debug(
                                        "ZeroCalibrationInProgressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure Verification Value");
                            }
                        }
                    }
                }
            }
            else
            {
                _Log.Debug(
                    "ZeroCalibrationInProgressMethod :: OnInProgressDeviceSubscriptionEvent :Failed to get  Verification Value");
            }
        }
    }
}
