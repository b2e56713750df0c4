/*
 * Checks the Modbus starting address typed into the device widget, then writes three bound items
 * (data type, starting address, data value) to the device asynchronously. If the address text does
 * not parse as an integer, a warning dialog is shown and nothing is written. On a good write
 * status the callback clears the widget's hot items. On an error status it shows a dialog listing
 * the rejected parameters and the first result's response text. Either dialog path brings the
 * parent window back to the foreground when there is one.
 */
using System;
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
using System.Text;

namespace SOLRELIO.DTMOrion
{
    internal class WriteModbusOverHartDataOperation : OperationBase, IOperation, IDisposable
    {
        public WriteModbusOverHartDataOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // A missing widget or device returns false, the same result as a failed address check.
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return false;
            }
            TextControl startingAddressControl = this._DeviceWidget.GetControl("ModbusStartingAddress") as TextControl;
            if (startingAddressControl == null)
            {
                _Log.Debug("WriteModbusOverHartDataOperation :: Execute : ModbusStartingAddress is NULL. Returning false.");
                return false;
            }

            int modbusStartingAddress = -1;
            string modbusStartingAddressTxt = startingAddressControl.Text.Text;
            // The parsed number only validates the text. The value sent comes from the bound data
            // item. For example, "12a" fails and shows the warning, while "40001" passes.
            if (!int.TryParse(modbusStartingAddressTxt, out modbusStartingAddress))
            {
                this._DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OKOnly, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                if (this._DeviceWidget.ParentWindow != null)
                {
                    // After the dialog closes, focus goes back to the parent window through its
                    // native handle.
                    IntPtr loginWindowPtr = DTMPopupWindow.GetWindowHandle(this._DeviceWidget.ParentWindow);
                    DTMPopupWindow.SetForegroundWindow(loginWindowPtr);
                }
                
                return false;
            }

            // The items are looked up by key in a WidgetController's bindable collection and added
            // in this order: data type, starting address, data value.
            DataItem modbusDataItem = ((this._DeviceWidget as WidgetController).BindableItemCollection["ModbusHartDataType"]) as DataItem;
            DataItem modbusStartAddrDataItem = ((this._DeviceWidget as WidgetController).BindableItemCollection["ModbusStartingAddress"]) as DataItem;
            DataItem modbusDataValueDataItem = ((this._DeviceWidget as WidgetController).BindableItemCollection["ModbusDataValue"]) as DataItem;
          
            ItemValueCollection itemColl = new ItemValueCollection();
            itemColl.Add(new ItemValue(modbusDataItem.Name, modbusDataItem.Value));
            itemColl.Add(new ItemValue(modbusStartAddrDataItem.Name, modbusStartAddrDataItem.Value));
            itemColl.Add(new ItemValue(modbusDataValueDataItem.Name, modbusDataValueDataItem.Value));
            
            if (itemColl.Count > 0)
            {
                OperationContext context = new OperationContext { Priority = 0 };

                // Execute returns as soon as the write is started. Acceptance or rejection is
                // reported only through this callback.
                this._DeviceWidget.AsyncIO.WriteAsync(context, itemColl, (writeResponse) =>
                    {
                        // The widget or device may be gone by the time the response arrives, so
                        // the callback exits quietly.
                        if (this._DeviceWidget == null || this._DeviceWidget.Device == null || writeResponse == null)
                        {
                            return;
                        }
                        // A status that is neither good nor an error shows no dialog and leaves
                        // the hot items in place.
                        if (!StatusCode.IsGood(writeResponse.Status))
                        {
                            if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(this._DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected"));

                                // Each result with a non-empty status message adds one line
                                // showing the device's display label for that item.
                                foreach (ItemResult result in writeResponse.ResultCollection)
                                {
                                    if (!string.IsNullOrEmpty(result.StatusCode.Message))
                                    {
                                        string UIParameter = this._DeviceWidget.Device.GetLabelForItem(result.Name);
                                        sb.AppendLine(this._DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + UIParameter);
                                    }
                                }

                                // Only the first result's message is used. It is looked up as a
                                // resource key and shown as the response.
                                if (writeResponse.ResultCollection.Any() && !string.IsNullOrEmpty(writeResponse.ResultCollection.FirstOrDefault().StatusCode.Message))
                                {
                                    sb.AppendLine(this._DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + this._DeviceWidget.Device.ResourceProvider.GetString(writeResponse.ResultCollection.FirstOrDefault().StatusCode.Message));
                                }

                                this._DeviceWidget.Device.ShowUserDialog(sb.ToString(), "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OKOnly, MessageBoxImage.Error, SOLRELIOMessageBoxDefaultButton.Button1, true);
                                if (this._DeviceWidget.ParentWindow != null)
                                {
                                    IntPtr loginWindowPtr = DTMPopupWindow.GetWindowHandle(this._DeviceWidget.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(loginWindowPtr);
                                }
                            }
                        }
                        else
                        {
                            // Clearing the hot items after a good write marks the pending edits as
                            // sent.
                            this._DeviceWidget.ClearAllHotItems();
                        }
                    });
            }
            // True means the write was started, not that the device accepted it.
            return true;
        }
    }
}
