/*
 * Tracks a KDV health check that runs on the device and shows its result. KDVInProgressPage
 * subscribes to DEN_HealthCheckResult on entry and keeps waiting while the value is 4. Any other
 * value stops the subscription and routes the wizard to MethodCompletePage or ResultFlow. In the
 * ResultFlow case, a result resource key is stored in the WizardContainer. KDVResultPage later
 * reads that key and shows its localized text. Cancelling while the check is marked in progress
 * writes 0 to DEN_StartHealthCheck and routes to AbortedFlow.
 */
namespace SOLRELIO.OrionSGMBL
{
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
    using System.Linq;
    using System.Text;
    using SOLRELIO.Client;
    using System.Windows;
using SOLRELIO.DTM;

    class KDVInProgressPage : SOLRELIO.Controls.MethodPage
    {
        #region Private Data Members

        /// <summary>
        /// Created in MonitorHealthCheck and released by the event handler, AbortKDVOperation and
        /// Leave.
        /// </summary>
        SOLRELIO.Client.IDeviceDataSubscription _KDVHealthdataSubscription;

        /// <summary>
        /// The first subscription notification is dropped while this is true.
        /// </summary>
        private bool _IsFirst = true;

        /// <summary>
        /// Starts true and is cleared only when a final result is shown, which decides whether
        /// cancel aborts the check or just cancels.
        /// </summary>
        private bool _IsCalInProgress = true;

        #endregion


        public KDVInProgressPage(ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            base.Enter();
            // Next stays off from entry until the subscription handler or the abort write turns it
            // on.
            this.Wizard.SetButtonState(MethodPageButtonState.NextOff);
            //Monitor the Read back the KDV status till it get completed
            //and then onNext enable it and Next button enable it.
            MonitorHealthCheck();
        }

        public override void OnNext(LoadNextCallback callback)
        {
            base.OnNext(callback);
        }

        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            this.Wizard.IsCustomMethodAbort = true;
            this.Wizard.RemoveAllPages();
            // While the check counts as running, cancel writes the abort value and disables
            // Cancel. The callback is invoked before that asynchronous write completes.
            if (_IsCalInProgress == true)
            {
                AbortKDVOperation();
                if (this.Wizard != null)
                {
                    this.Wizard.SetButtonState(MethodPageButtonState.CancelOff);
                }
                this.Wizard.AddMethodPath("AbortedFlow");

                callback.Invoke();
            }
            else
            {
                this.Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }
        }

        public override void Leave()
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }
            // base.Leave is skipped when the controller or device is missing. Otherwise the
            // subscription created on entry is unsubscribed and removed from the device.
            base.Leave();
            _Log.Debug("KDVInProgressPage :: Leave");
            _KDVHealthdataSubscription.Unsubscribe();
            this.Controller.Device.RemoveSubscription(_KDVHealthdataSubscription);
        }

        #region Private Members

        private void MonitorHealthCheck()
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }

            // A new GUID names each subscription, so re-entering the page creates a separate
            // subscription.
            _KDVHealthdataSubscription = new SOLRELIO.Client.DeviceDataIntervalSubscription(
                Guid.NewGuid().ToString(), this.Controller.Device);

            // Events are routed through the UIDispatcher, and the handler below updates controls
            // and wizard state from them.
            UIDispatcher uiDispatcher = new UIDispatcher(_KDVHealthdataSubscription);
            _KDVHealthdataSubscription.AddItem(new SOLRELIO.Data.Item("DEN_HealthCheckResult"));
            uiDispatcher.DeviceSubscriptionEvent += KDVHealthCheck_SubscriptionEvent;
            _KDVHealthdataSubscription.PublishingInterval = 10;
            _KDVHealthdataSubscription.Priority = OperationPriority.High;
            this.Controller.Device.AddSubscription(_KDVHealthdataSubscription);
            // The item, handler, interval and priority are all set before the subscription is
            // registered and started.
            _KDVHealthdataSubscription.Subscribe();
        }

        public void KDVHealthCheck_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // The first notification is ignored whatever value it carries; evaluation starts with
            // the second.
            if (_IsFirst)
            {
                _IsFirst = false;
                return;
            }
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return ;
            }
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                return ;
            }

            if (eventArgs.Response.ResultCollection.Contains("DEN_HealthCheckResult"))
            {
                // A null value converts to 0 and is therefore handled as a pass.
                short calResult = Convert.ToInt16(eventArgs.Response.ResultCollection["DEN_HealthCheckResult"].Value);
                _Log.Debug(
                    "KDVInProgressPage :: KDVHealthCheck : StartKDV Method Subscription: DEN_HealthCheckResult value is " + calResult);
                // Value 4 keeps the subscription running and the page waiting.
                if (calResult == 4)
                {
                    _Log.Debug("KDVInProgressPage :: KDVHealthCheck : KDV is STARTED : INITIATED and is in progress");
                    _IsCalInProgress = true;
                }
                else
                {
                    _Log.Debug("KDVInProgressPage :: KDVHealthCheck : KDV is not IN PROGRESS");
                    _KDVHealthdataSubscription.Unsubscribe();
                    this.Controller.Device.RemoveSubscription(_KDVHealthdataSubscription);
                    // Value 5 shows the no-factory-calibration text and routes to
                    // MethodCompletePage without storing a result key.
                    if (calResult == 5)
                    {
                        StaticTextBlock InProgressControl = this.Controller.GetControl("KDVInProgress") as StaticTextBlock;
                        if (InProgressControl != null)
                        {
                            InProgressControl.SetLabelText(this.Controller.ResourceProvider.GetString("res_KDVNoFactoryCal"));
                        }
                        this.Wizard.AddMethodPath("MethodCompletePage");
                    }
                    else
                    {
                        // Mapping: 0 stores res_Passed, 2 stores res_failed, and 3 stores
                        // res_NotRun. Any other value, such as 1, stores nothing but still routes
                        // to ResultFlow.
                        if (calResult == 0)
                        {
                            SetCalibrationState(CalStatus.Success);
                        }
                        else if (calResult == 2)
                        {
                            SetCalibrationState(CalStatus.Failure);
                        }
                        else if (calResult == 3)
                        {
                            SetCalibrationState(CalStatus.ReadytoRun);
                        }
                        StaticTextBlock InProgressControl = this.Controller.GetControl("KDVInProgress") as StaticTextBlock;
                        if (InProgressControl != null)
                        {
                            InProgressControl.SetLabelText(this.Controller.ResourceProvider.GetString("res_KDVResult"));
                            // The in-progress flag is cleared only when the label control exists,
                            // so a missing control leaves cancel on the abort path.
                            _IsCalInProgress = false;
                        }
                        this.Wizard.AddMethodPath("ResultFlow");
                    }
                    // Next is enabled for every final value, including 5.
                    this.Wizard.SetButtonState(MethodPageButtonState.NextOn);
                }
            }
        }


        /// <summary>
        /// Stores a resource key, not displayed text; KDVResultPage resolves the key to a string.
        /// </summary>
        protected void SetCalibrationState(CalStatus calibrationStatus)
        {
            switch (calibrationStatus)
            {
                case CalStatus.ReadytoRun:
                    this.WizardContainer.SetValue("DEN_HealthCheckResult", "res_NotRun");
                    break;
                case CalStatus.Success:
                    this.WizardContainer.SetValue("DEN_HealthCheckResult", "res_Passed");
                    break;
                case CalStatus.Failure:
                    this.WizardContainer.SetValue("DEN_HealthCheckResult", "res_failed");
                    break;
                case CalStatus.InProgress:
                    this.WizardContainer.SetValue("DEN_HealthCheckResult", "res_InProgress");
                    break;
                case CalStatus.NoFactoryCal:
                    this.WizardContainer.SetValue("DEN_HealthCheckResult", "res_NoFactoryCal");
                    break;
            }
        }

        #endregion

        private void AbortKDVOperation()
        {
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }
            _Log.Info("Entering : KDVInProgressPage :: AbortKDVOperation.");

            // The subscription is stopped before the abort write, so no further result events
            // reach the handler.
            _KDVHealthdataSubscription.Unsubscribe();
            this.Controller.Device.RemoveSubscription(_KDVHealthdataSubscription);
            ItemValueCollection valueCollection = new ItemValueCollection();
            // Writing 0 to DEN_StartHealthCheck is the abort request; the method returns before
            // the device answers.
            valueCollection.Add(new ItemValue("DEN_StartHealthCheck", 0));
            this.Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = OperationPriority.High }, valueCollection, delegate(SOLRELIO.Client.WriteResponse writeResponse)
            {
                if ((this.Controller == null) || this.Controller.Device == null)
                {
                    return;
                }
                // Next is re-enabled whether or not the abort succeeded.
                this.Wizard.SetButtonState(MethodPageButtonState.NextOn);

                // Success needs a good status and a result entry for DEN_StartHealthCheck.
                if ((writeResponse!= null)&&SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status)
                    && (writeResponse.ResultCollection != null) && (writeResponse.ResultCollection.Contains("DEN_StartHealthCheck")))
                {
                    _Log.Debug("KDVInProgressPage :: AbortKDVOperation : AbortKDVOperation sucessful");
                }
                else
                {
                    ItemResult itemResult = null;
                    if ((writeResponse != null) && (writeResponse.ResultCollection != null) && (writeResponse.ResultCollection.Contains("DEN_StartHealthCheck")))
                    {
                        itemResult = writeResponse.ResultCollection["DEN_StartHealthCheck"];
                    }

                    string strErrMsg = string.Empty;
                    if (itemResult != null)
                    {
                        string parameter = this.Controller.Device.GetLabelForItem(itemResult.Name);
                        // The message joins the rejection text, the parameter's device label and
                        // the localized status message for that item.
                        strErrMsg = this.Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + this.Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + parameter + " \n"
                                  + this.Controller.Device.ResourceProvider.GetString("res_Response") + " : " + this.Controller.Device.ResourceProvider.GetString(itemResult.StatusCode.Message);
                    }

                    // With no per-item result the message stays empty, and no dialog is shown.
                    if (!string.IsNullOrEmpty(strErrMsg))
                    {
                        this.Controller.Device.ShowUserDialog(strErrMsg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                        if (this.Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                    }
                }

            });
            _Log.Info("Exiting : KDVInProgressPage :: AbortKDVOperation.");

        }

    }

    /// <summary>
    /// Shows the stored health check outcome and lets the user continue.
    /// </summary>
    class KDVResultPage : SOLRELIO.Controls.MethodPage
    {
        public KDVResultPage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            base.Enter();
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }

            // The key comes from SetCalibrationState and is translated through the device's
            // ResourceProvider.
            string resultStatus = Convert.ToString (this.WizardContainer.GetValue("DEN_HealthCheckResult"));
            if (string.IsNullOrEmpty(resultStatus) == false)
            {
                StaticTextBlock resultStaticText = this.Controller.GetControl("KDVResultStatus") as StaticTextBlock;
                if (resultStaticText != null)
                {
                    string result = this.Controller.Device.ResourceProvider.GetString(resultStatus);
                    resultStaticText.SetLabelText(result);
                }
            }
            // Next is enabled even when no result key was stored and the label is left unchanged.
            this.Wizard.SetButtonState(MethodPageButtonState.NextOn);

        }
    }
}
