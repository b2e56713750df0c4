/*
 * Asks the user to confirm resetting all totals and, on OK, writes true to the device's
 * "ResetAllTotals" item. The return value tells whether that write succeeded. After ShowUserDialog
 * returns, the parent window, if present, is brought to the foreground whatever the answer.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using System;
using System.Text;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ResetAllTotalsOperation : OperationBase, IOperation
    {
        public ResetAllTotalsOperation(IWidgetController deviceDataConfiguration, Logger logger)
           : base(deviceDataConfiguration, logger)
        {
        }

        #region Methods

        /// <summary>
        /// Executes the required code after selecting in the device tree
        /// </summary>
        public  bool Execute()
        {
            bool result = false;
            // All three are needed: Device shows the dialog and does the write, and
            // ResourceProvider supplies the dialog text.
            if (Device == null || _DeviceWidget == null || _DeviceWidget.ResourceProvider == null)
            {
                _Log.Error("ResetAllTotalsOperation :: Execute : Device is Null");
                return false;
            }

            // Cancel is the default button, so accepting the default leaves the totals alone.
            SOLRELIOMessageBoxResults results = Device.ShowUserDialog(_DeviceWidget.ResourceProvider.GetString("res_ResetAllTotalizer"), _DeviceWidget.ResourceProvider.GetString("res_ResetAllTotals"), SOLRELIOMessageBoxButtons.OKCancel, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2/*Cancel*/, true);

            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(hWnd);
            }

            // On Cancel, or any answer other than OK, no write is made and false is returned.
            if (results == SOLRELIOMessageBoxResults.OK)
            {
                // An error status counts as failure.
                result = !StatusCode.IsError(Device.Write("ResetAllTotals", true));
            }
            return result;
        }

        #endregion Methods
    }
}
