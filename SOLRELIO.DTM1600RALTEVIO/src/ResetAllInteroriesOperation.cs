/*
 * Asks the user to confirm resetting all inventories and, on Yes, writes true to the device's
 * ResetAllInventories item. The dialog's strings come from the widget's resource provider. The
 * parent window is brought back to the foreground once the dialog call returns.
 */
using System;
using System.Text;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System.Windows;
using SOLRELIO.DTM;
using System.Windows.Interop;
using SOLRELIO.Data;


namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ResetAllInteroriesOperation : OperationBase
    {

        public ResetAllInteroriesOperation(UI.IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
           
        }

        public bool Execute()
        {
            bool status = false;

            // All three objects are needed before the dialog appears: the device shows it, and the
            // resource provider supplies both of its strings.
            if (Device == null || _DeviceWidget == null || _DeviceWidget.ResourceProvider == null)
            {
                _Log.Error("ResetAllInteroriesOperation :: Execute : Device is Null");
                return false;
            }

            // Button2 of the YesNo pair, No, is the default button.
            SOLRELIOMessageBoxResults dr = Device.ShowUserDialog(_DeviceWidget.ResourceProvider.GetString("res_ResetAllInventories"), _DeviceWidget.ResourceProvider.GetString("res_ResetAllInventory"), SOLRELIOMessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2, true);

            // The parent window is returned to the foreground whatever the user answered.
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr wihnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(wihnd);
            }

            // Any answer other than Yes leaves status false and writes nothing.
            if (dr == SOLRELIOMessageBoxResults.Yes)
            {
                // One item is written at priority 1, and status is set from the write's status
                // code.
                status = !StatusCode.IsError(Device.Write("ResetAllInventories", true));
            }

            return status;
                
        }

        


       
    }
}
