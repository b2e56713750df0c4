/*
 * Sends a single clear-differential-auto-zero write to the connected device through the widget
 * controller given to the base operation, and turns the outcome into a boolean. Execute first
 * checks that the device and its widget exist, then writes the command and inspects the overall
 * status. On an error status it walks the per-item results, showing a localized dialog for each
 * rejected item and refocusing the parent popup window. The returned flag is false when the
 * device, widget or resource provider is missing or any item was rejected, and true otherwise.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Writes the clear-differential-auto-zero command and reports each rejected item to the user.
    /// </summary>
    internal class ClearDifferentialZeroOperationOperation : OperationBase
    {
        public ClearDifferentialZeroOperationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        public override bool Execute()
        {
            // Starts true, so only a rejected item in the loop below turns it false; an error
            // status whose items all report success still returns true.
            bool isExecutionInProgress = true;
            StatusCode responseStatus = StatusCode.Good;
            if (this.Device == null || this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                _Log.Error("ClearDifferentialZeroOperationOperation :: Execute : Device is Null");
                return false;
            }

            ItemValueCollection writeValues = new ItemValueCollection();
            writeValues.Add(new ItemValue("ClearDifferentialAutoZero", 1));
            // Writing 1 to "ClearDifferentialAutoZero" issues the command, at immediate priority.
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            // The overall status picks the path; the per-item results are read only when that
            // status is an error.
            responseStatus = this.Device.Write(new OperationContext { Priority = ClientPriority.Immediate }, writeValues, out results, out diagnostics);
            // A status that is neither good nor an error passes both checks and leaves the flag
            // true.
            if (StatusCode.IsGood(responseStatus))
            {
                isExecutionInProgress = true;
            }
            else if (StatusCode.IsError(responseStatus))
            {
                // The resource provider is needed to build the rejection text; without it the
                // error is only logged.
                if (this._DeviceWidget == null || this._DeviceWidget.Device == null || this._DeviceWidget.Device.ResourceProvider == null)
                {
                    _Log.Error("ClearDifferentialZeroOperationOperation :: Execute : Verification value is Null");
                    return false;
                }
                foreach (ItemResult iResult in results)
                {

                    // One dialog per rejected item, naming the parameter and the localized
                    // status message.
                    if (StatusCode.IsError(iResult.StatusCode))
                    {
                        // The item's status message is itself passed as a resource key, so its
                        // text is localized by the same provider as the labels.
                        string msg = this._DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected")+ " \n" + this._DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + iResult.Name + " \n" + this._DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + this._DeviceWidget.Device.ResourceProvider.GetString(iResult.StatusCode.Message);
                        this._DeviceWidget.Device.ShowUserDialog(msg, "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, System.Windows.MessageBoxImage.Hand, Common.SOLRELIOMessageBoxDefaultButton.Button3, true);
                        // Returns focus to the parent popup after the modal dialog closes.
                        if (this._DeviceWidget.ParentWindow != null)
                        {
                            var windowhandle = DTMPopupWindow.GetWindowHandle(this._DeviceWidget.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(windowhandle);
                        }
                        // With several rejected items each gets its own dialog, and the flag stays
                        // false once any one is seen.
                        isExecutionInProgress = false;

                    }

                }
            }

            return isExecutionInProgress;
        }
    }
}
