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
    class ZeroCalibrationInProgressVersion2Method : MethodPage
    {
        /// <summary>
        /// declaring member variables
        /// </summary>
        private System.Timers.Timer _Timer = null;
        /// <summary>
        /// Shared between the timer thread and subscription events, as in the first in-progress
        /// page.
        /// </summary>
        private StaticTextBlock _TextControl = null;
        private IDeviceDataSubscription _InProgressSubscription = null;
        private ItemValueResultCollection _Results = null;
        private LoadNextCallback _Callback = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public ZeroCalibrationInProgressVersion2Method(ILogger logger)
            : base(logger)
        {
            // _Log is assigned again after the base constructor has received the same logger.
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
                //store callback delegate to variable
                _Callback = callback;
                StopInProgressSubscription();
                // All queued pages are cleared first, so Next after this page goes only to
                // "MethodCompletePage".
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("MethodCompletePage");
                _Callback();
            }
        }

        /// <summary>
        /// Method enters the current page
        /// </summary>
        public override void Enter()
        {
            // Next stays enabled during calibration; a failure narrows the buttons to
            // Previous and Cancel.
            Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
            // The subscription is started 2000 ms after entry, so the controls exist before they
            // are looked up.
            _Timer = new System.Timers.Timer();
            _Timer.Interval = 2000;
            _Timer.Enabled = true;
            _Timer.Start();
            _Timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Method calls when cancel button is clicked
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The base handler runs first, then the cancel path replaces the current path.
            StopInProgressSubscription();
            base.OnCancel(callback);
            //Overrides the base class API and process when Cancel button is Pressed
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        /// <summary>
        /// Stops the pending timer and ends the device subscription, if any
        /// </summary>
        private void StopInProgressSubscription()
        {
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
                _Timer = null;
            }
            if (_InProgressSubscription != null && Controller != null && Controller.Device != null)
            {
                _InProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_InProgressSubscription);
            }
            _InProgressSubscription = null;
        }

        /// <summary>
        /// called when the timer is elapsed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">time elapsed args</param>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped and disposed on its first tick, because Timers.Timer repeats by
            // default; this makes it a one-shot.
            if (_Timer == null)
            {
                return;
            }
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;

            //Controller object is null
            if (Controller == null)
            {
                _Log.Error("ZeroCalibrationInProgressVersion2Method :: OnTimerElapsed : Controller value is NULL.");
                return;
            }

            //retrieving the control
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;

            // Elapsed fires on a pool thread, so subscribing runs on the control's dispatcher
            // thread.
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
                _Log.Error("ZeroCalibrationInProgressVersion2Method :: SubscribeWidgetParameters : Verification value is NULL.");
                return;
            }

            // Each subscription is named with a new GUID, so repeated entries never collide.
            _InProgressSubscription
                = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            // UIDispatcher raises subscription events on the UI side, so the handler can update
            // controls.
            UIDispatcher _InprogressDispatcher = new UIDispatcher(_InProgressSubscription);

            //add the required items
            _InProgressSubscription.AddItem(new Item("14_CalibrationInProgress"));
            _InProgressSubscription.AddItem(new Item("8_CalibrationFailure"));
            _InProgressSubscription.AddItem(new Item("SensorFailed"));

            _InprogressDispatcher.DeviceSubscriptionEvent += OnInProgressDeviceSubscriptionEvent;
            _InProgressSubscription.PublishingInterval = 1;
            _InProgressSubscription.Priority = 0;

            // The subscription must be added to the device before Subscribe starts publishing.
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
            // The control is fetched before the Controller null check, so a null Controller throws
            // on this line.
            _TextControl = Controller.GetControl("InProgressControl") as StaticTextBlock;
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error(
                    "ZeroCalibrationInProgressVersion2Method :: OnInProgressDeviceSubscriptionEvent : Verification value is NULL.");
                return;
            }

            // Events missing a response are logged and ignored; polling continues.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error(
                    "ZeroCalibrationInProgressVersion2Method :: OnInProgressDeviceSubscriptionEvent : Verification value is NULL.");
                return;
            }
            //status validation
            if (StatusCode.IsGood(eventArgs.Response.Status)
                && eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress")
                && eventArgs.Response.ResultCollection.Contains("8_CalibrationFailure")
                && eventArgs.Response.ResultCollection.Contains("SensorFailed"))
            {

                // All three items must be present in a good response. The in-progress flag is
                // checked first, then sensor failure, then calibration failure.
                _Results = eventArgs.Response.ResultCollection;
                if (_Results["14_CalibrationInProgress"].Value != null
                    && Convert.ToBoolean(_Results["14_CalibrationInProgress"].Value))
                {
                    if (_TextControl != null)
                    {
                        // This page uses different resource keys from the first in-progress page;
                        // the flag logic is the same.
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("Zero_calibration_progress_label"));
                    }
                }
                else
                {

                    //Checking Device Malfunction
                    if (_Results["SensorFailed"].Value != null
                        && Convert.ToBoolean(_Results["SensorFailed"].Value)
                        && _TextControl != null)
                    {
                        // Sensor failure and calibration failure both show the same text here.
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("method_perform_auto_zero_3_label"));
                        // A final state ends the subscription, so later events cannot change the
                        // shown result.
                        StopInProgressSubscription();
                        Wizard.SetButtonState(MethodPageButtonState.PreviousAndCancel);
                    }
                    else
                    {
                        _Log.Debug(
                            "ZeroCalibrationInProgressVersion2Method :: OnInProgressDeviceSubscriptionEvent :Failed to get SensorFailed verification Value");
                        //Check for auto-zero calibration fail
                        if (_Results["8_CalibrationFailure"].Value != null
                            && Convert.ToBoolean(_Results["8_CalibrationFailure"].Value)
                            && _TextControl != null)
                        {
                            _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("method_perform_auto_zero_3_label"));
                            StopInProgressSubscription();
                            Wizard.SetButtonState(MethodPageButtonState.PreviousAndCancel);
                        }
                        else
                        {
                            _Log.Debug(
                            "ZeroCalibrationInProgressVersion2Method :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure verification Value");
                            //auto zero calibration is successful
                            if (_Results["8_CalibrationFailure"].Value != null
                                && (Convert.ToBoolean(_Results["8_CalibrationFailure"].Value)) == false
                                && _TextControl != null)
                            {
                                // Success needs an explicit false failure flag; a null value keeps
                                // the subscription alive.
                                _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("method_perform_auto_zero_4_label"));
                                StopInProgressSubscription();
                                Wizard.SetButtonState(MethodPageButtonState.PreviousNextAndCancel);
                            }
                            else
                            {
                                _Log.Debug(
                                        "ZeroCalibrationInProgressVersion2Method :: OnInProgressDeviceSubscriptionEvent :Failed to get 8_CalibrationFailure Verification Value");
                            }
                        }
                    }
                }
            }
            else
            {
                _Log.Debug(
                    "ZeroCalibrationInProgressVersion2Method :: OnInProgressDeviceSubscriptionEvent :Failed to get  Verification Value");
            }
        }
    }
}
