/*
 * Resets one of seven device inventories, chosen by the operation definition's name, after asking
 * the operator to confirm. Execute validates the operation, widget, device and resource provider.
 * It then maps the name to a localized prompt and a single boolean set point. It shows a Yes/No
 * dialog, brings the parent window back to the front, and writes the set point only on Yes. Any
 * unknown name or failed check returns false without showing a dialog.
 */
using System;
using System.Text;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ResetInventoryAllOperation : OperationBase ,SOLRELIO.Common.IOperation
    {
        #region Constructor
        public ResetInventoryAllOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }
        #endregion Constructor
        #region Private Methods

        /// <summary>
        /// Returns true only when the operator confirms and the write reports success.
        /// </summary>
        public bool Execute()
        {

            // Starts as false and only becomes true through the device write below. Every early
            // return therefore reports failure.
            bool mReturn = false;
		
            // A missing operation definition returns false here without logging. The combined
            // check below logs for the remaining null cases.
            if (OperationDefinition == null)

            {
                return mReturn;
            }

            //verify base operation type, widget, device, resourceprovider are not  null
            if ((OperationDefinition == null) || (_DeviceWidget == null) || (Device == null) || (_DeviceWidget.ResourceProvider == null))
            {
                _Log.Error("ResetInventoryAllOperation :: Execute : Verfification is failed");
                return mReturn;
            }

            SOLRELIOMessageBoxResults userConfirmResult = SOLRELIOMessageBoxResults.No; 
            string message = string.Empty;
            ItemValueCollection setPoints = new ItemValueCollection();

            // Each branch formats the shared "ResetTotalOperation" pattern with that inventory's
            // display-name resource and queues exactly one set point. For example,
            // "ResetInventory3Operation" uses "res_configinventory3" for the prompt and adds
            // ResetConfigInventory3 = true.
            if (OperationDefinition.Name == "ResetInventory1Operation")
            {

                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory1"));
                setPoints.Add(new ItemValue("ResetConfigInventory1", true));

            }
            else if (OperationDefinition.Name == "ResetInventory2Operation")
            {

                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory2"));
                setPoints.Add(new ItemValue("ResetConfigInventory2", true));
            }
            else if (OperationDefinition.Name == "ResetInventory3Operation")
            {
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory3"));
                setPoints.Add(new ItemValue("ResetConfigInventory3", true));

            }
            else if (OperationDefinition.Name == "ResetInventory4Operation")
            {
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory4"));
                setPoints.Add(new ItemValue("ResetConfigInventory4", true));
            }
            else if (OperationDefinition.Name == "ResetInventory5Operation")
            {
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory5"));
                setPoints.Add(new ItemValue("ResetConfigInventory5", true));
            }
            else if (OperationDefinition.Name == "ResetInventory6Operation")
            {
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory6"));
                setPoints.Add(new ItemValue("ResetConfigInventory6", true));
            }
            else if (OperationDefinition.Name == "ResetInventory7Operation")
            {
                message = String.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory7"));
                setPoints.Add(new ItemValue("ResetConfigInventory7", true));
            }
            else
            {
                // A name that matches none of the seven cases exits quietly, with no dialog, no
                // log and no write.
                return mReturn;
            }

             // The Yes/No dialog puts the default on the second button, so a reset only happens on
             // an explicit Yes.
             userConfirmResult = Device.ShowUserDialog(message,
                _DeviceWidget.ResourceProvider.GetString("reset"),
                SOLRELIOMessageBoxButtons.YesNo,
                MessageBoxImage.Asterisk,
                SOLRELIOMessageBoxDefaultButton.Button_2,
                true);

            // After the dialog closes, the parent window is brought back to the foreground,
            // whichever answer was given.
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(windowHandle);
            }
            if (userConfirmResult == SOLRELIOMessageBoxResults.Yes)
            {
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                // The write uses priority 1, and success is the inverse of StatusCode.IsError on
                // the returned status. Per-item results and diagnostics are not inspected.
                mReturn = !StatusCode.IsError(Device.Write(new OperationContext() { Priority = 1 }, setPoints, out results, out diagnostics));
            }

            return mReturn;
        }

#endregion Private Methods


    }
}
