/*
 * Starts a device calibration when the user presses Next, and holds the wizard on this page until
 * the device reports that the calibration has finished. OnNext stores the Next callback and writes
 * the start item. A good write changes the label to a progress text and calls
 * MonitorCalibrationInProgress. That method subscribes to the in-progress flag and routes each
 * event through a UI dispatcher to CalibrationProgress_SubscriptionEvent, which is the only place
 * the stored callback is invoked. A failed write either shows a failure text on the page or
 * replaces the queued pages with the abort flow. OnCancel removes any live subscription before
 * switching to the cancel flow.
 */
#region Using Directives
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using System.Threading;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

#endregion
namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Starts the viscosity scaling calibration, then polls the in-progress flag before moving on.
    /// </summary>
    class StartViscosityCalibrationPage : MethodPage
    {
        #region Fields
        /// <summary>
        /// Assigned a new subscription on every good start write. Only OnCancel sets it back to
        /// null; the event handler unsubscribes it and removes it from the device but leaves the
        /// field set.
        /// </summary>
        private IDeviceDataSubscription _CalInProgressSubscription;
        /// <summary>
        /// Kept so the subscription event can continue the wizard, because Next does not finish
        /// until the flag is seen clear.
        /// </summary>
        private LoadNextCallback _Callback;
        #endregion
        #region Constructor
        public StartViscosityCalibrationPage(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region MethodPage Members
        public override void OnNext(LoadNextCallback callback)
        {
           // Returning here leaves callback uncalled, so the wizard does not advance from this
           // page.
           if (Controller == null || Controller.Device == null)
            {
                return;
            }
            _Callback = callback;           
            ItemValueCollection itemValCol = new ItemValueCollection();           
            // Writing 1 to this item starts the calibration on the device.
            itemValCol.Add(new ItemValue("StartViscosityScalingCalibration", 1));
            _Log.Debug("StartViscosityCalibrationPage :: BeginVisSclPage: Start the Calibration..");

            var operation = Controller.AsyncIO.WriteAsync(
                                                        new OperationContext() { Priority = 0 },
                                                        itemValCol,
                                                        writeResponse =>
                                                        {
                                                            // A missing controller or resource provider ends the
                                                            // write callback without doing anything, so this
                                                            // Next never completes.
                                                            if (Controller == null || Controller.ResourceProvider == null)
                                                            {
                                                                return;
                                                            }
                                                            // A null response counts as neither good nor error,
                                                            // so it skips both branches and goes straight to the
                                                            // abort path below.
                                                            if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                                                            {
                                                                _Log.Debug("StartViscosityCalibrationPage :: BeginVisSclPage : Viscosity Calibration, Write successfull for StartViscosityScalingCalibration");

                                                                StaticTextBlock clickBeginLbl = Controller.GetControl("Clickbegin") as StaticTextBlock;
                                                                if (clickBeginLbl != null)
                                                                {
                                                                    clickBeginLbl.SetLabelText(Controller.ResourceProvider.GetString("res_ProgressPage"));
                                                                }
                                                                // Polling starts only after a good write. The
                                                                // callback is held back until the subscription
                                                                // reads the flag clear.
                                                                MonitorCalibrationInProgress();
                                                                return;
                                                            }

                                                            else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                                                            {
                                                                // The parent window's handle is looked up and the
                                                                // window brought to the foreground only when
                                                                // HandleErrorWarningMessages returns true.
                                                                if (Controller.HandleErrorWarningMessages(writeResponse))
                                                                {
                                                                    if (Controller.ParentWindow != null)
                                                                    {
                                                                        IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                                                        DTMPopupWindow.SetForegroundWindow(hwnd);
                                                                    }
                                                                }

                                                                // When the label exists, the failure is shown on
                                                                // this page and the wizard is not aborted. The abort
                                                                // path below runs only without the label, or when
                                                                // the status is neither good nor error.
                                                                StaticTextBlock clickBeginLbl = Controller.GetControl("Clickbegin") as StaticTextBlock;
                                                                if (clickBeginLbl != null)
                                                                {
                                                                    clickBeginLbl.SetLabelText(Controller.ResourceProvider.GetString("CalibrationFailure"));
                                                                    _Log.Debug("StartViscosityCalibrationPage :: BeginVisSclPage : Viscosity Calibration, Write failed for StartViscosityScalingCalibration");
                                                                    // This return skips both the abort path and
                                                                    // callback, so Next stays unfinished while the
                                                                    // failure text is shown.
                                                                    return;
                                                                }
                                                            }

                                                            // With no wizard, nothing is queued and callback is
                                                            // not called.
                                                            if (Wizard != null)
                                                            {
                                                                Wizard.RemoveAllPages();
                                                                Wizard.IsCustomMethodAbort = true;
                                                                Wizard.AddMethodPath("Process_Abort_Flow");
                                                                // This is the callback parameter, not _Callback. It
                                                                // advances the wizard into the abort flow that was
                                                                // just queued.
                                                                callback();
                                                            }
                                                        });
        }

        /// <summary>
        /// Called only from the good-write branch of OnNext. Each call builds a subscription named
        /// with a fresh GUID and overwrites _CalInProgressSubscription.
        /// </summary>
        private void MonitorCalibrationInProgress()
        {
            // This blocks the calling thread for 2 s before polling starts. That is the write
            // callback's thread, which may be the UI thread.
            Thread.Sleep(2000);
            // The controller or device may be gone after the sleep. In that case no subscription
            // is made and the stored callback is never invoked.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            _CalInProgressSubscription = new DeviceDataIntervalSubscription(System.Guid.NewGuid().ToString(),
                                           Controller.Device);

            // Events are routed through UIDispatcher so that the handler can update wizard
            // buttons.
            UIDispatcher calProgressSubscriptionWrapper = new UIDispatcher(_CalInProgressSubscription);
            // The flag item is added before the subscription is registered and started, so the
            // first poll already includes it.
            _CalInProgressSubscription.AddItem(new Item("14_CalibrationInProgress"));

            calProgressSubscriptionWrapper.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(CalibrationProgress_SubscriptionEvent);
            // Polling uses the library's interval units, set to 3.
            _CalInProgressSubscription.PublishingInterval = 3;
            _CalInProgressSubscription.Priority = 0;
            // The subscription is registered with the device before Subscribe is called. The
            // handler and OnCancel undo these steps in reverse order: first Unsubscribe, then
            // RemoveSubscription.
            Controller.Device.AddSubscription(_CalInProgressSubscription);
            _CalInProgressSubscription.Subscribe();
        }

        /// <summary>
        /// Any missing piece ends the handler quietly, and so does an event whose results lack the
        /// flag item. In both cases polling goes on until a later result carries the flag.
        /// </summary>
        public void CalibrationProgress_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null
                || Controller == null || Controller.Device == null || _CalInProgressSubscription == null)
            {
                return;
            }
            // While the flag reads true the calibration is still running and the page keeps
            // waiting; the first poll that reads it false ends the subscription and moves on.
            if (eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress"))
            {
                // Convert.ToBoolean turns a numeric value into true when it is nonzero; for
                // example 1 gives true and 0 gives false. A string value must read "True" or
                // "False", or the conversion throws.
                var calInProgress = Convert.ToBoolean(eventArgs.Response.ResultCollection["14_CalibrationInProgress"].Value);
                
                if (!calInProgress)
                {
                    _CalInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_CalInProgressSubscription);
                    Wizard.SetButtonState(MethodPageButtonState.Reserved);
                    _Log.Debug("StartViscosityCalibrationPage :: CalibrationProgress_SubscriptionEvent : calibration progress " + calInProgress.ToString());
                    // This invokes the Next callback that OnNext stored, so the Next press that
                    // started the calibration completes only at this point.
                    _Callback();
                }
                else
                {
                    _Log.Debug("StartViscosityCalibrationPage :: CalibrationProgress_SubscriptionEvent : calibration progress " + calInProgress.ToString());
                }
            }
        }

        /// <summary>
        /// Unlike the handler's teardown, this one also sets the field to null, so a second cancel
        /// skips the unsubscribe block.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (_CalInProgressSubscription != null)
            {
                _CalInProgressSubscription.Unsubscribe();
                if (Controller != null && Controller.Device != null)
                {
                    Controller.Device.RemoveSubscription(_CalInProgressSubscription);
                }
                _CalInProgressSubscription = null;
            }
            base.OnCancel(callback);

            // Only the current method path is removed before the cancel flow is queued. The
            // referred-viscosity selection page instead removes every page.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }
        #endregion
    }
}
