/*
 * Starts a viscosity scaling calibration on the device and waits for it to finish before the
 * wizard advances. OnNext writes 1 to the start item and keeps its callback in _Callback. After a
 * good write it updates the prompt and sets up a polling subscription on the
 * calibration-in-progress item. The subscription handler calls the stored callback only once that
 * item reads false, and OnCancel removes the subscription if one exists. A failed start either
 * shows a failure message and stays on the page, or aborts the wizard.
 */
using System;
using System.Threading;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    internal class StartViscosityCalibrationPage : MethodPage
    {
        #region Private Data Member

        /// <summary>
        /// Created by MonitorCalibrationInProgress. The subscription handler and OnCancel both use
        /// it to stop polling, and only OnCancel sets it back to null.
        /// </summary>
        private IDeviceDataSubscription _CalInProgressSubscription;
        /// <summary>
        /// Kept because the wizard advances from the subscription handler, long after OnNext has
        /// returned.
        /// </summary>
        private LoadNextCallback _Callback;

        #endregion

        #region Constructor

        /// <summary>
        /// MethodPageWizard Constructor
        /// </summary>
        /// <param name="logger"></param>
        public StartViscosityCalibrationPage(ILogger logger) : base(logger)
        {
            // Empty
        }

        #endregion

        #region OnNext/OnCancel

        /// <summary>
        /// Executed when user clicks next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Stored before the write, so the handler can call it when the calibration ends.
            _Callback = callback;
            ItemValueCollection action = new ItemValueCollection();
            action.Add(new ItemValue("StartViscosityScalingCalibration", 1));

            _Log.Debug("StartViscosityCalibrationPage :: BeginVisSclPage: Start the Calibration..");
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, action, delegate(WriteResponse writeResponse)
            {

                if (Controller == null || Controller.ResourceProvider == null)
                {
                    return;
                }

                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    _Log.Debug("StartViscosityCalibrationPage :: BeginVisSclPage : Viscosity Calibration, Write successfull for StartViscosityScalingCalibration");

                    StaticTextBlock clickBegin = Controller.GetControl("Clickbegin") as StaticTextBlock;
                    if (clickBegin != null)
                    {
                        clickBegin.SetLabelText(Controller.ResourceProvider.GetString("res_ProgressPage"));
                    }
                    // A good write does not advance the wizard; the callback is left to the
                    // subscription handler, and the return skips the abort block below.
                    MonitorCalibrationInProgress();
                    return;
                }                
                else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                {
                    // On an error status the error dialog runs first. When the Clickbegin label
                    // exists, the page shows the failure text and stays put. When the label is
                    // missing, the code falls through to the abort below.
                    bool isDestroyed = Controller.HandleErrorWarningMessages(writeResponse);
                    if (isDestroyed && Controller.ParentWindow != null)
                    {
                        IntPtr hWindow = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(hWindow);
                    }
                    StaticTextBlock clickBegin = Controller.GetControl("Clickbegin") as StaticTextBlock;
                    if (clickBegin != null)
                    {
                        clickBegin.SetLabelText(Controller.ResourceProvider.GetString("CalibrationFailure"));
                        _Log.Debug("StartViscosityCalibrationPage :: BeginVisSclPage : Viscosity Calibration, Write failed for StartViscosityScalingCalibration");
                        return;
                    }
                }
                // Reached for a null response, a non-good status that is not an error, or an error
                // without the Clickbegin label. The wizard is reset to the abort flow with
                // IsCustomMethodAbort set, and the callback advances into it.
                if (Wizard != null)
                {
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback();
                }               
            });
        }

        #endregion

        #region MonitorCalibrationInProgress

        /// <summary>
        /// Monitor Calibration In Progress.
        /// </summary>
        private void MonitorCalibrationInProgress()
        {
            // Blocks the calling thread for two seconds before polling starts; this method runs
            // inside the write callback.
            Thread.Sleep(2000);
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
                        
            // A new GUID names each subscription, so each call creates a separate subscription.
            _CalInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            // The handler is attached to the UIDispatcher built around the subscription, not to
            // the subscription itself.
            UIDispatcher helper = new UIDispatcher(_CalInProgressSubscription);
            _CalInProgressSubscription.AddItem(new Item("14_CalibrationInProgress"));
            helper.DeviceSubscriptionEvent += CalibrationProgress_SubscriptionEvent;
            // The item is polled every 3 units of the subscription's publishing interval until it
            // reads false.
            _CalInProgressSubscription.PublishingInterval = 3;
            _CalInProgressSubscription.Priority = 0;
            // The subscription is added to the device before Subscribe starts it, and the handler
            // and OnCancel undo these steps in reverse order.
            Controller.Device.AddSubscription(_CalInProgressSubscription);
            _CalInProgressSubscription.Subscribe();          
        }

        /// <summary>
        /// Calibration Subscription
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void CalibrationProgress_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Updates without results are ignored, and so are updates that arrive once the
            // controller, the device or the subscription is gone.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null ||
                Controller == null || Controller.Device == null || _CalInProgressSubscription == null)
            {
                return;
            }
            // Updates that do not carry the progress item are ignored.
            if (eventArgs.Response.ResultCollection.Contains("14_CalibrationInProgress"))
            {
                bool isCalInProgress = Convert.ToBoolean(eventArgs.Response.ResultCollection["14_CalibrationInProgress"].Value);
                // While calibration is running the page keeps waiting; the first value that
                // reads it finished ends the monitoring and advances.
                if (isCalInProgress)
                {
                    _Log.Debug("StartViscosityCalibrationPage :: CalibrationProgress_SubscriptionEvent : calibration progress " + isCalInProgress);
                }
                else
                {
                    // Polling stops and the subscription is removed from the device before the
                    // wizard advances, but the field keeps its reference.
                    _CalInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_CalInProgressSubscription);
                    Wizard.SetButtonState(MethodPageButtonState.CANCEL);
                    _Log.Debug("StartViscosityCalibrationPage :: CalibrationProgress_SubscriptionEvent : calibration progress " + isCalInProgress);
                    _Callback();
                }
             }                  
        }
          
        #endregion

        #region OnCancel

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Only a page that started monitoring has a subscription to stop. Setting the field to
            // null makes any later handler call return early.
            if (_CalInProgressSubscription != null && Controller != null && Controller.Device != null)
            {
                _CalInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_CalInProgressSubscription);
                _CalInProgressSubscription = null;
            }
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback();
        }

        #endregion
    }
}
