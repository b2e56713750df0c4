/*
 * Runs the FRP procedure on the device and reports its result on the method page. Execute prepares
 * the page, optionally resets the meter factors, and writes the chosen output behaviour
 * asynchronously. A good write response starts a one-shot 2-second timer, whose handler opens an
 * interval subscription to six algorithm items on the started-message control's dispatcher thread.
 * Each publish reaches MVInProgressDeviceSubscriptionEvent, which advances the progress bar and
 * state text until the device reports completion or an abort. It then removes the subscription and
 * calls SetButtonStatesAfterFRPRun to show the result and restore the controls, reusing controls
 * that Execute and the subscription handler stored in fields.
 */
using System;
using System.Windows;
using System.Timers;
using System.Collections.ObjectModel;

using NLog;

using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Data;
using System.Windows.Threading;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class FRPRunOperation : OperationBase
    {
        /// <summary>
        /// Delay between a good write response and the start of the subscription; OnTimerElapsed
        /// stops, disposes and nulls it.
        /// </summary>
        private Timer _Timer;
        private StaticTextBlock _TextControl;

        /// <summary>
        /// A new subscription is created for each run; every ending path of the subscription
        /// handler unsubscribes it and, when a device is present, removes it from the device.
        /// </summary>
        private IDeviceDataSubscription _MVInProgressSubscription;
        private ItemValueResultCollection _Results;
        private ProgressBar _ProgressBarControl;
        private StaticTextBlock _AlgorithmCntrl;
        /// <summary>
        /// Set only when the IsFRPSuccess feature is enabled; it selects the reset wording for the
        /// success text and popup.
        /// </summary>
        private bool _IsFRPSuccess;
        /// <summary>
        /// Highest progress shown so far in this run; -1 means nothing shown yet, so the first
        /// reported value, even 0, is accepted. Every ending path resets it to -1.
        /// </summary>
        private Int32 lastProgress = -1;
        private IControl _StartFRP;
        private ButtonControl _Btn;
        private IControl _ContControl;
        private IControl _LastControl;
        private IControl _FaultControl;
        /// <summary>
        /// Targets of SetLPORPOValues; which items they hold depends on the names passed in the
        /// last call.
        /// </summary>
        private DataItem _AsfoundLPO;
        private DataItem _AsfoundRPO;
        private StaticTextBlock _FRPInactiveMessageCntrl;
        private StaticTextBlock _FRPStartedMessageCntrl;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public FRPRunOperation(IWidgetController deviceDataConfiguration, NLog.Logger logger) : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <returns></returns>
        public Boolean Execute()
        {
            // Returns false before any control is touched, so the page is left unchanged when the
            // device or widget is missing.
            if (Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FRPRunOperation :: OnNext : Verification value is Null");
                return false;
            }

            // Get Data Collection
            DataItemCollection _DataItemCollection = (_DeviceWidget as WidgetController).BindableItemCollection;
            //Validation check for DataItemCollection
            if (_DataItemCollection == null)
            {
                _Log.Error("FRPRunOperation :: OnNext :DataItem value is Null");
                return false;
            }
            IControl controlStartFRP = _DeviceWidget.GetControl("FRPStartedMessage");
            if (controlStartFRP != null)
            {
                _FRPStartedMessageCntrl = controlStartFRP as StaticTextBlock;
                if (_FRPStartedMessageCntrl != null)
                {
                    _FRPStartedMessageCntrl.Visible = true;
                    string startedMessage = string.Empty;
                    // With the feature enabled, the current meter factors are first copied into
                    // the as-found items, then the reset is written. A failed reset write returns
                    // false with the started message already visible but its text not yet set.
                    if (_DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
                    {
                        _IsFRPSuccess = true;
                        _DeviceWidget.SetObject("IsFRPSuccess", true);
                        startedMessage = "ResetReferencePointProgressStatus";          
                        SetLPORPOValues("AsFoundSMVLPOMeterFactor", "AsFoundSMVRPOMeterFactor");
                        if (StatusCode.IsError(_DeviceWidget.Device.Write("ResetSMVMeterFactor", 1)))
                        {
                            return false;
                        }
                        // Blocks the calling thread for 3 seconds, so the factors read next are
                        // taken after the reset write rather than straight after it.
                        System.Threading.Thread.Sleep(3000);
                        // The current fields receive the factors read after the reset.
                        SetLPORPOValues("SMVLPOMeterFactor", "SMVRPOMeterFactor");
                    }
                    else
                    {
                        startedMessage = "ReferencePointProgressStatus";
                    }
                    // The label shows the localized text for the resource key chosen above, not
                    // the key itself.
                    _FRPStartedMessageCntrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString(startedMessage));
                }
            }
            IControl controlInActive = _DeviceWidget.GetControl("FRPInactiveMessage");
            if (controlInActive != null)
            {
                _FRPInactiveMessageCntrl = controlInActive as StaticTextBlock;
                if (_FRPInactiveMessageCntrl != null)
                {
                    _FRPInactiveMessageCntrl.Visible = false;
                }
            }

            (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.FRPInProgress);
            _ContControl = _DeviceWidget.GetControl("ContinueMeasuring");
            _LastControl = _DeviceWidget.GetControl("OutputHeldAtLastValue");
            _FaultControl = _DeviceWidget.GetControl("OutputHeldAtFault");
            // The three output options are disabled only when all three controls exist; they are
            // re-enabled together at the end of the run.
            if (_ContControl != null && _LastControl != null && _FaultControl != null)
            {
                _ContControl.Enabled = _LastControl.Enabled = _FaultControl.Enabled = false;
            }
            // Only the first true option is written. ContinueMeasuring writes
            // EnableFCFVerification 6 alone; the other two write OutputStateDuringFCFV 0 or 1,
            // followed by EnableFCFVerification 1.
            ItemValueCollection _ItemValueCollection = new ItemValueCollection();
            if (Convert.ToBoolean(_DataItemCollection["ContinueMeasuring"].UserValue))
            {
                _ItemValueCollection.Add(new ItemValue("EnableFCFVerification", 6));
            }
            else if (Convert.ToBoolean(_DataItemCollection["OutputHeldAtLastValue"].UserValue))
            {
                _ItemValueCollection.Add(new ItemValue("OutputStateDuringFCFV", 0));
                _ItemValueCollection.Add(new ItemValue("EnableFCFVerification", 1));
            }
            else if (Convert.ToBoolean(_DataItemCollection["OutputHeldAtFault"].UserValue))
            {
                _ItemValueCollection.Add(new ItemValue("OutputStateDuringFCFV", 1));
                _ItemValueCollection.Add(new ItemValue("EnableFCFVerification", 1));
            }

            // With none of the three options set, nothing is written and no timer or subscription
            // starts, while the page stays in the in-progress state.
            if (Convert.ToBoolean(_DataItemCollection["ContinueMeasuring"].UserValue) || Convert.ToBoolean(_DataItemCollection["OutputHeldAtLastValue"].UserValue) || Convert.ToBoolean(_DataItemCollection["OutputHeldAtFault"].UserValue))
            {
                //Validation check for AsyncIO
                if (_DeviceWidget.AsyncIO == null)
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : Verification value is Null");
                    return false;
                }
                //WriteAsync
                _DeviceWidget.AsyncIO.WriteAsync(new OperationContext { Priority = 1 }, _ItemValueCollection, delegate (WriteResponse writeResponse)
                {
                    //Validation check for Device or _DeviceWidget
                    if (_DeviceWidget == null || _DeviceWidget.Device == null)
                    {
                        _Log.Error("RunMeterVerificationMethod :: OnNext : Verification value is Null");
                        return;
                    }

                    //Validation check for WriteResponse
                    if (writeResponse == null || writeResponse.ResultCollection == null || _DeviceWidget == null)
                    {
                        _Log.Error("RunMeterVerificationMethod :: OnNext : WriteResponse value is Null");
                        return;
                    }
                    // Only a good status starts the timer. An error status goes to the widget's
                    // error handling and, when that returns true and a parent window exists,
                    // brings the window forward; any other status does nothing.
                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        _DeviceWidget.SetObject("FRPStarted", true);
                        // The interval is in milliseconds, so the subscription starts about 2
                        // seconds after the write; the handler stops and disposes the timer on its
                        // first tick, so it fires once.
                        _Timer = new Timer();
                        _Timer.Interval = 2000;
                        _Timer.Enabled = true;
                        _Timer.Start();
                        _Timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
                    }
                    else if (StatusCode.IsError(writeResponse.Status))
                    {
                        //Error Dialog for failed write to device
                        if (true == _DeviceWidget.HandleErrorWarningMessages(writeResponse))
                        {
                            if (null != _DeviceWidget.ParentWindow)
                            {
                                IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
                            }
                        }
                    }
                });
            }

            //Prompt For Device
            if (Convert.ToBoolean(_DataItemCollection["OutputHeldAtLastValue"].UserValue))
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : _DeviceWidget or Device is Null");
                    return false;
                }
                DataItem custodyTransfer = _DeviceWidget.GetItem("CustodyTransfer");
                DataItem t_custodyTransfer = _DeviceWidget.GetItem("T_CustodyTransfer");
                DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
                // Either missing value ends Execute with false; the asynchronous write already
                // issued is not affected.
                if ((custodyTransfer == null) || (custodyTransfer.Value == null))
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : custodyTransfer or custodyTransfer value is Null");
                    return false;
                }
                if ((writeProtect == null) || (writeProtect.Value == null))
                {
                    _Log.Error("RunMeterVerificationMethod :: OnNext : writeProtect or writeProtect value is Null");
                    return false;
                }
                // A missing or valueless t_custodyTransfer counts as not set.
                if (custodyTransfer.Value.ToString().Equals("True") || (t_custodyTransfer != null && t_custodyTransfer.Value != null && t_custodyTransfer.Value.ToString().Equals("True")))
                {
                    // The warning appears only when a custody transfer flag reads "True" and the
                    // write-protect code reads "1"; the parent window is then brought forward.
                    if ("1".Equals(writeProtect.Value.ToString()))
                    {
                        _DeviceWidget.Device.ShowUserDialog("res_writeProtectionEnabledMessage", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                        CompareAndDisplayMessage();
                    }
                }
            }
            // Execute returns false on every path, including a successful start; progress is
            // reported through the subscription, not through this result.
            return false;
        }
        /// <summary>
        /// Method For Focus Prompted
        /// </summary>

        private void CompareAndDisplayMessage()
        {
            // Brings the parent window to the foreground when there is one; it is called after
            // each dialog so the window regains focus.
            if (null != _DeviceWidget.ParentWindow)
            {
                IntPtr windowHandle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(windowHandle);
            }
        }
        /// <summary>
        /// OnTimerElapsed : 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            // Stopping and disposing the timer on its first tick makes the subscription setup run
            // once per write.
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
                _Timer = null;
            }
            // The started-message control anchors the thread: its dispatcher runs the subscription
            // setup on the thread that owns the control.
            _TextControl = _DeviceWidget.GetControl("FRPStartedMessage") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("RunMeterVerificationMethod :: OnTimerElapsed : FRPStartedMessage value is Null");
                return;
            }
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the Invoke branch is
            // the usual one; Invoke waits until SubscribeWidgetParameters has finished on the
            // control's thread.
            if (_TextControl.Dispatcher.CheckAccess())
            {
                SubscribeWidgetParameters();
            }
            else
            {
                _TextControl.Dispatcher.Invoke(new Action(() =>
                {
                    SubscribeWidgetParameters();
                }), null);
            }


        }
        /// <summary>
        /// SubscribeWidgetParameters
        /// </summary>
        private void SubscribeWidgetParameters()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("RunMeterVerificationMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }

            // A fresh GUID name gives each run its own subscription.
            _MVInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), _DeviceWidget.Device);
            // The handler is attached to this dispatcher wrapper's event rather than to the
            // subscription itself.
            UIDispatcher dispatcher = new SOLRELIO.DTM.UIDispatcher(_MVInProgressSubscription);
            // The handler acts on a publish only when all six of these items are in it.
            _MVInProgressSubscription.AddItem(new Item("AlgorithmProgress"));
            _MVInProgressSubscription.AddItem(new Item("AlgorithmState"));
            _MVInProgressSubscription.AddItem(new Item("StiffnessOutOfLimitsLPO"));
            _MVInProgressSubscription.AddItem(new Item("StiffnessOutOfLimitsRPO"));
            _MVInProgressSubscription.AddItem(new Item("AbortCode"));
            _MVInProgressSubscription.AddItem(new Item("StateAtAbort"));

            dispatcher.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(MVInProgressDeviceSubscriptionEvent);
            _MVInProgressSubscription.PublishingInterval = 1;
            _MVInProgressSubscription.Priority = 5;
            // The subscription is registered with the device before Subscribe; ending paths undo
            // this with Unsubscribe, then RemoveSubscription.
            _DeviceWidget.Device.AddSubscription(_MVInProgressSubscription);
            _MVInProgressSubscription.Subscribe();
        }

        /// <summary>
        /// Runs for each publish. It ignores the publish unless the status is good and all six
        /// items are present, keeps going while AbortCode is 0 and StateAtAbort is 1, and ends the
        /// run on any other combination.
        /// </summary>
        private void MVInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            //Validation check for Device or _DeviceWidget
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                // Without a widget or device, the subscription is only unsubscribed, since there
                // is no device to remove it from.
                _MVInProgressSubscription.Unsubscribe();
                _Log.Error("RunMeterVerificationMethod :: MVInProgressDeviceSubscriptionEvent : Verification value is Null");
                return;
            }

            //Validation check for Response or ResultCollection
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _MVInProgressSubscription.Unsubscribe();
                _DeviceWidget.Device.RemoveSubscription(_MVInProgressSubscription);
                _Log.Error("RunMeterVerificationMethod :: MVInProgressDeviceSubscriptionEvent : Response value is Null");
                return;
            }

            // The start button is disabled on every publish, so a second run can't be started
            // during this one; SetButtonStatesAfterFRPRun re-enables it.
            _StartFRP = _DeviceWidget.GetControl("RunFieldReferencePoint");
            if (_StartFRP != null)
            {
                _Btn = _StartFRP as ButtonControl;
                if (_Btn != null)
                {
                    _Btn.Enabled = false;
                }
            }
            IControl algorithmStateCntrl = _DeviceWidget.GetControl("SMVAlgorithmState");
            if (algorithmStateCntrl != null)
            {
                _AlgorithmCntrl = algorithmStateCntrl as StaticTextBlock;
                _AlgorithmCntrl.Visible = true;
            }
            _ProgressBarControl = _DeviceWidget.GetControl("AlgorithmProgress") as ProgressBar;

            //Validation check for algorithm state control
            if (_AlgorithmCntrl == null)
            {
                _MVInProgressSubscription.Unsubscribe();
                _DeviceWidget.Device.RemoveSubscription(_MVInProgressSubscription);
                _Log.Error("RunMeterVerificationMethod :: MVInProgressDeviceSubscriptionEvent : Verification value is Null");
                return;
            }
            // A publish with a bad status or a missing item is ignored, and the subscription keeps
            // running.
            if (StatusCode.IsGood(eventArgs.Response.Status) && eventArgs.Response.ResultCollection.Contains("AlgorithmProgress") && eventArgs.Response.ResultCollection.Contains("AbortCode") && eventArgs.Response.ResultCollection.Contains("StateAtAbort") && eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsLPO") && eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsRPO") && eventArgs.Response.ResultCollection.Contains("AlgorithmState"))
            {
                _Results = eventArgs.Response.ResultCollection;
                // AbortCode 0 with StateAtAbort 1 is the running state: the bar and state text are
                // updated here, and the later StateAtAbort 1 branch adds nothing.
                if (Convert.ToInt16(_Results["AbortCode"].Value) == 0 && Convert.ToInt16(_Results["StateAtAbort"].Value) == 1)
                {
                    Int32 AlgorithmProgress = Convert.ToInt32(_Results["AlgorithmProgress"].Value);
                    // Progress never moves backwards. With lastProgress at 40, a reported 35
                    // leaves the bar at 40, while 45 moves it and sets lastProgress to 45.
                    if (_ProgressBarControl != null && AlgorithmProgress >= lastProgress)
                    {
                        lastProgress = AlgorithmProgress;
                        _ProgressBarControl.SetValue(AlgorithmProgress);
                    }
                    Int32 AlgorithmState = Convert.ToInt32(_Results["AlgorithmState"].Value);
                    // The numeric AlgorithmState is matched against the AlgorithmStates
                    // enumeration; an unmatched value yields an empty label.
                    string toggleString = GetMeterVerificationStausString("AlgorithmStates", AlgorithmState.ToString());
                    _AlgorithmCntrl.SetLabelText(toggleString);
                }

                if (Convert.ToInt16(_Results["AbortCode"].Value) == 0)
                {
                    // StateAtAbort 16 ends the run; whether it counts as success depends on the
                    // two stiffness flags.
                    if (Convert.ToInt16(_Results["StateAtAbort"].Value) == 16)
                    {
                        lastProgress = -1;
                        _MVInProgressSubscription.Unsubscribe();
                        _DeviceWidget.Device.RemoveSubscription(_MVInProgressSubscription);
                        // Both flags at 0 mean success: FRPPass is set, and _IsFRPSuccess picks
                        // the reset or plain success text and popup. Any nonzero flag is reported
                        // as a failure.
                        if (Convert.ToInt16(_Results["StiffnessOutOfLimitsLPO"].Value) == 0 && Convert.ToInt16(_Results["StiffnessOutOfLimitsRPO"].Value) == 0)
                        {
                            string popmsg = _IsFRPSuccess ? _DeviceWidget.Device.ResourceProvider.GetString("ResetSuccessReferencePoint") : _DeviceWidget.Device.ResourceProvider.GetString("SuccessReferencePoint");
                            _AlgorithmCntrl.SetLabelText(popmsg); _ProgressBarControl.SetValue(100);
                            _AlgorithmCntrl.SetLabelText(popmsg);
                            _DeviceWidget.SetObject("FRPPass", true);
                            string buttonPopUp = _IsFRPSuccess ? "ResetFRPSuccessMessage" : "FRPSuccessMessage";

                            SetButtonStatesAfterFRPRun(buttonPopUp);

                        }
                        else
                        {
                            // A failure fills the bar, shows the failure popup, then replaces the
                            // state text with the inactive message.
                            _ProgressBarControl.SetValue(100);
                            SetButtonStatesAfterFRPRun("FRPFailedMessage");
                            _AlgorithmCntrl.Visible = false;
                            _FRPInactiveMessageCntrl.Visible = true;
                        }
                    }
                    else if (Convert.ToInt16(_Results["StateAtAbort"].Value) == 1)
                    {

                    }
                    else
                    {
                        // Any other StateAtAbort with AbortCode 0 is treated as a failed run.
                        lastProgress = -1;
                        _MVInProgressSubscription.Unsubscribe();
                        _DeviceWidget.Device.RemoveSubscription(_MVInProgressSubscription);
                        SetButtonStatesAfterFRPRun("FRPFailedMessage");
                        _AlgorithmCntrl.Visible = false;
                        _FRPInactiveMessageCntrl.Visible = true;
                    }
                }
                else
                {
                    // A nonzero AbortCode ends the run as failed, whatever StateAtAbort holds.
                    lastProgress = -1;
                    _MVInProgressSubscription.Unsubscribe();
                    _DeviceWidget.Device.RemoveSubscription(_MVInProgressSubscription);
                    SetButtonStatesAfterFRPRun("FRPFailedMessage");
                    _AlgorithmCntrl.Visible = false;
                    _FRPInactiveMessageCntrl.Visible = true;
                }
            }

        }
        /// <summary>
        /// Method to set Button States After FRP Run
        /// </summary>
        /// <param name="popupMessage"></param>
        public void SetButtonStatesAfterFRPRun(string popupMessage)
        {
            // Uses fields filled by Execute and the subscription handler: the progress bar, the
            // started message, the button and the three option controls. The dialog comes first,
            // then the window is brought forward, FRPCompleted is set and the meter factors are
            // read back before the controls are restored.
            _DeviceWidget.Device.ShowUserDialog(_DeviceWidget.ResourceProvider.GetString(popupMessage), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1, false);
            CompareAndDisplayMessage();
            _DeviceWidget.SetObject("FRPCompleted", true);
            // Refreshes the current factor items with the device's factors as they stand after the
            // run.
            SetLPORPOValues("SMVLPOMeterFactor", "SMVRPOMeterFactor");
            _ProgressBarControl.SetValue(0);
            _FRPStartedMessageCntrl.Visible = false;
            _Btn.Enabled = true;
            _ContControl.Enabled = _LastControl.Enabled = _FaultControl.Enabled = true;
            (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.Next);
        }
        /// <summary>
        /// Method For Meter Verification Toggle-Text 'AlgorithmState'
        /// </summary> 

        public string GetMeterVerificationStausString(string groupName, string code)
        {
            // Returns the localized label of the enumeration item whose value matches code, or an
            // empty string when the group or the item is not found.
            EnumerationDefinition enum_definition = Device.FDADeviceConfiguration.GetEnumeration(groupName);

            if (enum_definition != null)
            {
                EnumItemDefinition enum_item_definition = enum_definition.GetItemMatchingValue(code);

                if (enum_item_definition != null)
                {
                    return ResourceProvider.GetString(enum_item_definition.Label);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Method for updating report values with latest LPO & RPO values
        /// </summary>
        /// <param name="lpoItemName"></param>
        /// <param name="rpoItemName"></param>
        public void SetLPORPOValues(string lpoItemName, string rpoItemName)
        {
            _AsfoundLPO = _DeviceWidget.GetItem(lpoItemName);
            _AsfoundRPO = _DeviceWidget.GetItem(rpoItemName);
            // Nothing is written unless both items exist. The device reads always use
            // SMVLPOMeterFactor and SMVRPOMeterFactor, whatever names are passed. Called with the
            // AsFound names before a reset, it therefore keeps the pre-reset factors.
            if (_AsfoundLPO != null && _AsfoundRPO != null)
            {
                float LPOValue = _DeviceWidget.Device.ReadValue<float>("SMVLPOMeterFactor");
                float RPOValue = _DeviceWidget.Device.ReadValue<float>("SMVRPOMeterFactor");
                _AsfoundLPO.SetValue(LPOValue);
                _AsfoundRPO.SetValue(RPOValue);

            }
        }
    }
}
