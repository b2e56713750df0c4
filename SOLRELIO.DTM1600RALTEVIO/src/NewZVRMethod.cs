/*
 * Runs a zero verification on the device as a wizard page. Next writes StartZeroVerification =
 * true, and on success a one-second timer delays the creation of an interval subscription on
 * zero_check_result and SmartZeroProgress. Each publish moves the CalibrationProgress bar to the
 * SmartZeroProgress value. Once progress reaches 100 and a further publish arrives,
 * zero_check_result selects a popup; result 1 offers an auto flow zero, which is written and then
 * polled until calibration stops. The fields are shared between these callbacks: IsZVRCompleted
 * stops further processing, IsPercentSet delays the result read by one publish, and _Callback
 * holds the Next callback that the result handlers finally invoke.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using NLog;
using System;
using System.Timers;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using System.Windows;
using SOLRELIO.Client;
using System.Windows.Threading;


namespace SOLRELIO.DTM1600RALTEVIO
{
    internal  class NewZVRMethod : MethodPage
    {
        /// <summary>
        /// Next callback saved by OnNext. It is invoked later by DisplayPopUpMessage, by the No
        /// answer to the fail dialog, or on communication loss.
        /// </summary>
        LoadNextCallback _Callback;
        /// <summary>
        /// One-shot delay timer. OnTimerElapsed stops, disposes and clears it on its first tick.
        /// </summary>
        Timer _Timer;
        StaticTextBlock _TextControl;
        IDeviceDataSubscription _MVInProgressSubscription;
        StaticTextBlock _Statictxtblk;
        /// <summary>
        /// Answer from the fail dialog. When it is assigned inside Dispatcher.Invoke, it can still
        /// be read right afterwards because Dispatcher.Invoke runs synchronously.
        /// </summary>
        SOLRELIOMessageBoxResults zeroResult;
        ProgressBar _ProgressBarControl;
        /// <summary>
        /// Last SmartZeroProgress value read from the device, compared against 96 and 100 below.
        /// </summary>
        ushort progressValue;
        /// <summary>
        /// Set on the first publish that reports 100, so zero_check_result is read on the next
        /// publish and not on the same one.
        /// </summary>
        bool IsPercentSet;
        /// <summary>
        /// Once true, the next publish unsubscribes and SubscribeWidgetParameters returns without
        /// subscribing.
        /// </summary>
        bool IsZVRCompleted;

        /// <summary>
        ///  Initializes a new instance of the <see cref="NewZVRMethod"/> class.
        /// </summary>
        /// <param name="logger">Logger associated with this instance.</param>
        public NewZVRMethod(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called when user clicks on next button.
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnNext(LoadNextCallback callback) 
        {
            // Stored before any check so the later asynchronous handlers can finish the page.
            _Callback = callback;
            if (Wizard != null)
            {
                Wizard.SetButtonState(MethodPageButtonState.NextAndCancelDisabled);
            }

            // The UI is switched to the progress view before the device checks and the write.
            HandleVisible();
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("NewZVRMethod :: OnNext : Verification value is Null");
                return;
            }

            if (((WidgetController)Controller).BindableItemCollection == null)
            {
                _Log.Error("NewZVRMethod :: OnNext :DataItem value is Null");
                return;
            }
            ItemValueCollection items = new ItemValueCollection() { new ItemValue("StartZeroVerification",true) };
            
            if (Controller.AsyncIO == null)
            {
                _Log.Error("NewZVRMethod :: OnNext : Verification value is Null");
                return;
            } 

            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, items , (writeResponse) => 
            {
                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("NewZVRMethod :: OnNext : Verification value is Null");
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null || Wizard == null)
                {
                    _Log.Error("NewZVRMethod :: OnNext : WriteResponse value is Null");
                    return;
                }
                if (writeResponse != null)
                {
                    var statuscode = StatusCode.IsError(writeResponse.Status);
                }
                // The subscription is not created here. The timer delays it by 1000 ms, and
                // OnTimerElapsed then builds it on the UI thread.
                if (StatusCode.IsGood(writeResponse.Status))
                    {
                    _Timer = new Timer();
                    _Timer.Interval = 1000;
                    _Timer.Enabled = true;
                    _Timer.Start();
                    _Timer.Elapsed += OnTimerElapsed;
                }
                else
                {
                    // A failed start leaves the page, drops all queued pages, sets the abort flag
                    // and routes to Process_Abort_Flow.
                    Controller.HandleErrorWarningMessages(writeResponse);
                    Leave();
                    Wizard.RemoveAllPages();
                    Wizard.IsCustomMethodAbort = true;
                    Wizard.AddMethodPath("Process_Abort_Flow");
                    callback.Invoke();
                }                                               
            });
        }
        #region Private Methods
        /// <summary>
        /// Handles the Visibility of the popUp Messages.
        /// </summary>
        private void HandleVisible()
        {
            Wizard.SetButtonState(MethodPageButtonState.NextAndCancelDisabled);
            Wizard.SetButtonState(MethodPageButtonState.Save);

            // ZeroVerification and the progress layout are shown only when
            // ChangingConfigWarningLayout exists. Without it nothing is shown and the bar is not
            // set.
            IControl warningMessageControl = Controller.GetControl("ChangingConfigWarningLayout");
            IControl prog = Controller.GetControl("ProgressLayout");
            if (warningMessageControl != null)
            {
                warningMessageControl.Visible = false;
                IControl ctrlZVR = Controller.GetControl("ZeroVerification");

                if (ctrlZVR != null)
                {
                    ctrlZVR.Visible = true;
                }
                if (prog != null)
                {
                    prog.Visible = true;
                }               
                if (ctrlZVR == null)
                {
                    _Log.Error("NewZVRMethod :: HandleVisible : ZeroVerification value is NULL.");
                    return;
                }
            }
            else
            {
                _Log.Error("NewZVRMethod :: HandleVisible :ChangingConfigWarningLayout is NULL.");
                return;
            }
            // Starts the bar at 2. SubscribeWidgetParameters later sets it to 5, and each publish
            // replaces that with the device progress.
            _ProgressBarControl = Controller.GetControl("CalibrationProgress") as ProgressBar;
            if (_ProgressBarControl != null)
            {
                _ProgressBarControl.SetValue(2);
            }
        }
        /// <summary>
        /// This Method is used to handle Timer events.
        /// </summary>
        /// <param name="sender">The object that generated the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_Timer != null)
            {
                _Timer.Stop();
                _Timer.Dispose();
                _Timer = null;
            }
            // The ZeroVerification text block supplies the dispatcher used for every later UI
            // call. If it is missing, the subscription is never created.
            _TextControl = Controller.GetControl("ZeroVerification") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("NewZVRMethod :: OnTimerElapsed : SmartVerificationStarted value is Null");
                return;
            }
           
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the subscription
            // setup is marshalled to the control's dispatcher.
            if (_TextControl.Dispatcher.CheckAccess())
            {
                SubscribeWidgetParameters();
            }
            else
            {
                _TextControl.Dispatcher.Invoke(() => SubscribeWidgetParameters());
            }

        }

        /// <summary>
        /// Called when the user select the Cancel button
        /// </summary>
        /// <param name="callback">Allows modification of the Wizard page.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {

            // Cancel clears the aborted flag and replaces the current method path with CancelFlow.
            // The failure paths set IsCustomMethodAbort instead.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }
        /// <summary>
        /// This Method is used to handle the event received from the zero verification progress Subscription
        /// </summary>
        /// <param name="sender">The object that generated the event.</param>
        /// <param name="eventArgs">The event arguments for the event.</param>
        private void MVInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (Controller == null || Controller.Device == null)
            {
                _MVInProgressSubscription.Unsubscribe();
                _Log.Error("NewZVRMethod :: MVInProgressDeviceSubscriptionEvent : Verification value is Null");
                return;
            }
            // A finished run or a malformed publish removes the subscription. Once IsZVRCompleted
            // is set, the very next publish ends polling.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || IsZVRCompleted)
            {
                _MVInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVInProgressSubscription);
                _Log.Error("NewZVRMethod :: MVInProgressDeviceSubscriptionEvent : Response value is Null");
                return;

            }
            // Progress is read through Device.ReadValue, not taken from the event's result
            // collection.
            progressValue = Controller.Device.ReadValue<ushort>("SmartZeroProgress");
           
            // _Statictxtblk is set in SubscribeWidgetParameters from the ZeroVerification control.
            // It is null when that control is not a StaticTextBlock, and polling then stops.
            if (_Statictxtblk == null)
            {
                _MVInProgressSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_MVInProgressSubscription);
                _Log.Error("NewZVRMethod :: MVInProgressDeviceSubscriptionEvent : Verification value is Null");
                return;
            }
            _ProgressBarControl = Controller.GetControl("CalibrationProgress") as ProgressBar;
            if (_ProgressBarControl != null)
            {
                _ProgressBarControl.SetValue((int)progressValue);
            }
            // Values from 97 to 99 are shown as 100; for example, 98 becomes 100. The result
            // itself is read only when progress is exactly 100.
            if (_ProgressBarControl != null && progressValue > 96)
            {
                _ProgressBarControl.SetValue(100);
            }
            
            if (_ProgressBarControl != null && progressValue == 100 && _TextControl != null)
            {
                _ProgressBarControl.SetValue(100);
                // On the first publish at 100 the handler returns. The next publish at 100 falls
                // through and reads zero_check_result.
                if (progressValue == 100 && !IsPercentSet)
                {
                    IsPercentSet = true;
                    return;
                }                
                {
                    var CalibrationResult = Controller.Device.ReadValue<ushort>("zero_check_result");
                    // Results 0, 2 and 3 each show one popup and finish the page through
                    // DisplayPopUpMessage. Result 1 asks whether to run an auto zero. Any other
                    // value does nothing, so the next publish at 100 reads the result again.
                    switch (CalibrationResult)
                    {
                        case 0:
                            DisplayPopUpMessage("ZeroVerifyPass");
                            break;
                        case 1:
                            // Marked completed before the dialog, so the next publish unsubscribes
                            // instead of handling the result again.
                            IsZVRCompleted = true;
                            if (_TextControl.Dispatcher.CheckAccess())
                            {
                                _ProgressBarControl.SetValue(100);
                                // Yes/No dialog with Button2 as the default; the answer is kept in
                                // zeroResult for the branch below.
                                zeroResult = Controller.Device.ShowUserDialog(Controller.ResourceProvider.GetString("ZeroVerifyFail"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button2, false);
                                if (Controller.ParentWindow != null)
                                {
                                    var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(hwnd);
                                }
                            }
                                
                            else
                                _TextControl.Dispatcher.Invoke(() => 
                                {
                                    _ProgressBarControl.SetValue(100);
                                zeroResult = Controller.Device.ShowUserDialog(Controller.ResourceProvider.GetString("ZeroVerifyFail"),"res_ApplicationTitle", SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Exclamation, SOLRELIOMessageBoxDefaultButton.Button2, false);
                                    if (Controller.ParentWindow != null)
                                {
                                    var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(hwnd);
                                }
                                });
                           // Yes writes PerformAutoFlowZero = 1. No marks the run completed and
                           // invokes the callback without calibrating.
                           if(zeroResult == SOLRELIOMessageBoxResults.Yes)
                            {
                                if (!StatusCode.IsGood(Controller.Device.Write("PerformAutoFlowZero", 1)))
                                {
                                    // A rejected write is reported as write protection when
                                    // byWriteProtectCode is 1, and as a transmitter rejection
                                    // otherwise. Both messages go through DisplayPopUpMessage,
                                    // which invokes the stored callback.
                                    if (Controller.Device.ReadValue<ushort>("byWriteProtectCode") == 1)
                                    {
                                        DisplayPopUpMessage("res_writeProtectionEnabledMessage");
                                        break;
                                    }
                                    DisplayPopUpMessage("res_TransmitterRejected");                                    
                                    break;
                                }
                                else
                                {
                                    bool IsCalibrationInProgress = false;
                                   
                                    // Reads 14_CalibrationInProgress repeatedly, with no delay,
                                    // until it is false. Communication loss is checked on every
                                    // pass.
                                    do
                                    {
                                        IsCalibrationInProgress = Controller.Device.ReadValue<bool>("14_CalibrationInProgress");
                                        if(IsDeviceCommunicationLost())
                                        {
                                            // On communication loss the wizard is advanced and
                                            // the calibration result is not reported.
                                            _Callback.Invoke();
                                            return;
                                        }                                      
                                    } while (IsCalibrationInProgress);                                   
                                    // After calibration finishes, the completion popup is shown
                                    // and ZVRFail is stored on the controller as true.
                                    DisplayPopUpMessage("ZeroCalComplete");
                                    Controller.SetObject("ZVRFail", true);
                                    _Log.Info("Zero Calibration completed.") ;
                                    break;
                                }
                            }
                            else
                            {
                                IsZVRCompleted = true;
                                _Callback.Invoke(); 
                            }                                                                                 
                            
                            break;
                        case 2:
                            DisplayPopUpMessage("ZeroBlockIneffective");
                            break;
                        case 3:
                            DisplayPopUpMessage("ZeroFaultActive");
                            break;
                    }


                }
            }
        }
        /// <summary>
        /// Returns true only when the device's data source reports CommStatus.Lost; a null device
        /// or data source counts as not lost. When _TextControl exists, the loss dialog is first
        /// shown on its dispatcher thread.
        /// </summary>
        public bool IsDeviceCommunicationLost()
        {
            if (Controller.Device != null && Controller.Device.DataSource != null && Controller.Device.DataSource.GetCommunicationStatus() == CommStatus.Lost)
            {
                if (_TextControl != null)
                {
                    if (_TextControl.Dispatcher.CheckAccess())
                    {
                        Controller.Device.ShowUserDialog(Controller.ResourceProvider.GetString("ZeroVerificationStoppedCommunicationLoss"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Generic, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button4, false);
                        if (Controller.ParentWindow != null)
                        {
                            var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                    }
                    else
                        _TextControl.Dispatcher.Invoke(() => 
                        { 
                            Controller.Device.ShowUserDialog(Controller.ResourceProvider.GetString("ZeroVerificationStoppedCommunicationLoss"), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Generic, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button4, false); 
                            if (Controller.ParentWindow != null)
                        {
                            var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                        });
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows a popup from a resource string with the bar forced to 100 and brings the parent
        /// window forward. It then marks the run completed and invokes the stored Next callback.
        /// Every result branch except No and communication loss ends here.
        /// </summary>
        private void DisplayPopUpMessage(string message)
        {
            if(_TextControl.Dispatcher.CheckAccess())
            {
                _ProgressBarControl.SetValue(100);
                Controller.Device.ShowUserDialog(Controller.ResourceProvider.GetString(message), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Generic, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button4, false);
            }                
            else
                _TextControl.Dispatcher.Invoke(() => 
                {
                    _ProgressBarControl.SetValue(100);
                    Controller.Device.ShowUserDialog(Controller.ResourceProvider.GetString(message), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Generic, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button4, false);
                });
            if (Controller.ParentWindow != null)
            {
                var hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(hwnd);
            }
            IsZVRCompleted = true;
            _Callback.Invoke();
        }
        /// <summary>
        /// Builds the progress subscription. It is called only from OnTimerElapsed, on the text
        /// block's dispatcher thread.
        /// </summary>
        private void SubscribeWidgetParameters()
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RunMeterVerificationMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }
            IControl _SRVStartedwidget = Controller.GetControl("ZeroVerification");
            if (_SRVStartedwidget == null || Wizard == null)
            {
                _Log.Error("RunMeterVerificationMethod :: SubscribeWidgetParameters : SmartVerificationStarted value is Null");
                return;
            }
            // Prevents a new subscription from being started after the run has already finished.
            if (IsZVRCompleted)
            {
                return;
            }
            _ProgressBarControl = Controller.GetControl("CalibrationProgress") as ProgressBar;
            if (_ProgressBarControl != null && !IsZVRCompleted)
            {
                _ProgressBarControl.SetValue(5);
            }
            _Statictxtblk = _SRVStartedwidget as StaticTextBlock;
            // Both items are subscribed, but the handler reads their values through
            // Device.ReadValue.
            _MVInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);
            var UiDispatcher = new UIDispatcher(_MVInProgressSubscription);
            _MVInProgressSubscription.AddItem(new Item("zero_check_result"));
            _MVInProgressSubscription.AddItem(new Item("SmartZeroProgress"));
            UiDispatcher.DeviceSubscriptionEvent += MVInProgressDeviceSubscriptionEvent;
            // Interval 1 and low priority, the same settings as the subscription on the abort
            // page.
            _MVInProgressSubscription.PublishingInterval = 1;
            _MVInProgressSubscription.Priority = (ushort)SubscriptionPriority.Low;
            Controller.Device.AddSubscription(_MVInProgressSubscription);
            _MVInProgressSubscription.Subscribe();
        }
        #endregion Private Methods
    }
}
