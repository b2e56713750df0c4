/*
 * Starts the device health check when the user presses Next. OnNext writes 1 to
 * DEN_StartHealthCheck at high priority and lets the wizard advance normally only when the write
 * returns a good status together with a result for that item. Any other outcome builds an error
 * message and shows it in a dialog. It then brings the parent window forward and replaces every
 * queued page with the abort flow before advancing. Cancel removes only the current method path
 * and queues the cancel flow.
 */
namespace SOLRELIO.OrionSGMBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
using SOLRELIO.DTM;

    /// <summary>
    /// Wizard page that starts the health check by writing 1 to DEN_StartHealthCheck.
    /// </summary>
    class Takes20SecPage : SOLRELIO.Controls.MethodPage
    {
        public Takes20SecPage(ILogger logger)
            : base(logger)
        {
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Returning here leaves callback uncalled, so the wizard stays on this page.
            if ((this.Controller == null) || this.Controller.Device == null)
            {
                return;
            }

            // The next page watches DEN_HealthCheckResult, so this write must succeed before
            // moving on.
            ItemValueCollection valueCollection = new ItemValueCollection();
            valueCollection.Add(new ItemValue("DEN_StartHealthCheck", 1));
            if (this.Controller.Device != null)
            {
                _Log.Debug("Takes20SecPage :: StartKDVOperation : Writing 1 to DEN_StartHealthCheck");
                this.Controller.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext() { Priority = OperationPriority.High }, valueCollection, delegate(SOLRELIO.Client.WriteResponse writeResponse)
                {
                    // If the controller or device is gone when the write completes, the handler
                    // returns without calling callback.
                    if ((this.Controller == null) || this.Controller.Device == null)
                    {
                        return;
                    }

                    // Success needs a good overall status and a result for this item; a good
                    // status alone is not enough.
                    if ((writeResponse!=null ) && SOLRELIO.Common.StatusCode.IsGood(writeResponse.Status)&&
                        (writeResponse.ResultCollection != null)&&(writeResponse.ResultCollection.Contains("DEN_StartHealthCheck")))
                    {
                        callback.Invoke();
                    }
                    else
                    {
                        ItemResult itemResult = null;
                        // An item result, when present, gives a specific rejection reason for the
                        // dialog.
                        if ((writeResponse != null) && (writeResponse.ResultCollection != null) && (writeResponse.ResultCollection.Contains("DEN_StartHealthCheck")))
                        {
                            itemResult = writeResponse.ResultCollection["DEN_StartHealthCheck"];
                        }

                        string strErrMsg = string.Empty;
                        if (itemResult != null)
                        {
                            // The item name is turned into its display label, and the status
                            // code's Message is used as a resource key. The dialog therefore reads
                            // as the rejected text, then "Parameter : <label>", then "Response :
                            // <status text>", each on its own line.
                            string parameter = this.Controller.Device.GetLabelForItem(itemResult.Name);
                            strErrMsg = this.Controller.Device.ResourceProvider.GetString("res_TransmitterRejected") + " \n" + this.Controller.Device.ResourceProvider.GetString("res_Parameter") + " : " + parameter + " \n"
                                      + this.Controller.Device.ResourceProvider.GetString("res_Response") + " : " + this.Controller.Device.ResourceProvider.GetString(itemResult.StatusCode.Message);
                        }
                        else
                        {

                            // With no item result only a generic device-error message can be
                            // shown.
                            _Log.Debug("Takes20SecPage :: StartKDVOperation : Aborting due to field device error");
                            strErrMsg = this.Controller.Device.ResourceProvider.GetString("res_AbortingDueToFieldDeviceError");

                        }
                        // The caption is passed as the resource key res_ApplicationTitle, with one
                        // OK button and an error icon.
                        this.Controller.Device.ShowUserDialog(strErrMsg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                        
                        if (this.Controller.ParentWindow != null)
                        {
                            IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(this.Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowHandle);
                        }
                        // Any failure ends the method through the abort path instead of the
                        // progress page.
                        this.Wizard.RemoveAllPages();
                        this.Wizard.AddMethodPath("Process_Abort_Flow");
                        // Callback is invoked on failure too. Because only the abort path is
                        // queued at this point, advancing moves into it.
                        callback.Invoke();
                    }
                });
            }

        }

        /// <summary>
        /// Unlike StartViscosityCalibrationPage, this page does not call base.OnCancel before
        /// switching to the cancel flow.
        /// </summary>
        public override void OnCancel(SOLRELIO.UI.LoadCancelCallback callback)
        {
            this.Wizard.IsMethodAborted = false;
            this.Wizard.RemoveCurrentMethodPath();
            this.Wizard.AddMethodPath("CancelFlow");

            callback.Invoke();
        }
    }
}
