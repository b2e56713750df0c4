/*
 * Gathers the Modbus request fields bound to the widget (data type, starting address, address
 * type, data length and data). It packs them into an XML-serialized dictionary and writes that
 * string to the device as the single item "ModbusDataValue". Execute first checks that the
 * starting-address text parses as an integer, and shows an input-mask dialog if it does not. The
 * write is asynchronous. Its callback either clears the widget's hot items on success or builds
 * and shows a rejection message naming the parameters that reported errors.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
    using System.Windows;
	using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.UI;
    using System.Linq;
	using System.Xml.Serialization;
	using System.IO;
	using System.Xml;
    using System.Text;
	using NLog;
	using System;
	using SOLRELIO.DeviceUI;

    /// <summary>
    ///  Implementation for WriteModbusOverHartDataOperation.
    /// </summary>
    internal class WriteModbusOverHartDataOperation : OperationBase
    {
        public WriteModbusOverHartDataOperation(IWidgetController deviceDataConfiguration, Logger logger) :
             base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Returns false when the controller, device or address control is missing, or when the
        /// address text is not an integer. Otherwise it returns true, whether or not a write was
        /// issued or later succeeds.
        /// </summary>
        public bool Execute()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return false;
            }

            TextControl txtStartingAddress = _DeviceWidget.GetControl("ModbusStartingAddress") as TextControl;
            if (txtStartingAddress == null)
            {
                return false;
            }

            int startingAddress = -1;
            // Checks that the typed address is an integer, so "12a" fails and shows the input-mask
            // dialog while "40001" passes.
            if (!int.TryParse(txtStartingAddress.Text.Text, out startingAddress))
            {
                _DeviceWidget.Device.ShowUserDialog(
                    "res_CharacterDoesNotMatchInputMask",
                    "res_ApplicationTitle",
                     SOLRELIOMessageBoxButtons.OK,
                   System.Windows.MessageBoxImage.Exclamation,
                    SOLRELIOMessageBoxDefaultButton.Button3, false);

                // Refocuses the parent popup window after the dialog has been shown.
                if (_DeviceWidget.ParentWindow != null)
                {
                    System.IntPtr handle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                    SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(handle);
                }

                return false;
            }

            // The cast requires the controller to be a WidgetController, and each "as DataItem"
            // gives null when the entry is not a DataItem.
            DataItem itemDatatype = ((WidgetController)_DeviceWidget).BindableItemCollection["ModbusDataType"] as DataItem;
            DataItem itemModbusStartingAddress = ((WidgetController)_DeviceWidget).BindableItemCollection["ModbusStartingAddress"] as DataItem;
            DataItem itemAddressType = ((WidgetController)_DeviceWidget).BindableItemCollection["AddressType"] as DataItem;
            DataItem itemDataLength = ((WidgetController)_DeviceWidget).BindableItemCollection["DataLength"] as DataItem;
            DataItem itemModbusDataValue = ((WidgetController)_DeviceWidget).BindableItemCollection["ModbusDataValue"] as DataItem;

            // All four descriptive fields need values, while the data value is optional and is
            // sent as null when missing. If any required field is empty, nothing is written but
            // Execute still returns true.
            if (itemDatatype != null && itemDatatype.Value != null &&
                itemModbusStartingAddress != null && itemModbusStartingAddress.Value != null &&
                itemAddressType != null && itemAddressType.Value != null &&
                itemDataLength != null && itemDataLength.Value != null)
            {
                //encoding Starting Address value in  ModbusDataValue Signal.
                ItemValueCollection valuesToWrite = new ItemValueCollection();
                // These keys name the entries inside the serialized XML, so renaming one changes
                // the payload that is written.
                SerializableDictionary<string, object> serializedModbusDataValue = new SerializableDictionary<string, object>();
                serializedModbusDataValue["DataType"] = itemDatatype.Value;
                serializedModbusDataValue["StartingAddress"] = itemModbusStartingAddress.Value;
                serializedModbusDataValue["AddressType"] = itemAddressType.Value;
                serializedModbusDataValue["DataLength"] = itemDataLength.Value;
                serializedModbusDataValue["Data"] = itemModbusDataValue != null ? itemModbusDataValue.Value : null;
                DataItem modbusDataValue = _DeviceWidget.GetOrCreateBindableDataItem("ModbusDataValue");
                // The null check above rules out a null data type, so Convert.ToString yields that
                // value's text here.
                modbusDataValue.Definition.Formatter = Convert.ToString(itemDatatype.Value);

                string serializedPropertyValue = string.Empty;
                // XmlSerializer writes the dictionary through an XmlWriter into an in-memory
                // StringWriter, and that string becomes the value written.
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, object>));
                        serializer.Serialize(xmlWriter, serializedModbusDataValue);
                        serializedPropertyValue = stringWriter.ToString();
                        xmlWriter.Close();
                    }
                    stringWriter.Close();
                }
                valuesToWrite.Add(new ItemValue("ModbusDataValue", serializedPropertyValue));

                // One entry was just added, so this condition holds on this path.
                if (valuesToWrite.Count > 0)
                {
                    // The callback receives the write response and may run after Execute has
                    // already returned true.
                    _DeviceWidget.AsyncIO.WriteAsync(new OperationContext { Priority = 0 }, valuesToWrite, (writeResponse) =>
                    {
                        // Rechecks the controller and device, because the callback can run after
                        // they have changed.
                        if (_DeviceWidget == null || _DeviceWidget.Device == null)
                        {
                            return;
                        }

                        // A good status clears the widget's hot items, and an error status builds
                        // the rejection report. A status that is neither good nor error leaves
                        // everything unchanged.
                        if (StatusCode.IsGood(writeResponse.Status))
                        {
                            _DeviceWidget.ClearAllHotItems();
                        }
                        else if (writeResponse != null && StatusCode.IsError(writeResponse.Status))
                        {
                            // The message holds a rejection header, then one "Parameter : label"
                            // line for each result that carries a status message.
                            var sb = new StringBuilder();
                            sb.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_TransmitterRejected"));
                            foreach (ItemResult result in writeResponse.ResultCollection)
                            {
                                if (!string.IsNullOrEmpty(result.StatusCode.Message))
                                {
                                    string label = _DeviceWidget.Device.GetLabelForItem(result.Name);
                                    sb.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Parameter") + " : " + label);
                                }
                            }

                            // Appends the first result's message, looked up as a resource string,
                            // as the response line.
                            if (!string.IsNullOrEmpty(writeResponse.ResultCollection.FirstOrDefault().StatusCode.Message))
                            {
                                sb.AppendLine(_DeviceWidget.Device.ResourceProvider.GetString("res_Response") + " : " + _DeviceWidget.Device.ResourceProvider.GetString(writeResponse.ResultCollection.FirstOrDefault().StatusCode.Message));
                            }

                            // The assembled text is passed as the message, while the title stays a
                            // resource key.
                            _DeviceWidget.Device.ShowUserDialog(
                                sb.ToString(),
                                "res_ApplicationTitle",
                                 SOLRELIOMessageBoxButtons.OK,
                                System.Windows.MessageBoxImage.Hand,
                                SOLRELIOMessageBoxDefaultButton.Button3, true);

                            // Refocuses the parent popup window after the rejection dialog.
                            if (_DeviceWidget.ParentWindow != null)
                            {
                                System.IntPtr handle = SOLRELIO.DTM.DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                                SOLRELIO.DTM.DTMPopupWindow.SetForegroundWindow(handle);
                            }
                        }
                    });
                }
            }
            return true;
        }
    }
}
