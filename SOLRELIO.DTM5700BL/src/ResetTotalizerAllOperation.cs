/*
 * Resets one of seven device totalizers after the user confirms. One class serves several
 * operations: Execute reads the name of the bound operation definition, maps it to a confirmation
 * message and a single write item, shows an OK/Cancel dialog, and writes that item only when the
 * user chooses OK. OperationDefinition, Device, _DeviceWidget and _Log come from OperationBase and
 * must be set before Execute runs. The result is true only when the device write returns a status
 * code that is not an error.
 */
using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class ResetTotalizerAllOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public ResetTotalizerAllOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml ResetTotalizerAllOperation contains the logic to execute what is to be performed when user performs ResetTotalizerAllOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            // Stays false on every path that skips the write, including an unknown operation name
            // and a cancelled dialog.
            bool result = false;
            // The resource provider supplies both dialog texts, so without it the operation stops
            // before anything is shown or written.
            if (OperationDefinition == null || null == _DeviceWidget || null == _DeviceWidget.ResourceProvider)
            {
                _Log.Error("ResetTotalizerAllOperation :: Execute : Verfification is failed");
                return result;
            }
            var message = string.Empty;
            var requestObjects = new ItemValueCollection();
            // Names are matched exactly and case-sensitively. Example: for
            // ResetTotalizer3Operation, the ResetTotalOperation resource is formatted with the
            // res_configtotalizer3 text as its first format argument, and ResetConfigTotalizer3 =
            // true is queued.
            if (OperationDefinition.Name == "ResetTotalizer1Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"),_DeviceWidget.ResourceProvider.GetString("res_configtotalizer1"));
                // Reset Totalizer 1
                requestObjects.Add(new ItemValue("ResetConfigTotalizer1", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer2Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer2"));
                // Reset Totalizer 2
                requestObjects.Add(new ItemValue("ResetConfigTotalizer2", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer3Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer3"));
                // Reset Totalizer 3
                requestObjects.Add(new ItemValue("ResetConfigTotalizer3", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer4Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer4"));
                // Reset Totalizer 4
                requestObjects.Add(new ItemValue("ResetConfigTotalizer4", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer5Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer5"));
                // Reset Totalizer 5
                requestObjects.Add(new ItemValue("ResetConfigTotalizer5", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer6Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer6"));
                // Reset Totalizer 6
                requestObjects.Add(new ItemValue("ResetConfigTotalizer6", true));
            }
            else if (OperationDefinition.Name == "ResetTotalizer7Operation")
            {
                message = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configtotalizer7"));
                // Reset Totalizer 7
                requestObjects.Add(new ItemValue("ResetConfigTotalizer7", true));
            }
            else
            {
                // An unmatched name returns false without showing a dialog or writing to the
                // device.
                return result;
            }
            // Button2 is the default, which with OKCancel is Cancel, so pressing Enter does not
            // reset the totalizer.
            var view = Device.ShowUserDialog(message, _DeviceWidget.ResourceProvider.GetString("reset"),
                                             SOLRELIOMessageBoxButtons.OKCancel, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2, true);
            // Focus goes back to the parent window whatever the user chose, before the answer is
            // acted on.
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(windowHandle);
            }
            if (view == SOLRELIOMessageBoxResults.OK)
            {
                // Success requires a write status code that is not an error.
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                // Only the one queued item is written, at high priority. The per-item results and
                // diagnostics are not inspected; success depends on the overall status code alone.
                result = !StatusCode.IsError(Device.Write(new OperationContext() {Priority = OperationPriority.High}, requestObjects, out results, out diagnostics));
            }
            return result;
        }
    }
}
