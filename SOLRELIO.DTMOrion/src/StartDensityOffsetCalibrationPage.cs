/*
 * Wizard page that starts the density offset calibration on Next and advances only once the device
 * reports that it has finished. A good write of 1 to StartDensityOffsetCal updates the SecPage
 * label and then polls 14_CalibrationInProgress through an interval subscription. The saved Next
 * callback fires from the subscription handler on the first false reading, and a failed write
 * aborts into Process_Abort_Flow. The _CalInProgressSubscription and _Callback fields tie OnNext,
 * the handler and Leave together; Leave tears down the subscription and re-enables the buttons.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using Drawing = System.Drawing;
using DateTime = System.DateTime;

namespace SOLRELIO.DTMOrion
{
    class StartDensityOffsetCalibrationPage : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public StartDensityOffsetCalibrationPage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Created by MonitorCalibrationProgress and stopped either by the handler when calibration
        /// ends or by Leave. It stays null until a start write succeeds.
        /// </summary>
        private IDeviceDataSubscription _CalInProgressSubscription;
        /// <summary>
        /// Holds OnNext's callback so the subscription handler, which runs later, can advance the
        /// wizard.
        /// </summary>
        private LoadNextCallback _Callback;

        /// <summary>
        /// Start the Density Offset Calibration
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // Stored before the write so it is already available when calibration completion is
            // reported.
            this._Callback = callback;
            this.Wizard.SetButtonState(MethodPageButtonState.Disabled);

            ItemValueCollection dataToWrite = new ItemValueCollection();
            dataToWrite.Add(new ItemValue("StartDensityOffsetCal", 1));

            this.Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 },  dataToWrite, new DeviceWriteCallback((writeResponse) =>
            {
                if (this.Controller == null || this.Controller.Device == null)
                {
                    return;
                }
                // A good status alone counts as success here; the result collection is not
                // checked.
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Debug("StartDensityOffsetCalibrationPage :: DensityOffsetCalibrationPage : Write is sucessfull");
                    var secPage = this.Controller.GetControl("SecPage") as StaticTextBlock;
                    if (secPage != null)
                    {
                        // The label is switched to the res_ProgressPage text while the calibration
                        // runs.
                        secPage.SetLabelText(this.Controller.ResourceProvider.GetString("res_ProgressPage"));
                    }
                    // callback is not invoked here; the wizard advances only from
                    // CalInProgress_SubscriptionEvent.
                    MonitorCalibrationProgress();
                }
                else
                {

                    // A null response skips the error message but still takes the abort path
                    // below.
                    if (writeResponse != null)
                    {
                        _Log.Debug("StartDensityOffsetCalibrationPage :: DensityOffsetCalibrationPage : Write is failed");
                        bool writeFailMsgShown = this.Controller.HandleErrorWarningMessages(writeResponse);
                        if (writeFailMsgShown)
                        {
                            if (this.Controller.ParentWindow != null)
                            {
                                IntPtr wnd = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(wnd);
                            }
                        }
                    }
                    if (this.Wizard != null)
                    {
                        this.Wizard.RemoveAllPages();
                        this.Wizard.IsCustomMethodAbort = true;
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        callback.Invoke();
                    }
                }
            }));
        }

        /// <summary>
        /// Invoked when page leaves
        /// </summary>
        public override void Leave()
        {
            base.Leave();
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }
            // The null check covers a Leave that happens before monitoring was ever started.
            if (_CalInProgressSubscription != null)
            {
                _CalInProgressSubscription.Unsubscribe();
                this.Controller.Device.RemoveSubscription(_CalInProgressSubscription);
            }
            // Buttons are set back to Normal on leave, after OnNext disabled them or completion
            // set HideMethodCancelFinish.
            this.Wizard.SetButtonState(MethodPageButtonState.Normal);
        }

        private void MonitorCalibrationProgress()
        {
            // Blocks the calling thread for 2000 ms before the subscription is set up.
            System.Threading.Thread.Sleep(2000);
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }
            // A new GUID string names each subscription, so every start gets its own identifier.
            _CalInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), this.Controller.Device);
            // Events are raised through this UIDispatcher, and the handler is attached to the
            // dispatcher, not to the subscription.
            UIDispatcher uiDispatcher = new UIDispatcher(_CalInProgressSubscription);
            Item signalQualItem = new Item("14_CalibrationInProgress");
            _CalInProgressSubscription.AddItem(signalQualItem);
            uiDispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(CalInProgress_SubscriptionEvent);
            // The subscription publishes at interval 2 with priority 0. It is registered with the
            // device before Subscribe starts it.
            _CalInProgressSubscription.PublishingInterval = 2;
            _CalInProgressSubscription.Priority = 0;
            this.Controller.Device.AddSubscription(_CalInProgressSubscription);
            _CalInProgressSubscription.Subscribe();
        }

        public void CalInProgress_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (this.Controller == null || this.Controller.Device == null)
            {
                return;
            }
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress"))
            {
                // A true reading means the calibration is still running, and the event is ignored.
                // For example, with readings true, true, false, the first two return here and the
                // third one finishes the page.
                bool calbStatus = System.Convert.ToBoolean(eventArgs.Response.ResultCollection["14_CalibrationInProgress"].Value);
                if (calbStatus == true)
                {
                    return;
                }
                _Log.Debug("StartDensityOffsetCalibrationPage :: CalInProgress_SubscriptionEvent : calibration progress" + calbStatus.ToString());
                // On the first false reading, the subscription is stopped and removed so no
                // further events arrive. The finish button state is then set and the saved Next
                // callback advances the wizard.
                _CalInProgressSubscription.Unsubscribe();
                this.Controller.Device.RemoveSubscription(_CalInProgressSubscription);
                this.Wizard.SetButtonState(MethodPageButtonState.HideMethodCancelFinish);
                _Callback.Invoke();
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        public override void Enter()
        {
            base.Enter();
            if (this.Wizard == null)
            {
                return;
            }
            // Entering the page sets the buttons back to Normal whenever a wizard is present.
            this.Wizard.SetButtonState(MethodPageButtonState.Normal);
        }
    }
}
