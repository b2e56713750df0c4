/*
 * Writes a Modbus request to the device and then reads the result back. The starting address typed
 * into the ModbusStartingAddress text control must first parse as an integer. The data type,
 * starting address, address type and data length items are then packed into a dictionary,
 * serialized to XML and written as the ModbusDataValue item. A ModbusDataValue read is then queued
 * asynchronously, and its callback either updates the item values or shows an error dialog listing
 * the rejected parameters.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ReadModbusOverHartDataOperation operation class for Device operations
    /// </summary>
    internal class ReadModbusOverHartDataOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the ReadModbusOverHartDataOperation class.
        /// </summary>
        public ReadModbusOverHartDataOperation(IWidgetController deviceDataConfiguration, Logger logger)             
            : base(deviceDataConfiguration, logger)
        {
            // Kept in a field of its own because the control lookup, item updates, hot-item
            // clearing and the asynchronous read all go through the controller, including from
            // inside the read callback.
            Controller = deviceDataConfiguration;
        }

        IWidgetController Controller;

        public bool Execute()
        {
            // The controller and _DeviceWidget must both exist, each with a device; otherwise
            // nothing is written or read.
            if (Controller == null || Controller.Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("ReadModbusOverHartDataOperation :: Execute : verification is failed.");
                return false;
            }

            TextControl txtModbusStartingAddress = Controller.GetControl("ModbusStartingAddress") as TextControl;

            if (txtModbusStartingAddress == null)
            {
                _Log.Error("ReadModbusOverHartDataOperation :: Execute : ModbusStartingAddress is null.");
                return false;
            }

            int validateStartingAddress = -1;

            // The parsed number is only a check: "12" passes, while "12a" or an empty box shows
            // the input-mask warning and stops. The value written below comes from the
            // ModbusStartingAddress data item, not from this text.
            if (!int.TryParse(txtModbusStartingAddress.Text.Text, out validateStartingAddress))
            {
                _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", Common.SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, Common.SOLRELIOMessageBoxDefaultButton.Button1, false);

                // After the warning, the parent window, when set, is brought back to the
                // foreground.
                if (_DeviceWidget.ParentWindow != null)
                {
                    IntPtr parentHwnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(parentHwnd);
                }
                return false;                
            }

            DataItem dataType = _DeviceWidget.GetItem("ModbusDataType");
            DataItem startingAddress = _DeviceWidget.GetItem("ModbusStartingAddress");
            DataItem addressType = _DeviceWidget.GetItem("AddressType");
            DataItem dataLength = _DeviceWidget.GetItem("DataLength");

            // If any of the four items or its value is missing, the write is skipped but the read
            // below still runs.
            if (dataType != null && dataType.Value != null && startingAddress != null && startingAddress.Value != null && addressType != null && addressType.Value != null && dataLength != null && dataLength.Value != null)
            {
                ItemValueCollection writeItems = new ItemValueCollection();
                Common.SerializableDictionary<string, object> dataCollection = new Common.SerializableDictionary<string, object>();

                dataCollection.Add("DataType", dataType.Value);
                dataCollection.Add("StartingAddress", startingAddress.Value);

                dataCollection.Add("AddressType", addressType.Value);
                dataCollection.Add("DataLength", dataLength.Value);

                // The ModbusDataValue item's formatter is set to the selected data type, as text,
                // before that item is read back.
                Controller.GetOrCreateBindableDataItem("ModbusDataValue").Definition.Formatter = Convert.ToString(dataType.Value);

                string serializedstring = string.Empty;

                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                    {
                        // The dictionary is serialized with XmlSerializer into the string writer;
                        // the resulting XML text is the value written.
                        XmlSerializer modbusSerializer = new XmlSerializer(dataCollection.GetType());
                        modbusSerializer.Serialize(xmlWriter, dataCollection);
                        serializedstring = stringWriter.ToString();
                        xmlWriter.Close();
                    }
                    stringWriter.Close();
                }

                writeItems.Add(new ItemValue("ModbusDataValue", serializedstring));

                ItemResultCollection results = null;
                Common.DiagnosticInfoCollection diagnositc = null;
                // The write's results and diagnostics are not examined, so the read is queued
                // whatever the write returned.
                Device.Write(new Common.OperationContext() { Priority = 1 }, writeItems, out results, out diagnositc);
            }

            Controller.ClearHotItem("ModbusDataValue");
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("ModbusDataValue"));

            // The callback runs when the read completes. Execute returns true at once after
            // queuing, so true means the read was requested, not that it succeeded.
            Controller.AsyncIO.ReadAsync(new Common.OperationContext() { Priority = 0 }, itemsToRead, (readResponse) =>
            {
                if (Controller == null || readResponse == null)
                {
                    _Log.Error("ReadModbusDataOperation :: Execute : Verification is failed.");
                    return;
                }

                // On a good status with results, the values and diagnostics are applied to the
                // items and every hot item is cleared.
                if (Common.StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection != null)
                {
                    Controller.UpdateItemsValue(readResponse.ResultCollection, readResponse.DiagnosticInfoColleciton);
                    Controller.ClearAllHotItems();
                }
                else
                {
                    StringBuilder transmitterMessage = new StringBuilder();

                    // Checked again inside the callback because these references are read when the
                    // response arrives.
                    if (Controller == null || Controller.Device == null || _DeviceWidget == null || _DeviceWidget.Device == null || _DeviceWidget.Device.ResourceProvider == null)
                    {
                        _Log.Error("ReadModbusDataOperation :: Execute : Verification is failed.");
                        return;
                    }

                    transmitterMessage.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected"));

                    // Example: with two results whose first carries a status message, the dialog
                    // text is the rejected line, two Parameter lines with each item's label, and
                    // one Response line from the first result's message resource. Without a
                    // message, only the rejected line is shown.
                    if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Count > 0)
                    {
                        ItemValueResult itemresult = readResponse.ResultCollection.FirstOrDefault<ItemValueResult>();
                        if (itemresult != null && !string.IsNullOrEmpty(itemresult.StatusCode.Message))
                        {
                            foreach (ItemValueResult results in readResponse.ResultCollection)
                            {
                                String label = _DeviceWidget.Device.GetLabelForItem(results.Name);
                                transmitterMessage.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + label);
                            }
                            transmitterMessage.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + _DeviceWidget.Device.ResourceProvider.GetString(itemresult.StatusCode.Message));
                        }
                    }
                    
                    // Shown for any read that is not good or has no results, provided the
                    // references checked above exist; the parent window is then brought to the
                    // front.
                    Controller.Device.ShowUserDialog(transmitterMessage.ToString(), "res_ApplicationTitle", Common.SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Error, Common.SOLRELIOMessageBoxDefaultButton.Button1, true);
                    
                    if (Controller.ParentWindow != null)
                    {
                        IntPtr parentHwnd = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(parentHwnd);
                    }
                }
            });
            return true;
        }
    }
}
