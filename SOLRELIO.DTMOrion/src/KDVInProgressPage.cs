/*
 * Watches the device's KDV health-check result while the check runs, then steers the wizard once
 * it ends. Enter disables the buttons and starts an interval subscription on the result item. Each
 * event after the first that carries the item is read as a CalStatus value. While the value stays
 * InProgress nothing changes. Any other value stops the subscription, updates the KDVInProgress
 * text and adds either the MethodCompletePage or the ResultFlow path, storing a resource key for
 * KDVResultPage to show. Cancel uses _IsCalInProgress to choose between aborting the running check
 * (writing 0 to DEN_StartHealthCheck) and a plain cancel.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// KDVInProgressPage.cs
    /// </summary>
    internal class KDVInProgressPage : MethodPage
    {
        /// <summary>
        /// Created in MonitorHealthCheck, then unsubscribed and removed from the device by the
        /// event handler, Leave and AbortKDVOperation. Leave and the abort use it directly, so they
        /// expect MonitorHealthCheck to have created it.
        /// </summary>
        private IDeviceDataSubscription _KDVHealthdataSubscription;
        /// <summary>
        /// Makes the handler drop the first subscription event without reading it.
        /// </summary>
        private bool _IsFirst = true;
        /// <summary>
        /// Starts true, so a cancel before any result aborts the check. It is set to false only
        /// when a final result reaches the KDVInProgress text block.
        /// </summary>
        private bool _IsCalInProgress = true;

        public KDVInProgressPage(ILogger logger) : base(logger) { }

        public override void Enter()
        {
            base.Enter();
            // The buttons stay disabled until a final result or a cancel changes their state.
            Wizard.SetButtonState(MethodPageButtonState.VisibleDisabled);
            MonitorHealthCheck();
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            base.OnNext(callback);
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            base.OnCancel(callback);

            // Clears the pages before exactly one of AbortedFlow or CancelFlow is added below.
            Wizard.IsCustomMethodAbort = true;
            Wizard.RemoveAllPages();
            // While the check is still running, the device is told to stop and the wizard takes
            // AbortedFlow. Once a result has been shown, CancelFlow is used instead.
            if (_IsCalInProgress == true)
            {
                AbortKDVOperation();
                if (Wizard != null)
                {
                    Wizard.SetButtonState(MethodPageButtonState.OpenInBackground);
                }

                Wizard.AddMethodPath("AbortedFlow");
                callback.Invoke();
                return;
            }

            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        public override void Leave()
        {
            // With no controller or device, Leave returns before base.Leave and leaves the
            // subscription in place.
            if (Controller == null || Controller.Device == null)
                return;

            base.Leave();
            _Log.Debug("KDVInProgressPage :: Leave");

            // The handler or the abort may already have stopped the subscription; it is
            // unsubscribed and removed here again.
            _KDVHealthdataSubscription.Unsubscribe();
            Controller.Device.RemoveSubscription(_KDVHealthdataSubscription);
        }

        private void MonitorHealthCheck()
        {
            if (Controller == null || Controller.Device == null)
                return;

            // Each subscription is named with a fresh GUID, so every Enter creates a separate one.
            _KDVHealthdataSubscription = new DeviceDataIntervalSubscription(System.Guid.NewGuid().ToString(), Controller.Device);
            var dispatcher = new DTM.UIDispatcher(_KDVHealthdataSubscription);

            _KDVHealthdataSubscription.AddItem(new Item(DTMConstants.KDV_HEALTHCHECK));

            dispatcher.DeviceSubscriptionEvent += KDVHealthCheck_SubscriptionEvent;
            // The result item is polled with a publishing interval of 10 and priority 0, set
            // before the subscription is added to the device and started.
            _KDVHealthdataSubscription.PublishingInterval = 10;

            _KDVHealthdataSubscription.Priority = 0;
            Controller.Device.AddSubscription(_KDVHealthdataSubscription);

            _KDVHealthdataSubscription.Subscribe();
        }

        public void KDVHealthCheck_SubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (_IsFirst)
            {
                _IsFirst = false;
                return;
            }

            if (Controller == null || Controller.Device == null)
                return;

            // Events with no response or result collection are ignored, and monitoring continues.
            if (eventArgs == null || eventArgs.Response == null
                || eventArgs.Response.ResultCollection == null)
                return;

            if (eventArgs.Response.ResultCollection.Contains(DTMConstants.KDV_HEALTHCHECK))
            {
                // Convert.ToInt16 throws on values outside the 16-bit range. The result is
                // compared against the CalStatus values below.
                int healthCheckResult = System.Convert.ToInt16(eventArgs.Response.ResultCollection[DTMConstants.KDV_HEALTHCHECK].Value);
                _Log.Debug("KDVInProgressPage :: KDVHealthCheck : StartKDV Method Subscription: " + DTMConstants.KDV_HEALTHCHECK + " value is " + healthCheckResult.ToString());
                // InProgress keeps the subscription running and leaves the page unchanged until a
                // later event.
                if (healthCheckResult == (int)CalStatus.InProgress)
                {
                    _Log.Debug("KDVInProgressPage :: KDVHealthCheck : KDV is STARTED : INITIATED and is in progress");
                    _IsCalInProgress = true;
                    return;
                }

                _Log.Debug("KDVInProgressPage :: KDVHealthCheck : KDV is not IN PROGRESS");

                // Any other value is final, so polling stops before the page is updated.
                _KDVHealthdataSubscription.Unsubscribe();
                Controller.Device.RemoveSubscription(_KDVHealthdataSubscription);

                // NoFactoryCal stores no result key and sends the wizard to MethodCompletePage.
                // _IsCalInProgress stays true, so a later cancel still takes the abort branch.
                if (healthCheckResult == (int)CalStatus.NoFactoryCal)
                {
                    StaticTextBlock kdvInProgress = Controller.GetControl("KDVInProgress") as StaticTextBlock;
                    if (kdvInProgress != null)
                    {
                        kdvInProgress.SetLabelText(Controller.ResourceProvider.GetString("res_KDVNoFactoryCal"));
                    }
                    Wizard.AddMethodPath("MethodCompletePage");
                }
                else
                {
                    // Binding health check value for KDV result
                    if (healthCheckResult == (int)CalStatus.Success)
                    {
                        SetCalibrationState(CalStatus.Success);
                    }
                    else if (healthCheckResult == (int)CalStatus.Failure)
                    {
                        SetCalibrationState(CalStatus.Failure);
                    }
                    else if (healthCheckResult == (int)CalStatus.ReadytoRun)
                    {
                        SetCalibrationState(CalStatus.ReadytoRun);
                    }

                    // By here a Success, Failure or ReadytoRun value has been stored. For example,
                    // Failure stores res_failed, shows res_KDVResult, adds ResultFlow and sets
                    // Finish, and KDVResultPage then shows the text for res_failed. A value
                    // matching none of the three stores nothing but still takes ResultFlow.
                    IControl kdvInProgress = Controller.GetControl("KDVInProgress");
                    StaticTextBlock kdvInProgressTextBlock = kdvInProgress as StaticTextBlock;
                    if (kdvInProgressTextBlock != null)
                    {
                        kdvInProgressTextBlock.SetLabelText(Controller.ResourceProvider.GetString("res_KDVResult"));
                        // Cleared only when the text block is found, so a cancel after that uses
                        // CancelFlow.
                        _IsCalInProgress = false;
                    }
                    Wizard.AddMethodPath("ResultFlow");
                }
                Wizard.SetButtonState(MethodPageButtonState.Finish);
            }
        }

        /// <summary>
        /// Maps a CalStatus to a resource key stored in the wizard container under the health-check
        /// item name. KDVResultPage reads that key back and shows its resource text. Values not
        /// listed leave the stored key unchanged.
        /// </summary>
        protected void SetCalibrationState(CalStatus calibrationStatus)
        {
            switch (calibrationStatus)
            {
                case CalStatus.ReadytoRun:
                    {
                        WizardContainer.SetValue(DTMConstants.KDV_HEALTHCHECK, "res_NotRun");
                    }
                    break;

                case CalStatus.Success:
                    {
                        WizardContainer.SetValue(DTMConstants.KDV_HEALTHCHECK, "res_Passed");
                    }
                    break;

                case CalStatus.Failure:
                    {
                        WizardContainer.SetValue(DTMConstants.KDV_HEALTHCHECK, "res_failed");
                    }
                    break;

                case CalStatus.NoFactoryCal:
                    {
                        WizardContainer.SetValue(DTMConstants.KDV_HEALTHCHECK, "res_NoFactoryCal");
                    }
                    break;

                case CalStatus.InProgress:
                    {
                        WizardContainer.SetValue(DTMConstants.KDV_HEALTHCHECK, "res_InProgress");
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops the polling and writes 0 to DEN_StartHealthCheck, the item Takes20SecPage sets to
        /// 1 to start the check. The response callback sets Finish whenever the controller and
        /// device are still present.
        /// </summary>
        private void AbortKDVOperation()
        {
            if (Controller == null || Controller.Device == null)
                return;

            _Log.Info("Entering : KDVInProgressPage :: AbortKDVOperation.");

            // Unsubscribe the subscription.
            _KDVHealthdataSubscription.Unsubscribe();
            Controller.Device.RemoveSubscription(_KDVHealthdataSubscription);

            var hotitems = new ItemValueCollection();
            hotitems.Add(new ItemValue("DEN_StartHealthCheck", 0));
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, hotitems, delegate (SOLRELIO.Client.WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null)
                    return;

                Wizard.SetButtonState(MethodPageButtonState.Finish);

                if (writeResponse != null && SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status)
                    && writeResponse.ResultCollection != null
                    && writeResponse.ResultCollection.Contains("DEN_StartHealthCheck"))
                {
                    _Log.Debug("KDVInProgressPage :: AbortKDVOperation : AbortKDVOperation sucessful");
                }
                else
                {
                    // A failed write whose response has no entry for the item leaves msgText
                    // empty, so no dialog appears.
                    ItemResult transmitterResult = null;
                    if (writeResponse != null && writeResponse.ResultCollection != null && writeResponse.ResultCollection.Contains("DEN_StartHealthCheck"))
                        transmitterResult = writeResponse.ResultCollection["DEN_StartHealthCheck"];

                    string msgText = string.Empty;
                    if (transmitterResult != null)
                    {
                        string label = Controller.Device.GetLabelForItem(transmitterResult.Name);
                        // if due to some field device errors DEN_StartHealthCheck write is failed then show message box
                        msgText = Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n"
                                  + Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + label + " \n"
                                  + Controller.Device.ResourceProvider.GetString("res_Response") + " : " + Controller.Device.ResourceProvider.GetString(transmitterResult.StatusCode.Message);
                    }

                    if (!string.IsNullOrEmpty(msgText))
                    {
                        Controller.Device.ShowUserDialog(msgText, "res_ApplicationTitle", SOLRELIO.Common.SOLRELIOMessageBoxButtons.OK, System.Windows.MessageBoxImage.Error, SOLRELIO.Common.SOLRELIOMessageBoxDefaultButton.Button1, true);
                        if (Controller.ParentWindow != null)
                        {
                            // Brings the parent window back to the front after the dialog.
                            System.IntPtr hWnd = DTM.DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTM.DTMPopupWindow.SetForegroundWindow(hWnd);
                        }
                    }
                }

            });
            _Log.Info("Exiting : KDVInProgressPage :: AbortKDVOperation.");
        }
    }
}
