/*
 * Asks the user to confirm stopping totalization and, on OK, writes false to the device's
 * "StartTotalization" item. It returns whether that write succeeded.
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
    internal class StopTotalsOperation : OperationBase, IOperation
    {
        public  StopTotalsOperation(IWidgetController deviceDataConfiguration, Logger logger)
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
            // Guards everything used below: the device for the dialog and the write, and the
            // widget for its window and resource strings.
            if (Device == null || _DeviceWidget == null || _DeviceWidget.ResourceProvider == null)
            {
                _Log.Error("StopTotalsOperation :: Execute : Device is Null");
                return false;
            }

            // The dialog offers OK and Cancel with Cancel as the default, so the user must choose
            // OK before anything is written.
            SOLRELIOMessageBoxResults results = Device.ShowUserDialog(_DeviceWidget.ResourceProvider.GetString("res_StopAllTotalizer"), _DeviceWidget.ResourceProvider.GetString("StopAllTotals"), SOLRELIOMessageBoxButtons.OKCancel, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2/*Cancel*/, true);

            // The parent window is brought forward after the dialog whatever the answer, before
            // the result is checked.
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(hWnd);
            }

            if (results == SOLRELIOMessageBoxResults.OK)
            {
                // Stopping uses the same item as starting, with false instead of true. An error
                // status counts as failure.
                result = !StatusCode.IsError(Device.Write("StartTotalization", false));
            }
            // False when the user cancels or the write reports an error; true only after an OK
            // whose write succeeded.
            return result;
        }

        #endregion
    }
}
