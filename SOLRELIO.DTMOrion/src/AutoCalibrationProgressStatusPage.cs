/*
 * Watches a device flag while an automatic calibration runs, then routes the wizard by the
 * calibration result. Enter disables the buttons and subscribes to the "14_CalibrationInProgress"
 * item at a 2 s interval. Each event goes through CalInProgress_SubscriptionEvent, which ignores
 * the first event and any other event within 5 s of it. Once the flag reads false, it drops the
 * subscription and calls HandleCalibrationResultPage. That method reads four status items
 * asynchronously and either shows success and enables Next, or writes the raised alerts into the
 * page and swaps the wizard's pages for the calibration failed flow.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;

namespace SOLRELIO.DTMOrion
{
    class AutoCalibrationProgressStatusPage : MethodPage
    {
        /// <summary>
        /// Created in MonitorCalibrationProgress and stopped either when the flag turns false or in
        /// Leave. It stays null if Enter ran without a controller or device.
        /// </summary>
        private IDeviceDataSubscription _CalInProgressSubscription = null;
        /// <summary>
        /// Marks the first subscription event, which starts the time the device is given to raise the flag.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// Set from UtcNow on the first subscription event, and each later event is measured
        /// against it for the 5000 ms window. Using UtcNow means a daylight-saving change cannot
        /// skew the difference.
        /// </summary>
        private System.DateTime _firstEventTime;

        public AutoCalibrationProgressStatusPage(ILogger logger) : base(logger)
        {
            System.Diagnostics.Debug.WriteLine("AutoCalibrationProgressStatusPage");
        }

        public override void Enter()
        {
            base.Enter();
            // Next stays disabled until HandleCalibrationResultPage or Leave enables it again.
            Wizard.SetButtonState(MethodPageButtonState.Disable);
            Wizard.SetButtonState(MethodPageButtonState.Cancel);
            MonitorCalibrationProgress(); //start monitoring the r_CalInProgress flag
        }

        public override void Leave()
        {
            base.Leave();
            // Without a controller or device there is nothing to unsubscribe from, and the button
            // state is also left unchanged on this path.
            if (Controller == null || Controller.Device == null)
                return;

            // The field is not cleared when the event handler removes the subscription, so after a
            // false flag these two calls are made a second time here.
            if (_CalInProgressSubscription != null)
            {
                _CalInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_CalInProgressSubscription);
            }

            Wizard.SetButtonState(
                MethodPageButtonState.Enable); ////Enable the next button after Calibration is Completed and to move further
        }

        #region -> "Monitoring CalInProgress and Calibration Results"

        /// <summary>
        /// Builds an interval subscription with a fresh GUID name on the current device, watching
        /// only the calibration-in-progress item. The handler is attached to the UIDispatcher
        /// wrapping the subscription, not to the subscription itself.
        /// </summary>
        private void MonitorCalibrationProgress()
        {
            if (Controller == null || Controller.Device == null)
                return;

            _CalInProgressSubscription = new DeviceDataIntervalSubscription(System.Guid.NewGuid().ToString(),
                Controller.Device);
            UIDispatcher uiDispatcher = new UIDispatcher(_CalInProgressSubscription);

            _CalInProgressSubscription.AddItem(new Item("14_CalibrationInProgress"));
            uiDispatcher.DeviceSubscriptionEvent += CalInProgress_SubscriptionEvent;
            _CalInProgressSubscription.PublishingInterval = 2; //checking in every 2 secs
            _CalInProgressSubscription.Priority = 0;
            // The subscription is registered with the device before Subscribe is called. Leave and
            // the handler undo both steps, first with Unsubscribe and then with
            // RemoveSubscription.
            Controller.Device.AddSubscription(_CalInProgressSubscription);
            _CalInProgressSubscription.Subscribe();
        }

        /// <summary>
        /// Suppose events arrive at about t=0, 2, 4 and 6 s. The first one only stores the time.
        /// The events at t=2 and t=4 fall inside the 5000 ms window and are ignored. The event near
        /// t=6 is the first whose flag value is acted on.
        /// </summary>
        public void CalInProgress_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (_isFirst)
            {
                _isFirst = false;
                // Events in the first 5 s are skipped without blocking, so an early read of
                // the flag is not taken as the calibration having finished.
                _firstEventTime = System.DateTime.UtcNow;
                return;
            }

            if ((System.DateTime.UtcNow - _firstEventTime).TotalMilliseconds < 5000)
                return;

            if (Controller == null || Controller.Device == null)
                return;

            //update the class properties with the incoming values from device
            if (eventArgs == null || eventArgs.Response == null ||
                eventArgs.Response.ResultCollection == null)
                return;

            // A response that lacks the item is ignored, and the subscription keeps running until
            // a later event carries it.
            if (eventArgs.Response.ResultCollection.Contains(
                "14_CalibrationInProgress"))
            {
                // Convert.ToBoolean gives false for a null value, which ends the monitoring. It
                // throws on a string other than True or False.
                bool calInProgress =
                    System.Convert.ToBoolean(eventArgs.Response
                        .ResultCollection["14_CalibrationInProgress"].Value);
                // False here means the calibration has ended, not that it failed.
                if (!calInProgress)
                {
                    _Log.Debug("AutoCalibrationProgressStatusPage :: CalInProgress_SubscriptionEvent : 14_CalibrationInProgress" +
                               calInProgress);
                    _CalInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_CalInProgressSubscription);
                    //moving to the calibration successfull page
                    HandleCalibrationResultPage();
                }
            }
        }

        /// <summary>
        /// Reads the failure flag and three zero-condition flags in one asynchronous read at
        /// priority 1. The callback has three outcomes: the failure flag is true, the failure flag
        /// is false, or the response is null, not good, or missing the failure flag.
        /// </summary>
        private void HandleCalibrationResultPage()
        {
            ItemCollection items = new ItemCollection();
            items.Add(new Item("StatusCalibrationFailure"));
            items.Add(new Item("StatusZeroTooLow"));
            items.Add(new Item("StatusZeroTooHigh"));
            items.Add(new Item("StatusZeroTooNoisy"));

            IAsyncIO asyncIO = Controller.AsyncIO;
            OperationContext opContext = new OperationContext();
            opContext.Priority = 1;
            asyncIO.ReadAsync(opContext, items, new Client.DeviceReadCallback((Client.ReadResponse readResponse) =>
            {
                if (Controller == null || Controller.Device == null)
                    return;
                _Log.Debug(
                    "AutoCalibrationProgressStatusPage :: HandleCalibrationResultPage : Reading calibration.");
                // A bad or empty read is logged and routed to the calibration failed flow.
                if (readResponse != null && StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("StatusCalibrationFailure") &&
                    readResponse.ResultCollection["StatusCalibrationFailure"].Value != null)
                {
                    _Log.Debug(
                        "AutoCalibrationProgressStatusPage :: HandleCalibrationResultPage : calibration Failed.");
                    bool caliFailedFlag =
                        System.Convert.ToBoolean(readResponse.ResultCollection[
                            "StatusCalibrationFailure"].Value);
                    // When the failure flag is true, each zero flag that is present, non-null and
                    // true adds its alert text as its own line. For example, if too low and too
                    // noisy are set, the message is the Alert11 text and the Alert13 text on two
                    // lines. If none is set, the message is empty.
                    if (caliFailedFlag)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        if (readResponse.ResultCollection.Contains("StatusZeroTooLow") &&
                            readResponse.ResultCollection["StatusZeroTooLow"].Value != null)
                        {
                            bool flagset = System.Convert.ToBoolean(
                                readResponse.ResultCollection["StatusZeroTooLow"].Value);
                            if (flagset)
                            {
                                sb.AppendLine(Controller.ResourceProvider.GetString("Alert11"));
                            }
                        }

                        if (readResponse.ResultCollection.Contains("StatusZeroTooHigh") &&
                            readResponse.ResultCollection["StatusZeroTooHigh"].Value != null)
                        {
                            bool flagset = System.Convert.ToBoolean(
                                readResponse.ResultCollection["StatusZeroTooHigh"].Value);
                            if (flagset)
                            {
                                sb.AppendLine(Controller.ResourceProvider.GetString("Alert12"));
                            }
                        }

                        if (readResponse.ResultCollection.Contains("StatusZeroTooNoisy") &&
                            readResponse.ResultCollection["StatusZeroTooNoisy"].Value != null)
                        {
                            bool flagset = System.Convert.ToBoolean(
                                readResponse.ResultCollection["StatusZeroTooNoisy"].Value);
                            if (flagset)
                            {
                                sb.AppendLine(Controller.ResourceProvider.GetString("Alert13"));
                            }
                        }

                        // Both controls are looked up by name and skipped if missing. The message
                        // label gets the alert lines and the status layout is collapsed.
                        StaticTextBlock progressTextBlock =
                            Controller.GetControl("ProgressMessage") as StaticTextBlock;
                        progressTextBlock?.SetLabelText(sb.ToString());

                        StackLayout layoutElemt = Controller.GetControl("LayoutStatus") as StackLayout;
                        if (layoutElemt != null)
                            layoutElemt.Visibility = Visibility.Collapsed;

                        if (Wizard != null)
                        {
                            // RemoveAllPages clears the wizard's pages before the failed path is
                            // added. Next is then enabled so the user can continue into that path.
                            Wizard.RemoveAllPages();
                            //addCalibrationFailedFlow
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.AddMethodPath("CalibrationFailedFlow");
                            Wizard.SetButtonState(MethodPageButtonState.Enable);
                        }
                    }
                    else
                    {
                        // A false failure flag counts as success, and the zero flags are not
                        // consulted on this path.
                        _Log.Debug(
                            "AutoCalibrationProgressStatusPage :: HandleCalibrationResultPage : Calibration is Successful.");
                        StaticTextBlock progressTextBlock =
                            Controller.GetControl("ProgressMessage") as StaticTextBlock;
                        progressTextBlock?.SetLabelText(Controller.ResourceProvider.GetString(
                            "res_AutoZeroComplete")); //Calibration is Successful.
                        Wizard.SetButtonState(
                            MethodPageButtonState.Enable); //Enable the next button copmlt the calibration and move to next page
                    }
                }
                else
                {
                    // Takes the same failed route as a true failure flag, but without alert text
                    // and without collapsing the status layout.
                    _Log.Debug(
                        "AutoCalibrationProgressStatusPage :: HandleCalibrationResultPage : Calibration result could not be read.");
                    if (Wizard != null)
                    {
                        Wizard.RemoveAllPages();
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.AddMethodPath("CalibrationFailedFlow");
                        Wizard.SetButtonState(MethodPageButtonState.Enable);
                    }
                }
            }));
        }

        #endregion -> "Monitoring CalInProgress and Calibration Results"

        /// <summary>
        /// Only the wizard path is changed here; the subscription is stopped in Leave.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            Wizard.RemoveAllPages();
            Wizard.IsCustomMethodAbort = true;
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
    }
}
