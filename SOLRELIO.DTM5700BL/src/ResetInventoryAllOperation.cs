/*
 * Resets one of seven inventory totals, chosen by the exact name of the operation definition. It
 * builds a localized confirmation message and a single write item for that name, then asks the
 * user Yes or No. It brings the parent window back to the foreground and writes the item to the
 * device only on Yes. The result is true only when that write returns a status that is not an
 * error.
 */
using System;
using System.Windows;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM5700BL
{
    class ResetInventoryAllOperation : OperationBase, IOperation, IDisposable
    {
        public ResetInventoryAllOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // Stays false on every early exit: a missing definition, a missing widget or resource
            // provider, an unknown operation name, or a No answer.
            bool boolRes = false;

            if (null == OperationDefinition)
            {
                return boolRes;
            }

            // The resource provider is needed for both the message text and the dialog title, so
            // nothing proceeds without it.
            if (null == OperationDefinition || null == _DeviceWidget || null == _DeviceWidget.ResourceProvider)
            {
                _Log.Error("ResetInventoryAllOperation :: Execute : Verfification is failed");
                return boolRes;
            }

            string strMessage = string.Empty;
            ItemValueCollection pairs = new ItemValueCollection();

            // Example: the name "ResetInventory3Operation" fills the "ResetTotalOperation" format
            // string with the "res_configinventory3" text and queues ResetConfigInventory3 = true.
            // Names are compared with ==, which is exact and case-sensitive.
            if (OperationDefinition.Name == "ResetInventory1Operation")
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory1"));
                pairs.Add(new ItemValue("ResetConfigInventory1", true));
            }
            else if (OperationDefinition.Name == "ResetInventory2Operation")
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory2"));
                pairs.Add(new ItemValue("ResetConfigInventory2", true));
            }
            else if (OperationDefinition.Name == "ResetInventory3Operation")
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory3"));
                pairs.Add(new ItemValue("ResetConfigInventory3", true));
            }
            else if (OperationDefinition.Name == "ResetInventory4Operation")
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory4"));
                pairs.Add(new ItemValue("ResetConfigInventory4", true));
            }
            else if (OperationDefinition.Name == "ResetInventory5Operation")
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory5"));
                pairs.Add(new ItemValue("ResetConfigInventory5", true));
            }
            else if (OperationDefinition.Name == "ResetInventory6Operation") 
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory6"));
                pairs.Add(new ItemValue("ResetConfigInventory6", true));
            }
            else if (OperationDefinition.Name == "ResetInventory7Operation")
            {
                strMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("ResetTotalOperation"), _DeviceWidget.ResourceProvider.GetString("res_configinventory7"));
                pairs.Add(new ItemValue("ResetConfigInventory7", true));
            }
            else
            {
                // Any other name returns false before a dialog is shown or anything is written.
                return boolRes;
            }

            // The dialog is titled with the "reset" resource, offers Yes and No, and sets Button2
            // as the default.
            SOLRELIOMessageBoxResults decision = Device.ShowUserDialog(strMessage, _DeviceWidget.ResourceProvider.GetString("reset"), SOLRELIOMessageBoxButtons.YesNo, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button2, true);
            // Runs whatever the answer, right after ShowUserDialog returns, so focus goes back to
            // the parent window before the write.
            if (null != _DeviceWidget.ParentWindow)
            {
                IntPtr hwnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(hwnd);
            }

            if (decision == SOLRELIOMessageBoxResults.Yes)
            {
                // True only when the write status code is not an error.
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                // The Write is sent with Priority 1, and only the status code it returns decides
                // boolRes.
                boolRes = !StatusCode.IsError(Device.Write(new OperationContext { Priority = 1 }, pairs, out results, out diagnostics));
            }
            return boolRes;
        }
    }
}
