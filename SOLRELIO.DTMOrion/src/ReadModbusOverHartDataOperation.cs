/*
 * Reads a Modbus-over-HART data value from the device at the address the user typed. Execute
 * checks that the address text is an integer, then synchronously writes the selected data type and
 * starting address to the device. It then starts an asynchronous read of the data type, address
 * and data value. On success the read response updates the widget items; otherwise it shows a
 * rejection dialog that lists the parameters. Execute returns before that response arrives.
 */
using System;
using System.Text;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTMOrion
{
    internal class ReadModbusOverHartDataOperation : OperationBase
    {
        /// <summary>
        /// The controller passed in supplies the address control, the AsyncIO used for the read,
        /// and the items that the response updates.
        /// </summary>
        IWidgetController Controller;
        public ReadModbusOverHartDataOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            Controller = deviceDataConfiguration;
        }

        /// <summary>
        /// Returns false when the controller, device or address control is missing, or when the
        /// text is not an integer; true only means that the read was started.
        /// </summary>
        public bool Execute()
        {
            
            if (Controller == null || Controller.Device == null)
                return false;

            TextControl txt = Controller.GetControl("ModbusStartingAddress") as TextControl;
            if (txt == null)
            {
                _Log.Debug("ReadModbusOverHartDataOperation :: Execute : ModbusStartingAddress is NULL. Returning false.");
                return false;
            }

            int startAddr = -1;
            string strAddr = txt.Text.Text;
            // The parsed number only serves as a check: the value written below comes from the
            // ModbusStartingAddress item, not from startAddr. Text such as 12a fails the check and
            // shows the input-mask warning.
            if (!Int32.TryParse(strAddr, out startAddr))
            {
                _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button3, false);
                if(_DeviceWidget.ParentWindow != null)
                {
                    IntPtr hwnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(hwnd);
                }
                return false;
            }

            DataItem dataTypeItem = _DeviceWidget.GetItem("ModbusHartDataType");
            DataItem startAddressItem = _DeviceWidget.GetItem("ModbusStartingAddress");
            // When no data type is set the write is skipped, but the read below still runs.
            if (dataTypeItem != null && dataTypeItem.Value != null)
            {
                ItemValueCollection valueCol = new ItemValueCollection();
                valueCol.Add(new ItemValue("ModbusOverHartDataType", dataTypeItem.Value));
                valueCol.Add(new ItemValue("ModbusOverHartStartingAddress", startAddressItem.Value));
                ItemResultCollection result = null;
                DiagnosticInfoCollection info = null;
                // The write runs with high priority and returns before the read below is issued;
                // its results and diagnostics are not inspected.
                Device.Write(new OperationContext { Priority = OperationPriority.High }, valueCol, out result, out info);
            }

            ItemCollection itemCol = new ItemCollection();
            itemCol.Add(new SOLRELIO.Data.Item("ModbusHartDataType"));
            itemCol.Add(new SOLRELIO.Data.Item("ModbusStartingAddress"));
            itemCol.Add(new SOLRELIO.Data.Item("ModbusDataValue"));
            ItemValueResultCollection readResults = new ItemValueResultCollection();
            IAsyncIO asyncReader = Controller.AsyncIO;

            asyncReader.ReadAsync(new OperationContext { Priority = OperationPriority.Normal }, itemCol,
                (SOLRELIO.Client.ReadResponse readResponse) =>
                {
                    // Checked again because the response arrives later, when the controller or
                    // device may no longer be set.
                    if (Controller == null || Controller.Device == null)
                        return;
                    if (readResponse != null && StatusCode.IsGood(readResponse.Status))
                    {
                        if (readResponse.ResultCollection != null)
                        {
                            Controller.UpdateItemsValue(readResponse.ResultCollection, readResponse.DiagnosticInfoColleciton);
                            Controller.ClearAllHotItems();
                        }
                    }
                    else
                    {
                        // The message starts with the rejection text, and parameter lines are
                        // added only when the first result carries a status message. Example: a
                        // failure with three results whose first result has a message gives three
                        // Parameter lines, one per item label, then one Response line translated
                        // from that first message.
                        StringBuilder txtMsg = new StringBuilder();
                        txtMsg.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected"));
                        if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Count > 0)
                        {
                            ItemValueResult itemValueResult = readResponse.ResultCollection.FirstOrDefault();
                            if (itemValueResult != null && !string.IsNullOrEmpty(itemValueResult.StatusCode.Message))
                            {
                                foreach (ItemValueResult itemValue in readResponse.ResultCollection)
                                {
                                    string itemName = _DeviceWidget.Device.GetLabelForItem(itemValue.Name);
                                    txtMsg.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + itemName);
                                }
                                txtMsg.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + _DeviceWidget.Device.ResourceProvider.GetString(itemValueResult.StatusCode.Message));
                                
                            }
                           
                        }
                        // After the dialog, the parent window is brought back to the foreground
                        // when one is set.
                        Controller.Device.ShowUserDialog(txtMsg.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button3, true);
                        if (Controller.ParentWindow != null)
                        {
                            IntPtr hwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                            DTMPopupWindow.SetForegroundWindow(hwnd);
                        }
                    }
                });
            return true;
        }

    }
}
