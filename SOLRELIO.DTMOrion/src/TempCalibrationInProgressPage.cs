namespace SOLRELIO.DTMOrion
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Method Page to know calibration in progress.
    /// </summary>
    internal class TempCalibrationInProgressPage : MethodPage
    {
        /// <summary>
        /// Subscription to know the Calibration in Progress
        /// </summary>
        private IDeviceDataSubscription _CalInProgressDataSubscription;

        /// <summary>
        /// Initializes a new instance of the TempCalibrationInProgressPage class.
        /// </summary>
        /// <param name="logger">logger reference</param>
        public TempCalibrationInProgressPage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Invoked when the method page is entered
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Set the Display Text to Calibration in Progress
            StaticTextBlock ControlDisplay = Controller.GetControl("CalibrationStatus") as StaticTextBlock;
            if (ControlDisplay != null)
            {
                ControlDisplay.SetLabelText(Controller.ResourceProvider.GetString("res_calinprogress"));
            }

            Wizard.SetButtonState(MethodPageButtonState.Cancel);
            // The second call replaces the first, so both Cancel and Back are enabled while Next
            // stays off until the calibration ends.
            Wizard.SetButtonState(MethodPageButtonState.Cancel | MethodPageButtonState.Back);

            // Polling starts after the buttons are set, so a fast completion can still turn Next
            // on.
            this.MonitorCalibrationInProgress();
        }

        /// <summary>
        /// Monitor the Calibration is in Progress.
        /// </summary>
        private void MonitorCalibrationInProgress()
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Creating the Dataintervals Subscription object
            _CalInProgressDataSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            // The dispatcher raises subscription events on the UI thread, so the handler can
            // update controls directly.
            UIDispatcher DataDispatcher = new UIDispatcher(_CalInProgressDataSubscription);
            _CalInProgressDataSubscription.AddItem(new Item("14_CalibrationInProgress"));
            DataDispatcher.DeviceSubscriptionEvent += this.CalibrationProgress_SubscriptionEvent;

            // Enable Subscription and start the subscribing
            _CalInProgressDataSubscription.PublishingInterval = 2;
            _CalInProgressDataSubscription.Priority = OperationPriority.Normal;
            // The subscription is registered with the device before it is started.
            Controller.Device.AddSubscription(_CalInProgressDataSubscription);
            _CalInProgressDataSubscription.Subscribe();
        }

        /// <summary>
        /// Read the CalibrationProgress
        /// </summary>
        /// <param name="sender">Requesting Device</param>
        /// <param name="eventArgs">Response from Device</param>
        public void CalibrationProgress_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

             // When the EventArgs is null, respond is null or responce.ResultCollection is null then return.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }

            // When the EventArgs is not null then Convert it to boolean.
            if (eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress"))
            {
                bool CalInProgress = Convert.ToBoolean(eventArgs.Response.ResultCollection["14_CalibrationInProgress"].Value);
                _Log.Debug("TempCalibrationInProgressPage :: CalibrationProgress_SubscriptionEvent : calibration progress " + CalInProgress.ToString());
                if (!CalInProgress)
                {
                    // Polling stops at the first false value, so Next is enabled only once.
                    _CalInProgressDataSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_CalInProgressDataSubscription);
                                      
                    // Set display to Calibration Completed
                    StaticTextBlock ControlDisplay = Controller.GetControl("CalibrationStatus") as StaticTextBlock;
                    if (ControlDisplay != null)
                    {
                        ControlDisplay.SetLabelText(Controller.ResourceProvider.GetString("res_calcompleted"));
                    }

                    Wizard.SetButtonState(MethodPageButtonState.Next);
                }
            }
        }

        /// <summary>
        /// Reset the Subscription and other events when leaving the Page.
        /// </summary>
        public override void Leave()
        {
            // Reset the subscription booleans and remove them on exit
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            base.Leave();
            // The subscription may already have been removed when calibration finished, so
            // Unsubscribe and RemoveSubscription can run a second time here.
            if (_CalInProgressDataSubscription != null)
            {
                _CalInProgressDataSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_CalInProgressDataSubscription);
            }
        }
    }
}
