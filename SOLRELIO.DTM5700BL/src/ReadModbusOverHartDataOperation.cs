/*
 * Checks the starting address the user typed, then sends the chosen data type and starting address
 * to the device and reads back the data type, starting address and data value. Both the write and
 * the read are asynchronous. Execute returns once the write is queued, and a nested pair of
 * callbacks handles the device's answers. The read is started only from inside the write callback,
 * after a good write status. Either a rejected write or a rejected read ends in one error dialog
 * that names the affected parameters.
 */
using System.Linq;
using System.Text;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class is used to execute the Read HART tunneling Modbus Data Operation.
    /// </summary>
    internal class ReadModbusOverHartDataOperation : OperationBase, IOperation
    {
        /// <summary>
        /// This is the same controller passed to the base constructor. Execute and both callbacks
        /// take the device, session ID, async IO and parent window from it.
        /// </summary>
        IWidgetController Controller = null;

        #region Constructor & Initialization

        public ReadModbusOverHartDataOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            Controller = deviceDataConfiguration;
        }

        #endregion Constructor & Initialization

        /// <summary>
        /// Operation for Read tunnelled Modbus data.
        /// </summary>
        public bool Execute()
        {
            // If there is no controller or device, nothing is checked or sent, and Execute returns
            // false.
            if (Controller != null && Controller.Device != null)
            {
                TextControl txtStartingAddress = Controller.GetControl("ModbusStartingAddress") as TextControl;
                // If the starting address text box is missing from the current widgets, the
                // operation stops with only a debug log and no dialog.
                if (txtStartingAddress == null)
                {
                    _Log.Debug("ReadModbusOverHartDataOperation :: Execute : ModbusStartingAddress is NULL. Returning false.");
                    return false;
                }
                int iModbusStartingAddress = -1; //default value
                // The text must parse as a whole number within int range. For example, "12a", an
                // empty box or "3000000000" fails TryParse, and the user gets the input-mask
                // message without any device traffic.
                if (!int.TryParse(txtStartingAddress.Text.Text, out iModbusStartingAddress))
                {
                    _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask",
                    "res_ApplicationTitle",
                    SOLRELIOMessageBoxButtons.Ok,
                    MessageBoxImage.Exclamation,
                    SOLRELIOMessageBoxDefaultButton.Button1, false);

                    //To bring the window on top in case if minimised
                    if (_DeviceWidget.ParentWindow != null)
                    {
                        var handle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                        DTMPopupWindow.SetForegroundWindow(handle);
                    }

                    return false;
                }


                // The values sent to the device are taken from these widget data items.
                DataItem modbusOverHARTDataTypeDataItem = _DeviceWidget.GetItem("ModbusHartDataType");
                DataItem modbusOverHARTStartingAddressDataItem = _DeviceWidget.GetItem("ModbusStartingAddress");

                // Nothing is written when the data type item or its value is missing. Execute
                // still returns true in that case, so true means the input check passed, not that
                // a request was sent.
                if (modbusOverHARTDataTypeDataItem != null && modbusOverHARTDataTypeDataItem.Value != null)
                {
                    ItemValueCollection valueToWrite = new ItemValueCollection();
                    // The write uses the ModbusOverHart item names, while the read below asks for
                    // the widget's ModbusHartDataType and ModbusStartingAddress names.
                    valueToWrite.Add(new ItemValue("ModbusOverHartDataType", modbusOverHARTDataTypeDataItem.Value));
                    valueToWrite.Add(new ItemValue("ModbusOverHartStartingAddress", modbusOverHARTStartingAddressDataItem.Value));

                    // Execute does not wait for this write. Every later outcome, good or bad, is
                    // handled only inside this callback.
                    Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 0 }, valueToWrite, (DeviceWriteCallback)
                        delegate(WriteResponse writeResponse)
                        {
                            // A missing response or result collection ends the callback silently,
                            // with no read and no dialog.
                            if (writeResponse == null || writeResponse.ResultCollection == null) return;

                            // Only a good write status leads to the read. Any other status falls
                            // through to the rejection dialog in the else branch.
                            if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                            {
                                if (writeResponse.ResultCollection != null)
                                {
                                    ItemCollection lstItems = new ItemCollection();
                                    lstItems.Add(new Item("ModbusHartDataType"));
                                    lstItems.Add(new Item("ModbusStartingAddress"));
                                    lstItems.Add(new Item("ModbusDataValue"));

                                    // Unlike the write, the read carries the controller's session
                                    // ID. It asks for all three items so the data type, starting
                                    // address and data value widgets are refreshed together.
                                    Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 0, SessionID = Controller.SessionID }, lstItems,
                                        (DeviceReadCallback)delegate(ReadResponse readResponse)
                                        {
                                            // The controller or its device can be gone by the time
                                            // the read completes, so the callback then does
                                            // nothing.
                                            if (Controller == null || Controller.Device == null)
                                                return;

                                            if (readResponse != null && StatusCode.IsGood(readResponse.Status))
                                            {
                                                if (readResponse.ResultCollection != null)
                                                {
                                                    // The read values and their diagnostics go into the
                                                    // widget items, and then all hot items on the
                                                    // controller are cleared.
                                                    Controller.UpdateItemsValue(readResponse.ResultCollection, readResponse.DiagnosticInfoColleciton);
                                                    Controller.ClearAllHotItems();
                                                }
                                            }
                                            else
                                            {
                                                // The rejection text is built line by line, with the
                                                // same layout as the write failure branch below.
                                                StringBuilder msgfirst = new StringBuilder();
                                                msgfirst.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected"));
                                                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Count > 0)
                                                {
                                                    ItemValueResult firstItem = readResponse.ResultCollection.FirstOrDefault<ItemValueResult>();
                                                    // Parameter lines are added only when the first
                                                    // result carries a status message. Otherwise the
                                                    // dialog shows just the rejection line.
                                                    if (firstItem != null && !string.IsNullOrEmpty(firstItem.StatusCode.Message))//if no item is there, do not diplay parameter
                                                    {
                                                        foreach (ItemValueResult result in readResponse.ResultCollection)
                                                        {
                                                            string itemLabel = _DeviceWidget.Device.GetLabelForItem(result.Name);
                                                            msgfirst.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + itemLabel);
                                                        }
                                                        // Only the first result's message is shown, looked
                                                        // up as a resource key, even when several parameters
                                                        // are listed.
                                                        msgfirst.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + _DeviceWidget.Device.ResourceProvider.GetString(firstItem.StatusCode.Message));
                                                    }
                                                }

                                                // The dialog uses the hand icon and passes true as
                                                // the last argument, whereas the input-mask dialog
                                                // above passes false.
                                                Controller.Device.ShowUserDialog(msgfirst.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button1, true);

                                                //To bring the window on top in case if minimised
                                                if (Controller.ParentWindow != null)
                                                {
                                                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                                    DTMPopupWindow.SetForegroundWindow(handle);
                                                }

                                            }


                                        });

                                }
                            }
                            else
                            {
                                // For example, if the write is rejected with two results and the
                                // first has a status message, the text is the rejection line, then
                                // one "Parameter : label" line for each of the two items, then a
                                // single "Response : " line with the first item's translated
                                // message.
                                StringBuilder msg = new StringBuilder();
                                msg.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected"));
                                if (writeResponse != null && writeResponse.ResultCollection != null && writeResponse.ResultCollection.Count > 0)
                                {
                                    ItemResult firstItem = writeResponse.ResultCollection.FirstOrDefault<ItemResult>();
                                    if (firstItem != null && !string.IsNullOrEmpty(firstItem.StatusCode.Message))//if no item is there, do not diplay parameter
                                    {
                                        foreach (ItemResult result in writeResponse.ResultCollection)
                                        {
                                            string itemLabel = _DeviceWidget.Device.GetLabelForItem(result.Name);
                                            msg.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + itemLabel);
                                        }
                                        msg.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + _DeviceWidget.Device.ResourceProvider.GetString(firstItem.StatusCode.Message));
                                    }
                                }

                                // The dialog is shown through the controller's device, and the
                                // parent window is brought forward after it, as in the read
                                // failure branch.
                                Controller.Device.ShowUserDialog(msg.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.Ok, MessageBoxImage.Hand, SOLRELIOMessageBoxDefaultButton.Button1, true);

                                //To bring the window on top in case if minimised
                                if (Controller.ParentWindow != null)
                                {
                                    var handle = DTMPopupWindow.GetWindowHandle(Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(handle);
                                }

                            }
                        });
                }
            }
            else
            {
                return false;
            }

            // This is reached whenever the input check passes, whether or not a write was started.
            // The device's answer arrives later, in the callbacks.
            return true;

        }
    }
}
