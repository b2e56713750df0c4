/*
 * Runs the smart meter verification step of the wizard. OnNext reads three checkbox items and uses
 * only the first one that is ticked. "ContinueMeasuring" writes a start command to the device and
 * queues the started path. After a 2 s timer it subscribes, on the UI thread, to five progress
 * items. The two "held" options leave the page and route to their own flows. The subscription
 * handler updates a status label with progress, then with the pass/fail or abort text, and removes
 * the subscription once verification ends. OnCancel stops the timer and the subscription and picks
 * the cancel path. It chooses that path by whether Next had been pressed.
 */
using System;
using System.Timers;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class RunMeterVerificationMethod : MethodPage
    {
        #region Members

        /// <summary>
        /// The timer is created only after a good start write. OnTimerElapsed disposes it and
        /// clears it on its first tick, so it acts as a one-shot delay.
        /// </summary>
        private Timer _Timer;                                                     // Timer object to move controls on G5700.

        /// <summary>
        /// Set in OnTimerElapsed only so that its Dispatcher can marshal the subscription setup
        /// onto the control's thread.
        /// </summary>
        private SOLRELIO.Controls.StaticTextBlock _TextControl;                        // Parse from UI config and use to show text message.

        /// <summary>
        /// Created in SubscribeWidgetParameters. It is unsubscribed, and where the device is
        /// reachable also removed, on completion, abort, invalid responses and cancel.
        /// </summary>
        private IDeviceDataSubscription _MVInProgressSubscription;                // MeterVerification Subscription

        /// <summary>
        /// The label that receives progress and result text; the handler tears the subscription
        /// down if it is null.
        /// </summary>
        private SOLRELIO.Controls.StaticTextBlock _Statictxtblk;

        private UI.LoadNextCallback _Callback;

        /// <summary>
        /// Holds the last good result set that contained all five subscribed items.
        /// </summary>
        private ItemValueResultCollection _Results;

        /// <summary>
        /// Tells OnCancel whether to queue MVCancelFlow (Next already pressed) or the plain
        /// CancelFlow.
        /// </summary>
        private bool _NextConditionCLicked = false;
        /// <summary>
        /// Set by OnCancel so that a timer tick already in flight does not start the subscription
        /// after cancel.
        /// </summary>
        private bool _IsCancelClicked = false; 

        #endregion

        public RunMeterVerificationMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        #region Main_Method

         public override void OnNext(UI.LoadNextCallback callback)
        {
            // The flag is set before any guard, so even an early return here makes a later cancel
            // use MVCancelFlow.
            _Callback = callback;
            _NextConditionCLicked = true;

            if (Wizard != null)
            {
                // Only cancel is offered while the checks and the start write are under way.
                Wizard.SetButtonState(MethodPageButtonState.Cancel);
            }

            //Invalid functional variable
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RunMeterVerificationMethod :: OnNext : Verification value is Null");
                return;
            }

            //Abort the Meter Verification method if Sensor is not connected
            if (!Controller.Device.IsFeatureEnabled("IsCoreProcessorConnected"))
            {
                Wizard.RemoveAllPages();
                Wizard.SetButtonState(MethodPageButtonState.Enabled);
                Wizard.AddMethodPath(DTMMethodPath.MVAbortFlow.ToString());
                callback.Invoke();
                return;
            }

            var dataItemCollection = (Controller as SOLRELIO.UI.WidgetController).BindableItemCollection;
            if (dataItemCollection == null)
            {
                _Log.Error("RunMeterVerificationMethod :: OnNext :DataItem value is Null");
                return;
            }

            // The three checkboxes are tested in turn and only the first ticked one is used, so
            // one branch adds a path and invokes the callback.
            if (Convert.ToBoolean(dataItemCollection["ContinueMeasuring"].UserValue))
            {
                ItemValueCollection startMVParameters = new ItemValueCollection();
                // The start request is a single-item write of this fixed value to the
                // EnableFCFVerification parameter.
                startMVParameters.Add(new ItemValue(DTMParameters.EnableFCFVerification.ToString(), 6));

                if (Controller.AsyncIO == null)
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : Verification value is Null");
                    return;
                }

                OperationContext context = new OperationContext { Priority = 1 };

                // The result arrives in a callback. The checkbox reset and the hot-item clearing
                // below already run before it does.
                Controller.AsyncIO.WriteAsync(context, startMVParameters, writeResponse =>
                {

                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : Verification value is Null");
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : WriteResponse value is Null");
                    return;
                }

                // The started path is queued and the wizard advances, and only then are the
                // buttons disabled for the run.
                if (StatusCode.IsGood(writeResponse.Status))
                {
                    Wizard.AddMethodPath(DTMMethodPath.SMVStartedFlow.ToString());
                    callback.Invoke();
                    Wizard.SetButtonState(MethodPageButtonState.Disabled);

                    //// Start timer to move SmartVerification ProgressBar Control after 2000 mili seconds.
                    _Timer = new Timer();
                    // The 2 s delay passes before the progress subscription is set up in
                    // OnTimerElapsed.
                    _Timer.Interval = 2000;               // 2 s
                    _Timer.Enabled = true;
                    _Timer.Start();
                    _Timer.Elapsed += OnTimerElapsed;
                    return;
                }

                if (StatusCode.IsError(writeResponse.Status))
                {
                    if (Controller.HandleErrorWarningMessages(writeResponse))
                    {
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr ptr = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(ptr);
                        }
                    }
                    
                }

                // Any non-good write, whether it is an error or not, drops the remaining pages and
                // queues the abort flow.
                if (Wizard != null)
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath(DTMMethodPath.Process_Abort_Flow.ToString());
                    callback.Invoke();
                }
                    return;
                });
            }

            // Removing Output.HeldAt Last Value
            else if (Convert.ToBoolean(dataItemCollection["OutputHeldAtLastValue"].UserValue))
            {
                // Leave is called before the pages are removed; the abort flag marks this as a
                // custom route rather than a normal finish.
                Leave();
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath(DTMMethodPath.HeldAtLastValueFlow.ToString());
                callback.Invoke();
            }

            // Removing Output.HeldAt Fault
            else if (Convert.ToBoolean(dataItemCollection["OutputHeldAtFault"].UserValue))
            {
                Leave();
                Wizard.RemoveAllPages();
                Wizard.IsCustomMethodAbort = true;
                Wizard.AddMethodPath(DTMMethodPath.HeldAtFaultFlow.ToString());
                callback.Invoke();
            }

            // All three checkboxes are reset after whichever branch ran, so the page starts
            // unticked next time. A missing item is skipped.
            if (dataItemCollection.Contains("ContinueMeasuring"))
            {
                dataItemCollection["ContinueMeasuring"].UserValue = false;
            }

            if (dataItemCollection.Contains("OutputHeldAtFault"))
            {
                dataItemCollection["OutputHeldAtFault"].UserValue = false;
            }

            if (dataItemCollection.Contains("OutputHeldAtLastValue"))
            {
                dataItemCollection["OutputHeldAtLastValue"].UserValue = false;
            }

            if (Controller != null)
            {
                Controller.ClearAllHotItems();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. The timer is torn down first
        /// so it fires only once. A cancel in the meantime stops the subscription from starting.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {        
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;

            if (_IsCancelClicked)
            {
                return;
            }

            _TextControl = Controller.GetControl("SmartVerificationStarted") as StaticTextBlock;

            if (_TextControl == null)
            {
                _Log.Error("RunMeterVerificationMethod :: OnTimerElapsed : SmartVerificationStarted value is Null");
                return;
            }

            // SubscribeWidgetParameters uses UI controls, so it runs directly on the control's
            // thread or is marshalled there with a blocking Invoke.
            if (_TextControl.Dispatcher.CheckAccess())
            {
                SubscribeWidgetParameters(); 
            }
            else
            {
                _TextControl.Dispatcher.Invoke(new Action(() =>
                                                                      {
                                                                          SubscribeWidgetParameters();
                                                                      }));
            }
        }

        #endregion

        #region Cancel_Method

         public override void OnCancel(UI.LoadCancelCallback callback)
        {

            base.OnCancel(callback);

            // The abort flag is set before the teardown, so the subscription handler no longer
            // writes abort text over the page.
            Wizard.IsCustomMethodAbort = true;  
            _IsCancelClicked = true;             

            Timer timer = _Timer;
            if (timer != null)
            {
                // The handler is detached before Stop. A tick already raised can still arrive, and
                // _IsCancelClicked catches that case.
                timer.Elapsed -= OnTimerElapsed;
                timer.Stop();
                timer.Dispose();
            }

            if (_MVInProgressSubscription != null && Controller != null && Controller.Device != null)
            {
                // Unsubscribing and then removing the subscription stops further progress events
                // reaching the handler.
                _MVInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVInProgressSubscription);
            }

            Wizard.RemoveAllPages();

            if (_NextConditionCLicked)
            {
                Wizard.AddMethodPath(DTMMethodPath.MVCancelFlow.ToString());
            }
            else
            {
                Wizard.AddMethodPath(DTMMethodPath.CancelFlow.ToString());
            }

            callback.Invoke();
        }
        #endregion

        #region Subscription Event

        /// <summary>
        /// Each event is treated in one of three ways. It is a progress update, a finished run
        /// (state 16) or an abort (nonzero AbortCode). Events with a non-good status, or with any
        /// of the five items missing, are ignored.
        /// </summary>
        private void MVInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (Controller == null || Controller.Device == null)
            {
                // The device is not reachable here, so the subscription is only unsubscribed, not
                // removed.
                _MVInProgressSubscription.Unsubscribe();
                _Log.Error("RunMeterVerificationMethod :: MVInProgressDeviceSubscriptionEvent : Verification value is Null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _MVInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVInProgressSubscription);
                _Log.Error("RunMeterVerificationMethod :: MVInProgressDeviceSubscriptionEvent : Response value is Null");
                return;
            }

            if (_Statictxtblk == null)
            {
                _MVInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVInProgressSubscription);
                _Log.Error("RunMeterVerificationMethod :: MVInProgressDeviceSubscriptionEvent : Verification value is Null");
                return;
            }

            if (StatusCode.IsGood(eventArgs.Response.Status) &&
                eventArgs.Response.ResultCollection.Contains("AlgorithmProgress") &&
                eventArgs.Response.ResultCollection.Contains("AbortCode") &&
                eventArgs.Response.ResultCollection.Contains("StateAtAbort") &&
                eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsLPO") &&
                eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsRPO"))
             {
                 _Results = eventArgs.Response.ResultCollection;

                 // AbortCode 0 with state 1 means the run is in progress. For example, an
                 // AlgorithmProgress of 40 is put into the "SmartVerificationInprogress" format
                 // string as "40".
                 if (Convert.ToInt16(_Results["AbortCode"].Value) == 0 &&
                 Convert.ToInt16(_Results["StateAtAbort"].Value) == 1)
                 {
                     string txtString = string.Format(Controller.Device.ResourceProvider.GetString("SmartVerificationInprogress"), _Results["AlgorithmProgress"].Value.ToString());
                     _Statictxtblk.SetLabelText(txtString);
                 }

                if (Convert.ToInt16(_Results["AbortCode"].Value) == 0)
                {
                    // State 16 with no abort ends the run. The buttons switch to Finish, and the
                    // result depends on both stiffness flags.
                    if (Convert.ToInt16(_Results["StateAtAbort"].Value) == 16)
                    {
                        _MVInProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_MVInProgressSubscription);
                        Wizard.SetButtonState(MethodPageButtonState.Finish);

                        // The result counts as passed only when both the LPO and the RPO stiffness
                        // flags are 0; any nonzero flag shows the failed text.
                        if (Convert.ToInt16(_Results["StiffnessOutOfLimitsLPO"].Value) == 0 && Convert.ToInt16(_Results["StiffnessOutOfLimitsRPO"].Value) == 0)
                        {
                            _Statictxtblk.SetLabelText(Controller.Device.ResourceProvider.GetString(DTMMessages.smart_meter_ver_pass_label.ToString()));
                        }
                        else
                        {
                            _Statictxtblk.SetLabelText(Controller.Device.ResourceProvider.GetString(DTMMessages.smart_meter_ver_failed_label.ToString()));
                        }
                    }
                }
                else
                {
                    // A nonzero AbortCode also ends the subscription and shows Finish, however far
                    // the run had got.
                    _MVInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_MVInProgressSubscription);
                    Wizard.SetButtonState(MethodPageButtonState.Finish);
                    // Do not overwrite the welcome message, if the cancel button is clicked. 
                    if (!Wizard.IsCustomMethodAbort)
                    {
                        // The abort code is looked up in the device's "ReasonForAbortEnumeration";
                        // if the enumeration or the entry is missing, the label stays unchanged.
                        var enumDefinition = Controller.Device.FDADeviceConfiguration.GetEnumeration("ReasonForAbortEnumeration");
                        if (enumDefinition != null)
                        {
                            var reason = enumDefinition.GetItemMatchingValue(Convert.ToInt16(_Results["AbortCode"].Value));

                            if (reason != null)
                            {
                                string abortedText = string.Format(Controller.Device.ResourceProvider.GetString("smart_meter_ver_aborted_label"), Controller.Device.ResourceProvider.GetString(reason.Label));
                                _Statictxtblk.SetLabelText(abortedText);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Called on the UI thread from OnTimerElapsed. It binds the status label, then registers
        /// and starts an interval subscription for the five items that the handler needs, all five
        /// at once.
        /// </summary>
        private void SubscribeWidgetParameters()
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RunMeterVerificationMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }

            IControl smartValidationCtrl = Controller.GetControl(DPIUIElement.SmartVerificationStarted.ToString());
            if (smartValidationCtrl == null || Wizard == null)
            {
                _Log.Error("RunMeterVerificationMethod :: SubscribeWidgetParameters : SmartVerificationStarted value is Null");
                return;
            }

            _Statictxtblk = smartValidationCtrl as StaticTextBlock;

            // The buttons stay disabled until the handler sets Finish at completion or abort.
            Wizard.SetButtonState(MethodPageButtonState.Disabled);

            // A new GUID name keeps each run's subscription distinct on the device.
            _MVInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            UIDispatcher uiDispatcher = new UIDispatcher(_MVInProgressSubscription);

            _MVInProgressSubscription.AddItem(new Item("AlgorithmProgress"));
            _MVInProgressSubscription.AddItem(new Item("StiffnessOutOfLimitsLPO"));
            _MVInProgressSubscription.AddItem(new Item("StiffnessOutOfLimitsRPO"));

            _MVInProgressSubscription.AddItem(new Item("AbortCode"));
            _MVInProgressSubscription.AddItem(new Item("StateAtAbort"));

            // The handler is attached to the UIDispatcher wrapper rather than to the subscription
            // itself.
            uiDispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(MVInProgressDeviceSubscriptionEvent);
            _MVInProgressSubscription.PublishingInterval = 1;
            _MVInProgressSubscription.Priority = 0;

            // The items, the handler and the settings are all set up before the subscription is
            // added to the device and started.
            Controller.Device.AddSubscription(_MVInProgressSubscription);
            _MVInProgressSubscription.Subscribe();
        }
        #endregion
    }

}
