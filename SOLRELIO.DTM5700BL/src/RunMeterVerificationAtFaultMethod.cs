/*
 * Runs smart meter verification with output held at fault, on one wizard page that takes two Next
 * clicks. The first Next writes OutputStateDuringFCFV = 1 and EnableFCFVerification = 1. A good
 * write shows a started message and starts a 2-second timer that, on the UI thread, subscribes to
 * progress, abort code, state and two stiffness flags. Subscription updates show progress, or end
 * polling with a pass, fail or abort text and enable Next. The second Next then calls back. Cancel
 * writes EnableFCFVerification = 5 only while progress is between 1 and 99; otherwise it reroutes
 * according to _IsNextClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Timers;

using System.Threading;
using System.Text;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;

using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class RunMeterVerificationAtFaultMethod : MethodPage
    {
        #region Variables

        /// <summary>
        /// Replaced on every OnNext call. The second click invokes it to leave the page.
        /// </summary>
        private LoadNextCallback _Callback;
        /// <summary>
        /// Bridges the good start write and the subscription. It is null once it has fired.
        /// </summary>
        private System.Timers.Timer _Timer;
        /// <summary>
        /// Resolved from SmartVerificationHeldAtFault to show the started text and to get at the
        /// control's dispatcher.
        /// </summary>
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Refers to the same SmartVerificationHeldAtFault control. It is the label the
        /// subscription handler writes, and if it is null, the first update ends the subscription.
        /// </summary>
        private StaticTextBlock _Statictxtblk;
        /// <summary>
        /// Created by SubscribeWidgetParameters. It is unsubscribed and removed from the device on
        /// completion, on abort, and by the abort write in OnCancel.
        /// </summary>
        private IDeviceDataSubscription _MVAtFaultInProgressSubscription;
        /// <summary>
        /// The latest complete result set received from the subscription.
        /// </summary>
        private ItemValueResultCollection _Results;
        /// <summary>
        /// Decides whether Next starts verification or leaves the page, and whether a cancel
        /// without abort goes to MVCancelFlow or CancelFlow.
        /// </summary>
        private bool _IsNextClicked;
        /// <summary>
        /// Once set, subscription updates stop the subscription instead of updating the label, and
        /// SubscribeWidgetParameters leaves the buttons at Default.
        /// </summary>
        private bool _IsCancelClicked;       

        #endregion

        #region Constructor
        public RunMeterVerificationAtFaultMethod(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        #endregion
        

        #region Public Functions

        public override void Enter()
        {
            base.Enter();
            if (Wizard != null)
            {
                // Buttons start in the Default state until verification is started.
                Wizard.SetButtonState(MethodPageButtonState.Default);
            }
        }

        
		
		public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Saved before the checks, so the latest callback is kept even when an early return
            // follows.
            _Callback = callback;
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RunMeterVerificationAtFaultMethod :: OnNext : Verification value is Null");
                return;
            }
            if (((Controller as WidgetController)).BindableItemCollection == null)
            {
                _Log.Error("RunMeterVerificationAtFaultMethod :: OnNext : dataItem value is Null");
                return;
            }
            // The first click starts verification. Any later click goes straight to the saved
            // callback.
            if (!_IsNextClicked)
            {
                // Set before the write is sent, so it is already true whatever status the write
                // returns.
                _IsNextClicked = true;
                SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
                // Both items travel in one write.
                itemValues.Add(new SOLRELIO.Data.ItemValue("OutputStateDuringFCFV", 1));
                itemValues.Add(new SOLRELIO.Data.ItemValue("EnableFCFVerification", 1));
                if (Controller.AsyncIO == null)
                {
                    _Log.Error("RunMeterVerificationAtFaultMethod :: OnNext : Verification value is Null");
                    return;
                }
                Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, itemValues,
                   new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                   {
                       if (Controller == null || Controller.Device == null)
                       {
                           _Log.Error("RunMeterVerificationAtFaultMethod :: OnNext : Verification value is Null");
                           return;
                       }
                       if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                       {
                           _Log.Error("RunMeterVerificationAtFaultMethod :: OnNext : WriteResponse value is Null");
                           return;
                       }

                       // Only a good status continues. Otherwise the page shows no message and
                       // starts no timer.
                       if (StatusCode.IsGood(writeResponse.Status))
                       {
                           _TextControl = Controller.GetControl("SmartVerificationHeldAtFault") as StaticTextBlock;
                           if (_TextControl == null)
                           {
                               _Log.Error("RunMeterVerificationAtFaultMethod :: OnNext : SmartVerificationHeldAtFault value is Null");
                               return;
                           }
                           _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("SmartVerificationStarted"));
                           // While verification runs, only Cancel is offered.
                           Wizard.SetButtonState(MethodPageButtonState.Cancel);

                           // Waits 2 seconds after the write before subscribing. Elapsed is
                           // attached after Start on this timer.
                           _Timer = new System.Timers.Timer();
                           _Timer.Interval = 2000;
                           _Timer.Enabled = true;
                           _Timer.Start();
                           _Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
                       }
                   }));
            }
            else
            {
                // Second Next: leaves the page through the callback saved on this call.
                _Callback();
            }
        }

		
		public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);
            // Local flag, also captured by the device-read handler below.
            bool canAbort = false;
            _IsCancelClicked = true;
            
            // Prefers the cached AlgorithmProgress value. If the item or its device value is
            // missing, the device is read instead.
            DataItem item = Controller.GetItem("AlgorithmProgress");
            if (item != null && item.DeviceValue != null)
            {
                // Progress strictly between 0 and 100 allows the abort write. For example, 45
                // writes the abort, while 0 or 100 take the cancel routes. Convert.ToInt16 throws
                // for values outside the Int16 range.
                int currentProgress = Convert.ToInt16(item.DeviceValue);
                if (currentProgress > 0 && currentProgress < 100)
                {
                    canAbort = true;
                }
                else
                {
                    canAbort = false;
                }

                if (canAbort)
                {
                    SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
                    // The same item that was started with 1 is written with 5 here.
                    itemValues.Add(new SOLRELIO.Data.ItemValue("EnableFCFVerification", 5));
                    if (Controller == null || Controller.AsyncIO == null)
                    {
                        _Log.Error("RunMeterVerificationAtFaultMethod :: OnCancel : Verification value is Null");
                        return;
                    }
                    Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, itemValues,
                       new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                       {
                           if (Controller == null || Controller.Device == null)
                           {
                               _Log.Error("RunMeterVerificationAtFaultMethod :: OnCancel : Verification value is Null");
                               return;
                           }

                           if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                           {
                               _Log.Error("RunMeterVerificationAtFaultMethod :: OnCancel : WriteResponse value is Null");
                               return;
                           }

                           // Only a good status removes the subscription and switches to
                           // MVAbortFlow. Otherwise the callback is not called.
                           if (StatusCode.IsGood(writeResponse.Status))
                           {
                               if (_MVAtFaultInProgressSubscription != null)
                               {
                                   // Unsubscribes first, then removes the subscription from the
                                   // device, the reverse of how SubscribeWidgetParameters set it
                                   // up.
                                   _MVAtFaultInProgressSubscription.Unsubscribe();
                                   Controller.Device.RemoveSubscription(_MVAtFaultInProgressSubscription);
                               }
                               Wizard.SetButtonState(MethodPageButtonState.Next);
                               Wizard.IsCustomMethodAbort = true;
                               Wizard.RemoveAllPages();
                               Wizard.AddMethodPath("MVAbortFlow");
                               callback();
                           }
                       }));
                }
                else
                {
                    // With no abort in progress, the route is MVCancelFlow if Next had started
                    // verification and CancelFlow if it had not.
                    if (_IsNextClicked)
                    {
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("MVCancelFlow");
                        callback();
                    }
                    else
                    {
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("CancelFlow");
                        callback();
                    }
                }
            }
            else
            {
                // The cached value was unusable, so AlgorithmProgress is read from the device at
                // priority 0 under the controller's session.
                SOLRELIO.Data.ItemCollection _subList = new SOLRELIO.Data.ItemCollection();

                _subList.Add(new SOLRELIO.Data.Item("AlgorithmProgress"));
                Controller.AsyncIO.ReadAsync(new OperationContext { Priority = 0, SessionID = Controller.SessionID }, _subList,
                new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (Controller == null || Controller.Device == null || readResponse == null)
                    {
                        _Log.Error("Algorithm Progress :: OnNext : Controller is Null");
                        return;
                    }

                    // All four conditions must hold. If any fails, the handler ends without
                    // rerouting or calling back.
                    if (StatusCode.IsGood(readResponse.Status) &&
                        readResponse.ResultCollection != null &&
                        readResponse.ResultCollection.Contains("AlgorithmProgress") &&
                        readResponse.ResultCollection["AlgorithmProgress"].Value != null)
                    {
                        // Applies the same 1 to 99 rule as the cached-value branch.
                        int currentProgress = Convert.ToInt16(readResponse.ResultCollection["AlgorithmProgress"].Value);
                        if (currentProgress > 0 && currentProgress < 100)
                        {
                            canAbort = true;
                        }
                        else
                        {
                            canAbort = false;
                        }
                        if (canAbort)
                        {
                            SOLRELIO.Data.ItemValueCollection itemValues = new SOLRELIO.Data.ItemValueCollection();
                            itemValues.Add(new SOLRELIO.Data.ItemValue("EnableFCFVerification", 5));
                            if (Controller.AsyncIO == null)
                            {
                                _Log.Error("RunMeterVerificationAtFaultMethod :: OnCancel : Verification value is Null");
                                return;
                            }
                            Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, itemValues,
                               new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                               {
                                   if (Controller == null || Controller.Device == null)
                                   {
                                       _Log.Error("RunMeterVerificationAtFaultMethod :: OnCancel : Verification value is Null");
                                       return;
                                   }

                                   if (writeResponse == null || writeResponse.ResultCollection == null)
                                   {
                                       _Log.Error("RunMeterVerificationAtFaultMethod :: OnCancel : WriteResponse value is Null");
                                       return;
                                   }

                                   // As above, only a good abort write removes the subscription
                                   // and routes to MVAbortFlow.
                                   if (StatusCode.IsGood(writeResponse.Status))
                                   {
                                       if (_MVAtFaultInProgressSubscription != null)
                                       {
                                           _MVAtFaultInProgressSubscription.Unsubscribe();
                                           Controller.Device.RemoveSubscription(_MVAtFaultInProgressSubscription);
                                       }
                                       Wizard.SetButtonState(MethodPageButtonState.Next);
                                       Wizard.IsCustomMethodAbort = true;
                                       Wizard.RemoveAllPages();
                                       Wizard.AddMethodPath("MVAbortFlow");
                                       callback();
                                   }
                               }));
                        }
                        else
                        {
                            // Same routing as the cached branch: MVCancelFlow after Next,
                            // otherwise CancelFlow.
                            if (_IsNextClicked)
                            {
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("MVCancelFlow");
                                callback();
                            }
                            else
                            {
                                Wizard.IsCustomMethodAbort = true;
                                Wizard.RemoveAllPages();
                                Wizard.AddMethodPath("CancelFlow");
                                callback();
                            }
                        }
                    }
                    
                }));
            }
        }
        #endregion

        #region Private events
        /// <summary>   Timer Elapsed method. Used to subscribe widget parameters. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // One-shot: stops and releases the timer before anything else.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;

            _TextControl = Controller.GetControl("SmartVerificationHeldAtFault") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("RunMeterVerificationAtFaultMethod :: OnTimerElapsed : SmartVerificationHeldAtFault value is Null");
                return;
            }
            // The subscription is set up on the label's dispatcher thread. Invoke blocks the timer
            // thread until SubscribeWidgetParameters finishes.
            if (_TextControl.Dispatcher.CheckAccess())
            {
                SubscribeWidgetParameters();
            }
            else
            {
                _TextControl.Dispatcher.Invoke((Action)(() => SubscribeWidgetParameters()));
            }
        }
       
        /// <summary>   updation of widget paramater values. </summary>
        /// <param name="sender">    Source of the event. </param>
        /// <param name="eventArgs"> Event arguments. </param>
        private void MVAtFaultInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // After Cancel, an update only stops the subscription and resets the buttons to
            // Default. Removing it from the device is left to OnCancel's abort write.
            if (_IsCancelClicked)
            {
                if (_MVAtFaultInProgressSubscription != null)
                {
                    _MVAtFaultInProgressSubscription.Unsubscribe();
                }
                if (Wizard != null)
                {
                    Wizard.SetButtonState(MethodPageButtonState.Default);
                }
                return;
            }
            if (Controller == null || Controller.Device == null)
            {
                _MVAtFaultInProgressSubscription.Unsubscribe();
                _Log.Error("RunMeterVerificationAtFaultMethod :: OnTimerElapsed : Verification value is Null");
                return;
            }
            if (eventArgs == null ||
                eventArgs.Response == null ||
                eventArgs.Response.ResultCollection == null)
            {
                _MVAtFaultInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVAtFaultInProgressSubscription);
                _Log.Error("RunMeterVerificationAtFaultMethod :: OnTimerElapsed : Response value is Null");
                return;
            }
            if (_Statictxtblk == null)
            {
                _MVAtFaultInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVAtFaultInProgressSubscription);
                _Log.Error("RunMeterVerificationAtFaultMethod :: OnTimerElapsed : Verification value is Null");
                return;
            }
            // Needs a good status and all five items. A partial or bad update is ignored and
            // polling continues.
            if (StatusCode.IsGood(eventArgs.Response.Status) &&
                 eventArgs.Response.ResultCollection.Contains("AlgorithmProgress") &&
                 eventArgs.Response.ResultCollection.Contains("AbortCode") &&
                 eventArgs.Response.ResultCollection.Contains("StateAtAbort") &&
                 eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsLPO") &&
                 eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsRPO"))
            {
               
                _Results = eventArgs.Response.ResultCollection;
                // AbortCode 0 with StateAtAbort 1 updates the progress text. The progress value is
                // the format argument; for example, 40 is passed as "40" to the
                // SmartVerificationInprogress string.
                if (Convert.ToInt16(_Results["AbortCode"].Value) == 0 && Convert.ToInt16(_Results["StateAtAbort"].Value) == 1 )
                {
                   string text = string.Format(Controller.Device.ResourceProvider.GetString("SmartVerificationInprogress"), _Results["AlgorithmProgress"].Value.ToString());
                   _Statictxtblk.SetLabelText(text);
                }

                // With AbortCode 0, polling ends only at StateAtAbort 16. Other states keep the
                // subscription running.
                if (Convert.ToInt16(_Results["AbortCode"].Value) == 0 )
                {
                    if(Convert.ToInt16(_Results["StateAtAbort"].Value) == 16)
                    {
                       
                        _MVAtFaultInProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_MVAtFaultInProgressSubscription);
                        Wizard.SetButtonState(MethodPageButtonState.Next);
                        
                        // Pass only if both stiffness flags are 0. For example, LPO 0 and RPO 1
                        // shows the failed label.
                        if (Convert.ToInt16(_Results["StiffnessOutOfLimitsLPO"].Value) == 0 &&
                           Convert.ToInt16(_Results["StiffnessOutOfLimitsRPO"].Value) == 0)
                        {
                            _Statictxtblk.SetLabelText(Controller.Device.ResourceProvider.GetString("smart_meter_ver_pass_label"));
                        }
                        else
                        {
                            _Statictxtblk.SetLabelText(Controller.Device.ResourceProvider.GetString("smart_meter_ver_failed_label"));
                        }
                    }
                }
                else
                {
                    // Any non-zero AbortCode ends polling, whatever the state.
                    _MVAtFaultInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_MVAtFaultInProgressSubscription);
                    Wizard.SetButtonState(MethodPageButtonState.Next);

                    // Maps the abort code to its enumeration label from the device configuration.
                    // If the enumeration or a matching item is missing, the label text is left as
                    // it was.
                    EnumerationDefinition abortReasonEnumDef = Controller.Device.FDADeviceConfiguration.GetEnumeration("ReasonForAbortEnumeration");
                    if(abortReasonEnumDef != null)
                    {
                        EnumItemDefinition enumKey = abortReasonEnumDef.GetItemMatchingValue(Convert.ToInt16(_Results["AbortCode"].Value));
                        if (enumKey != null)
                        {
                            string text = string.Format(Controller.Device.ResourceProvider.GetString("smart_meter_ver_aborted_label"), Controller.Device.ResourceProvider.GetString(enumKey.Label));
                            _Statictxtblk.SetLabelText(text);
                        }
                    }                   
                }
            }
        }
        #endregion

        #region  SubscribeWidgetParameters()
       
        /// <summary>
        /// Called on the label's dispatcher thread from the timer handler. It creates the progress
        /// subscription and registers it with the device.
        /// </summary>
        private void SubscribeWidgetParameters()
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RunMeterVerificationAtFaultMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }

            IControl control = Controller.GetControl("SmartVerificationHeldAtFault");
            if (control == null)
            {
                _Log.Error("RunMeterVerificationAtFaultMethod :: SubscribeWidgetParameters : SmartVerificationHeldAtFault value is Null");
                return;
            }
            // Stored for the subscription handler. If the control is not a StaticTextBlock, this
            // is null and the first update ends the subscription.
            _Statictxtblk = control as StaticTextBlock;
           
            // If Cancel was pressed during the 2-second wait, the buttons go back to Default
            // instead of Cancel.
            if (_IsCancelClicked)
            {
                Wizard.SetButtonState(MethodPageButtonState.Default);
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Cancel);
            }
            
            // Each call creates a new interval subscription identified by a new GUID.
            _MVAtFaultInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            // The update handler is attached through this UIDispatcher wrapper, not to the
            // subscription directly.
            UIDispatcher enumDispatcher = new UIDispatcher(_MVAtFaultInProgressSubscription);
            // These five items must all be present in an update for the handler to act on it.
            _MVAtFaultInProgressSubscription.AddItem(new SOLRELIO.Data.Item("AlgorithmProgress"));
            _MVAtFaultInProgressSubscription.AddItem(new SOLRELIO.Data.Item("StiffnessOutOfLimitsLPO"));
            _MVAtFaultInProgressSubscription.AddItem(new SOLRELIO.Data.Item("StiffnessOutOfLimitsRPO"));
            _MVAtFaultInProgressSubscription.AddItem(new SOLRELIO.Data.Item("AbortCode"));
            _MVAtFaultInProgressSubscription.AddItem(new SOLRELIO.Data.Item("StateAtAbort"));
            enumDispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(MVAtFaultInProgressDeviceSubscriptionEvent);
            _MVAtFaultInProgressSubscription.PublishingInterval = 1;
            _MVAtFaultInProgressSubscription.Priority = 0;
           
            // Registered with the device before Subscribe is called. The teardown paths undo this
            // with Unsubscribe and then RemoveSubscription.
            Controller.Device.AddSubscription(_MVAtFaultInProgressSubscription);
            _MVAtFaultInProgressSubscription.Subscribe();
        
        }
        #endregion
    }
}
