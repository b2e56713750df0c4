/*
 * Runs a meter verification at last value as one wizard page and shows its progress and outcome in
 * the "SmartVerificationHeldAtLastValue" text control. The first Next writes two device items to
 * start the verification, waits two seconds on a timer, and then subscribes to five result items
 * whose updates drive the label text and the wizard buttons. A later Next only invokes the stored
 * callback. Cancel checks AlgorithmProgress: between 1 and 99 it writes an abort request and moves
 * to the "MVAbortFlow" path; otherwise it picks "MVCancelFlow" or "CancelFlow" by whether Next was
 * already clicked. The two flags, the subscription and the label control are shared across these
 * callbacks.
 */
using System;
using System.Timers;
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
    /// <summary>
    /// RunMeterVerificationAtLastValueMethod
    /// </summary>
    class RunMeterVerificationAtLastValueMethod : MethodPage
    {
        #region Private Data Members

        /// <summary>
        /// _Callback
        /// </summary>
        private LoadNextCallback _Callback;
        /// <summary>
        /// Two-second one-shot delay between a successful start write and the subscription; the
        /// Elapsed handler stops, disposes and clears it.
        /// </summary>
        private Timer _Timer;
        /// <summary>
        /// Label control looked up again on each use; the timer handler uses it only to reach its
        /// Dispatcher.
        /// </summary>
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Label the subscription handler writes progress and results into; set by
        /// SubscribeWidgetParameters before the subscription starts, so updates find it in place.
        /// </summary>
        private StaticTextBlock _Statictxtblk;
        /// <summary>
        /// Interval subscription for the five verification items; null until
        /// SubscribeWidgetParameters runs, so the cancel paths check it before unsubscribing.
        /// </summary>
        private IDeviceDataSubscription _MVAtLastValueInProgressSubscription;
        /// <summary>
        /// Latest result collection from a good subscription update that holds all five items.
        /// </summary>
        private ItemValueResultCollection _Results;
        /// <summary>
        /// Set on the first Next, before the start write is sent, so each later Next goes straight
        /// to the callback even if that write failed; Cancel also uses it to pick between
        /// "MVCancelFlow" and "CancelFlow".
        /// </summary>
        private bool _IsNextClicked;
        /// <summary>
        /// Once set by Cancel, subscription updates stop the subscription and keep the buttons
        /// disabled rather than updating the label.
        /// </summary>
        private bool _IsCancelClicked;
        #endregion


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RunMeterVerificationAtLastValueMethod"/> class
        /// </summary>
        /// <param name="logger"></param>
        public RunMeterVerificationAtLastValueMethod(ILogger logger)
            : base(logger)
        {
            // The same logger passed to the base constructor is kept in _Log for the error
            // messages below.
            _Log = logger;
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Enter
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            // Buttons start disabled; the start write's callback switches them to Cancel once the
            // verification has been started.
            if (Wizard != null)
                Wizard.SetButtonState(MethodPageButtonState.Disabled);
        }

        /// <summary>
        /// OnNext
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Stored on every call so the second Next can invoke it without calling back into this
            // setup.
            _Callback = callback;
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("RunMeterVerificationAtLastValueMethod :: OnNext : Verification value is Null");
                return;
            }
            // Casts Controller to WidgetController, so any other controller type makes this line
            // throw InvalidCastException.
            if (((WidgetController)Controller).BindableItemCollection == null)
            {
                _Log.Error("RunMeterVerificationAtLastValueMethod :: OnNext : dataItem value is Null");
                return;
            }

            if (!_IsNextClicked)
            {
                // Flag flips before the write, so a second Next while the write is pending takes
                // the else branch and invokes the callback.
                _IsNextClicked = true;
                // OutputStateDuringFCFV is written as 0 and EnableFCFVerification as 1 in a single
                // write, the request that starts the verification.
                ItemValueCollection _ItemValueCollection = new ItemValueCollection();
                _ItemValueCollection.Add(new ItemValue("OutputStateDuringFCFV", 0));
                _ItemValueCollection.Add(new ItemValue("EnableFCFVerification", 1));


                if (Controller.AsyncIO == null)
                {
                    _Log.Error("RunMeterVerificationAtLastValueMethod :: OnNext : Verification value is Null");
                    return;
                }
                // The write completes later on its own callback, so Controller, Device and Wizard
                // are checked again inside it instead of relying on the checks above.
                Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = OperationContextPriority.High }, _ItemValueCollection, (WriteResponse writeResponse) =>
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("RunMeterVerificationAtLastValueMethod :: OnNext : Verification value is Null");
                        return;
                    }
                    if ((writeResponse == null) || (writeResponse.ResultCollection == null) || (Wizard == null))
                    {
                        _Log.Error("RunMeterVerificationAtLastValueMethod :: OnNext : WriteResponse value is Null");
                        return;
                    }

                    // On a status that is not good nothing happens: the buttons stay as Enter left
                    // them and no timer or subscription is created.
                    if (StatusCode.IsGood(writeResponse.Status))
                    {
                        _TextControl = Controller.GetControl("SmartVerificationHeldAtLastValue") as StaticTextBlock;
                        if (_TextControl == null)
                        {
                            _Log.Error("RunMeterVerificationAtLastValueMethod :: OnNext : SmartVerificationHeldAtLastValue value is Null");
                            return;
                        }
                        _TextControl.SetLabelText(Controller.Device.ResourceProvider.GetString("SmartVerificationStarted"));
                        Wizard.SetButtonState(MethodPageButtonState.Cancel);
                        // System.Timers.Timer raises Elapsed on a worker thread, which is why
                        // OnTimerElapsed marshals to the control's Dispatcher before touching the
                        // UI.
                        _Timer = new Timer();
                        _Timer.Interval = 2000;
                        _Timer.Enabled = true;
                        _Timer.Start();
                        _Timer.Elapsed += OnTimerElapsed;

                    }
                });
            }
            else
            {
                // Second and later Next clicks just load the next page through the stored
                // callback.
                _Callback.Invoke();
            }

        }

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="callback"></param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The flag is set before any device I/O, so subscription updates arriving during the
            // abort write or read are handled by the cancel branch of the update handler.
            base.OnCancel(callback);

            _IsCancelClicked = true;
            if (Controller == null)
            {
                return;
            }

            // Abort is allowed only while progress is strictly between 0 and 100: a value of 50
            // allows it, while 0 or 100 leads to one of the plain cancel flows.
            bool canAbort = false;
            DataItem algorthmProgressDataItem = Controller.GetItem("AlgorithmProgress");
            int algorthmProgress;
            // Uses the value already cached on the data item when there is one; only when it is
            // missing does the else branch read AlgorithmProgress from the device first.
            if ((algorthmProgressDataItem != null) && (algorthmProgressDataItem.DeviceValue != null))
            {
                // Convert.ToInt16 throws OverflowException for numeric values outside the Int16
                // range.
                algorthmProgress = Convert.ToInt16(algorthmProgressDataItem.DeviceValue);
                if ((algorthmProgress > 0) && (algorthmProgress < 100))
                {
                    canAbort = true;
                }
                else
                {
                    canAbort = false;
                }

                if (canAbort)
                {
                    // EnableFCFVerification is written as 5 here, the same item that OnNext set to
                    // 1 to start the run.
                    ItemValueCollection _ItemValueCollection = new ItemValueCollection();
                    _ItemValueCollection.Add(new ItemValue("EnableFCFVerification", 5));

                    if (Controller.AsyncIO == null)
                    {
                        _Log.Error("RunMeterVerificationAtLastValueMethod :: OnCancel : Verification value is Null");
                        return;
                    }
                    // Only a good write status unsubscribes, marks the wizard Done, replaces the
                    // remaining pages with the "MVAbortFlow" path and invokes the cancel callback;
                    // on any other outcome the wizard stays on this page.
                    Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = OperationContextPriority.High }, _ItemValueCollection, (WriteResponse writeResponse) =>
                    {
                        if ((Controller == null) || (Controller.Device == null) || (Wizard == null))
                        {
                            _Log.Error("RunMeterVerificationAtLastValueMethod :: OnCancel : Verification value is Null");
                            return;
                        }

                        if ((writeResponse == null) || (writeResponse.ResultCollection == null))
                        {
                            _Log.Error("RunMeterVerificationAtLastValueMethod :: OnCancel : WriteResponse value is Null");
                            return;
                        }

                        if (StatusCode.IsGood(writeResponse.Status))
                        {
                            if (_MVAtLastValueInProgressSubscription != null)
                            {
                                _MVAtLastValueInProgressSubscription.Unsubscribe();
                                // The subscription is both stopped and removed from the device so
                                // that no further updates reach this page.
                                Controller.Device.RemoveSubscription(_MVAtLastValueInProgressSubscription);
                            }
                            Wizard.SetButtonState(MethodPageButtonState.Done);
                            Wizard.IsCustomMethodAbort = true;
                            Wizard.RemoveAllPages();
                            Wizard.AddMethodPath("MVAbortFlow");
                            callback.Invoke();
                        }

                    });
                    // Returns right away; the page change happens later in the write callback.
                    return;
                }
                else
                {
                    // The verification was started from this page, so the "MVCancelFlow" path is
                    // used; without a Next it is the generic "CancelFlow".
                    if (_IsNextClicked)
                    {
                        Wizard.IsCustomMethodAbort = true;
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("MVCancelFlow");
                        Wizard.SetButtonState(MethodPageButtonState.Disabled);
                        callback.Invoke();
                        return;
                    }
                    else
                    {

                        Wizard.IsCustomMethodAbort = true;
                        Wizard.RemoveAllPages();
                        Wizard.AddMethodPath("CancelFlow");
                        Wizard.SetButtonState(MethodPageButtonState.Disabled);
                        callback.Invoke();
                        return;
                    }
                }
            }
            else
            {
                // No cached progress value, so it is read from the device at normal priority
                // within the controller's session and the same abort-or-cancel decision is made in
                // the read callback.
                ItemCollection _ItemCollection = new ItemCollection();
                _ItemCollection.Add(new Item("AlgorithmProgress"));
                Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationContextPriority.Normal, SessionID = Controller.SessionID }, _ItemCollection, (ReadResponse readResponse) =>
                {
                    if ((Controller == null) || (Controller.Device == null) || (readResponse == null))
                    {
                        _Log.Error("Algorithm Progress :: OnNext : Controller is Null");
                        return;
                    }

                    // If the read status is not good or the value is absent, no path is chosen and
                    // the cancel callback is not invoked.
                    if (StatusCode.IsGood(readResponse.Status) && (readResponse.ResultCollection != null) && readResponse.ResultCollection.Contains("AlgorithmProgress") && readResponse.ResultCollection["AlgorithmProgress"].Value != null)
                    {

                        int calcProgress = Convert.ToInt16(readResponse.ResultCollection["AlgorithmProgress"].Value);
                        if (calcProgress > 0 && calcProgress < 100)
                            canAbort = true;
                        else
                            canAbort = false;


                        if (canAbort)
                        {
                            ItemValueCollection _ItemValueCollection = new ItemValueCollection();
                            _ItemValueCollection.Add(new ItemValue("EnableFCFVerification", 5));
                            if (Controller.AsyncIO == null)
                            {
                                _Log.Error("RunMeterVerificationAtLastValueMethod :: OnCancel : Verification value is Null");
                                return;
                            }
                            // Same abort write and "MVAbortFlow" switch as the cached-value branch
                            // above, here running after the read has returned.
                            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = OperationContextPriority.High }, _ItemValueCollection, (WriteResponse writeResponse) =>
                            {
                                if ((Controller == null) || (Controller.Device == null))
                                {
                                    _Log.Error("RunMeterVerificationAtLastValueMethod :: OnCancel : Verification value is Null");
                                    return;
                                }

                                if ((writeResponse == null) || (writeResponse.ResultCollection == null) || (Wizard == null))
                                {
                                    _Log.Error("RunMeterVerificationAtLastValueMethod :: OnCancel : WriteResponse value is Null");
                                    return;
                                }

                                if (StatusCode.IsGood(writeResponse.Status))
                                {
                                    if (_MVAtLastValueInProgressSubscription != null)
                                    {
                                        _MVAtLastValueInProgressSubscription.Unsubscribe();
                                        Controller.Device.RemoveSubscription(_MVAtLastValueInProgressSubscription);
                                    }
                                    Wizard.SetButtonState(MethodPageButtonState.Done);
                                    Wizard.IsCustomMethodAbort = true;
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("MVAbortFlow");
                                    callback.Invoke();
                                }
                            });
                            return;
                        }
                        else
                        {
                            // Unlike the cached-value branch, these cancel flows leave the button
                            // state unchanged.
                            if (Wizard != null)
                            {
                                if (_IsNextClicked)
                                {
                                    Wizard.IsCustomMethodAbort = true;
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("MVCancelFlow");
                                    callback.Invoke();
                                    return;
                                }
                                else
                                {

                                    Wizard.IsCustomMethodAbort = true;
                                    Wizard.RemoveAllPages();
                                    Wizard.AddMethodPath("CancelFlow");
                                    callback.Invoke();
                                    return;
                                }
                            }
                        }

                    }
                });


            }
        }

        #endregion Override Methods
        #region Private Methods


        /// <summary>
        /// Fires once, two seconds after a successful start write, and hands the subscription setup
        /// to the UI thread.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped and disposed on the first Elapsed so the subscription is set up only once.
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
            _TextControl = Controller.GetControl("SmartVerificationHeldAtLastValue") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("RunMeterVerificationAtLastValueMethod :: OnTimerElapsed : SmartVerificationHeldAtLastValue value is Null");
                return;
            }
            // CheckAccess is false on the timer's worker thread, so the setup is run synchronously
            // on the control's dispatcher thread through Invoke.
            if (!_TextControl.Dispatcher.CheckAccess())
                _TextControl.Dispatcher.Invoke(new Action(() => { SubscribeWidgetParameters(); }));
            else
                SubscribeWidgetParameters();
        }


        /// <summary>
        /// DeviceSubscriptionEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void MVAtLastValueInProgressDeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // After Cancel, each update stops the subscription and keeps the buttons disabled;
            // removal from the device is left to the abort write callback.
            if (_IsCancelClicked)
            {
                if (_MVAtLastValueInProgressSubscription != null)
                    _MVAtLastValueInProgressSubscription.Unsubscribe();

                if (Wizard != null)
                    Wizard.SetButtonState(MethodPageButtonState.Disabled);
            }
            else
            {

                // With no controller or device there is nothing to write to, so the subscription
                // is stopped and this update is dropped.
                if ((Controller == null) || (Controller.Device == null))
                {
                    _MVAtLastValueInProgressSubscription.Unsubscribe();
                    _Log.Error("RunMeterVerificationAtLastValueMethod :: MVAtLastValueInProgressDeviceSubscriptionEvent : Verification value is Null");
                    return;
                }

                if ((eventArgs == null) || (eventArgs.Response == null) || (eventArgs.Response.ResultCollection == null))
                {
                    _MVAtLastValueInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_MVAtLastValueInProgressSubscription);
                    _Log.Error("RunMeterVerificationAtLastValueMethod :: MVAtLastValueInProgressDeviceSubscriptionEvent : Response value is Null");
                    return;
                }

                if (_Statictxtblk == null)
                {
                    _MVAtLastValueInProgressSubscription.Unsubscribe();
                    Controller.Device.RemoveSubscription(_MVAtLastValueInProgressSubscription);
                    _Log.Error("RunMeterVerificationAtLastValueMethod :: MVAtLastValueInProgressDeviceSubscriptionEvent : Verification value is Null");
                    return;
                }

                // An update is used only when its status is good and it holds all five items; any
                // other update is ignored and the subscription keeps running.
                if (StatusCode.IsGood(eventArgs.Response.Status) && eventArgs.Response.ResultCollection.Contains("AlgorithmProgress") && eventArgs.Response.ResultCollection.Contains("AbortCode") && eventArgs.Response.ResultCollection.Contains("StateAtAbort") && eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsLPO") && eventArgs.Response.ResultCollection.Contains("StiffnessOutOfLimitsRPO"))
                {
                    _Results = eventArgs.Response.ResultCollection;
                    // AbortCode 0 with StateAtAbort 1 shows the progress text; for example
                    // AlgorithmProgress 40 fills the resource format's placeholder with "40".
                    if (Convert.ToInt16(_Results["AbortCode"].Value) == 0 && Convert.ToInt16(_Results["StateAtAbort"].Value) == 1)
                    {
                        string text = string.Format(Controller.Device.ResourceProvider.GetString("SmartVerificationInprogress"), _Results["AlgorithmProgress"].Value.ToString());
                        _Statictxtblk.SetLabelText(text);
                    }
                    if (Convert.ToInt16(_Results["AbortCode"].Value) == 0)
                    {
                        // StateAtAbort 16 with AbortCode 0 ends the run here: subscription stopped
                        // and removed, buttons set to Done, and the result label chosen.
                        if (Convert.ToInt16(_Results["StateAtAbort"].Value) == 16)
                        {
                            _MVAtLastValueInProgressSubscription.Unsubscribe();
                            Controller.Device.RemoveSubscription(_MVAtLastValueInProgressSubscription);
                            Wizard.SetButtonState(MethodPageButtonState.Done);
                            // The pass label needs both stiffness flags at 0; a non-zero value in
                            // either one shows the failed label.
                            if (Convert.ToInt16(_Results["StiffnessOutOfLimitsLPO"].Value) == 0 && Convert.ToInt16(_Results["StiffnessOutOfLimitsRPO"].Value) == 0)
                            {
                                _Statictxtblk.SetLabelText(Controller.Device.ResourceProvider.GetString("smart_meter_ver_pass_label"));
                            }
                            else
                                _Statictxtblk.SetLabelText(Controller.Device.ResourceProvider.GetString("smart_meter_ver_failed_label"));
                        }
                    }
                    else
                    {
                        // Any non-zero AbortCode ends the run as aborted, whatever StateAtAbort
                        // says.
                        _MVAtLastValueInProgressSubscription.Unsubscribe();
                        Controller.Device.RemoveSubscription(_MVAtLastValueInProgressSubscription);
                        Wizard.SetButtonState(MethodPageButtonState.Done);
                        // The abort code is mapped to a label through the device's
                        // "ReasonForAbortEnumeration"; if that enumeration or a matching item is
                        // missing, the label keeps its previous text, although the buttons are
                        // already Done.
                        EnumerationDefinition abortReasonEnumDef = Controller.Device.FDADeviceConfiguration.GetEnumeration("ReasonForAbortEnumeration");
                        if (abortReasonEnumDef != null)
                        {
                            EnumItemDefinition abortReason = abortReasonEnumDef.GetItemMatchingValue(Convert.ToInt16(_Results["AbortCode"].Value));
                            if (abortReason != null)
                            {
                                // The enumeration label is itself a resource key, so it is looked
                                // up again before being placed into the aborted message format.
                                string text = string.Format(Controller.Device.ResourceProvider.GetString("smart_meter_ver_aborted_label"), Controller.Device.ResourceProvider.GetString(abortReason.Label));
                                _Statictxtblk.SetLabelText(text);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Called on the UI thread from OnTimerElapsed; creates and starts the polling subscription
        /// whose updates go to MVAtLastValueInProgressDeviceSubscriptionEvent.
        /// </summary>
        private void SubscribeWidgetParameters()
        {
            if ((Controller == null) || (Controller.Device == null))
            {
                _Log.Error("RunMeterVerificationAtLastValueMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }

            IControl textControl = Controller.GetControl("SmartVerificationHeldAtLastValue");
            if(textControl == null)
            {
                _Log.Error("RunMeterVerificationAtLastValueMethod :: SubscribeWidgetParameters : Verification value is Null");
                return;
            }
            // A control that is not a StaticTextBlock leaves _Statictxtblk null, and each later
            // update then stops the subscription.
            _Statictxtblk = textControl as StaticTextBlock;

            // Cancel may have been clicked during the two-second delay; the buttons then stay
            // disabled instead of showing Cancel.
            if (_IsCancelClicked)
            {
                Wizard.SetButtonState(MethodPageButtonState.Disabled);
            }
            else
            {
                Wizard.SetButtonState(MethodPageButtonState.Cancel);
            }
            // A fresh GUID string is used as the subscription identifier for each setup.
            _MVAtLastValueInProgressSubscription = new DeviceDataIntervalSubscription(Guid.NewGuid().ToString(), Controller.Device);

            // The handler is attached to the UIDispatcher wrapping the subscription rather than to
            // the subscription itself, so updates are delivered through that dispatcher.
            UIDispatcher valuesUpdateDispatcher = new UIDispatcher(_MVAtLastValueInProgressSubscription);
            // These five items are exactly the ones the update handler requires before it acts on
            // an update.
            _MVAtLastValueInProgressSubscription.AddItem(new Item("AlgorithmProgress"));
            _MVAtLastValueInProgressSubscription.AddItem(new Item("StiffnessOutOfLimitsLPO"));
            _MVAtLastValueInProgressSubscription.AddItem(new Item("StiffnessOutOfLimitsRPO"));
            _MVAtLastValueInProgressSubscription.AddItem(new Item("AbortCode"));
            _MVAtLastValueInProgressSubscription.AddItem(new Item("StateAtAbort"));
            valuesUpdateDispatcher.DeviceSubscriptionEvent += MVAtLastValueInProgressDeviceSubscriptionEvent;
            _MVAtLastValueInProgressSubscription.PublishingInterval = 1;
            _MVAtLastValueInProgressSubscription.Priority = OperationContextPriority.Normal;
            // The subscription is registered with the device before Subscribe starts it, and the
            // cancel and completion paths undo it in reverse: Unsubscribe, then
            // RemoveSubscription.
            Controller.Device.AddSubscription(_MVAtLastValueInProgressSubscription);
            _MVAtLastValueInProgressSubscription.Subscribe();
        }
        #endregion
    }
}
