/*
 * Drives a Modbus read/write configuration widget. As data items are added it seeds a consistent
 * default (InputRegister, UInt16, length 2, address 120, empty value). When the user changes the
 * address type or data type it keeps the data type, data length, Write button and ModbusDataValue
 * variable definition in step with each other. InitializeSubscription serializes the four current
 * settings to XML, writes them as the value of ModbusDataValue, then starts an asynchronous read
 * of that item. After each subscription update the value may be redisplayed as hexadecimal and the
 * Write button is refreshed.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// mediator for modbus configuration widget
    /// </summary>
    public class ModbusConfigurationMediator : WidgetMediatorBase
    {
        #region class variables
        /// <summary>
        /// Byte length per Modbus data type name, read only by SetDataLength; a type name missing
        /// from it makes the lookup throw, which SetDataLength catches and logs.
        /// </summary>
        private Dictionary<String, int> lengthMap = new Dictionary<string, int>(); //length map to store data length for corresponding type
        #endregion

        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">mediator name :: From M_DTM1600RALTEVIO.xml</param>
        /// <param name="dataConfiguration">controller for data handler</param>
        /// <param name="widgetDefinition">widget definition</param>
        /// <param name="logger">log file</param>
        public ModbusConfigurationMediator(String name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Keys must match the ModbusDataType enumeration values exactly, since the lookup uses
            // the item's value string; Real and Float both map to 4, and String maps to 1, the
            // length set before the user edits it.
            lengthMap.Add("Bool", 1); lengthMap.Add("Int16", 2); lengthMap.Add("Int32", 4); lengthMap.Add("UInt16", 2); lengthMap.Add("UInt32", 4);
            lengthMap.Add("Real", 4); lengthMap.Add("Float", 4); lengthMap.Add("String", 1); lengthMap.Add("Double", 8);
            _Log = logger;
        }
        #endregion

        #region methods
        /// <summary>
        /// remove unnecessary value from data item and set required
        /// </summary>
        /// <param name="sender">reference object</param>
        /// <param name="eventArgs">event argument containing data item</param>
        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            // Defaults are applied per item as each one is added, and together they describe one
            // consistent read: InputRegister, UInt16, length 2 (lengthMap's UInt16 entry) and
            // address 120.
            base.DataItemAdded(sender, eventArgs);
            if (eventArgs.Item.Name == "AddressType")
            {
                eventArgs.Item.SetValue("InputRegister");
            }
            if (eventArgs.Item.Name == "ModbusDataType")
            {
                var itemEnum = eventArgs.Item as EnumDataItem;
                if (itemEnum != null)
                {
                    // SetDataType only offers Bool for Coil or InputBit, so it is removed for the
                    // default InputRegister address type.
                    itemEnum.RemoveEnumItem("Bool");
                }
                eventArgs.Item.SetValue("UInt16");
            }
            if (eventArgs.Item.Name == "DataLength")
            {
                eventArgs.Item.SetValue(2);
            }
            if (eventArgs.Item.Name == "ModbusStartingAddress")
            {
                eventArgs.Item.SetValue(120);
            }
            if (eventArgs.Item.Name == "ModbusDataValue")
            {
                eventArgs.Item.SetValue("");
            }
        }

        /// <summary>
        /// Disable item manually, write the modbus read configuration and read the modbus data value
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Without a widget there are no items to configure or read, so nothing is written or
            // read.
            if (_DeviceWidget == null)
            {
                return;
            }
            // need to disable because if it enable, then metaData is not fetched properly
            // so manually disable it
            _DeviceWidget.DisableItem("DataLength");
            DataItem itemDataType = _DeviceWidget.GetItem("ModbusDataType");
            DataItem itemModbusStartingAddress = _DeviceWidget.GetItem("ModbusStartingAddress");
            DataItem itemAddressType = _DeviceWidget.GetItem("AddressType");
            DataItem itemLength = _DeviceWidget.GetItem("DataLength");
            // The configuration is written only when all four settings exist and have values; the
            // read further down still runs otherwise.
            if (itemDataType != null && itemDataType.Value != null && itemModbusStartingAddress != null && itemModbusStartingAddress.Value != null
                && itemAddressType != null && itemAddressType.Value != null && itemLength != null && itemLength.Value != null)
            {
                ItemValueCollection coll = new ItemValueCollection();
                // The four settings go into a dictionary under the keys DataType, StartingAddress,
                // AddressType and DataLength. XmlSerializer turns the dictionary into one XML
                // string, which is written as the value of ModbusDataValue.
                var testSerialize = new SerializableDictionary<string, object>();
                testSerialize["DataType"] = itemDataType.Value;
                testSerialize["StartingAddress"] = itemModbusStartingAddress.Value;
                testSerialize["AddressType"] = itemAddressType.Value;
                testSerialize["DataLength"] = itemLength.Value;
                // The formatter of the displayed value follows the chosen data type name, e.g.
                // UInt16.
                _DeviceWidget.GetOrCreateBindableDataItem("ModbusDataValue").Definition.Formatter = Convert.ToString(itemDataType.Value);
                string strSerialize = string.Empty;
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlWriter writer = XmlWriter.Create(sw))
                    {
                        var ser = new XmlSerializer(typeof(SerializableDictionary<string, object>));
                        ser.Serialize(writer, testSerialize);
                        strSerialize = sw.ToString();
                        writer.Close();
                    }
                    sw.Close();
                }
                coll.Add(new ItemValue("ModbusDataValue", strSerialize));
                ItemResultCollection writeResult;
                DiagnosticInfoCollection writeDiag;
                // The write results and diagnostics are not inspected afterwards.
                Device.Write(new OperationContext() { Priority = 1 }, coll, out writeResult, out writeDiag);
            }

            ItemCollection subscrColl = new ItemCollection();
            subscrColl.Add(new Item("ModbusDataValue"));
            ItemValueResultCollection results = new ItemValueResultCollection();
            // The callback only checks for a null widget or response and logs; it does not use the
            // response contents.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, subscrColl, (ReadResponse readResponse) =>
            {
                if (_DeviceWidget == null || readResponse == null)
                {
                    _Log.Error("ReadModbusDataOperation :: Execute : Verification is failed.");
                }
            });
        }

        /// <summary>
        /// enable and disable write button
        /// </summary>
        private void EnableDisableWriteButton()
        {
            var dataItemAddressType = _DeviceWidget.GetItem("AddressType");
            SOLRELIO.UI.IControl _writeButton = _DeviceWidget.GetControl("Write");
            if (dataItemAddressType != null && _writeButton != null)
            {
                // Input bits and input registers are treated as read-only, so Write is disabled
                // for them; any other address type, such as Coil, enables it.
                if (dataItemAddressType.Value.ToString() == "InputBit" || dataItemAddressType.Value.ToString() == "InputRegister")
                {
                    _writeButton.Enabled = false;
                }
                else
                {
                    _writeButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// set data type
        /// </summary>
        private void SetDataType()
        {
            try
            {
                var dataItemAddressType = _DeviceWidget.GetItem("AddressType");
                if (dataItemAddressType != null && dataItemAddressType.Value != null)
                {
                    var dataItemSetDataType = _DeviceWidget.GetItem("ModbusDataType") as EnumDataItem;
                    if (dataItemSetDataType != null)
                    {

                        // Bit address types fix the data type to Bool and lock the selector; Bool
                        // is added first if the enumeration lacks it, so SetUserValue has a valid
                        // choice.
                        if (dataItemAddressType.Value.ToString() == "Coil" || dataItemAddressType.Value.ToString() == "InputBit")
                        {
                            var item = new EnumItem("Bool", "Bool", "Bool", _Log);
                            if (!dataItemSetDataType.Enumeration.Contains(item))
                            {
                                dataItemSetDataType.AddEnumItem(item);
                            }
                            dataItemSetDataType.SetUserValue("Bool");
                            dataItemSetDataType.Enabled = false;
                        }
                        else
                        {
                            // Register types drop Bool, reset to UInt16 and unlock the selector,
                            // so any earlier data type choice is replaced.
                            dataItemSetDataType.RemoveEnumItem("Bool");
                            dataItemSetDataType.SetUserValue("UInt16");
                            dataItemSetDataType.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("SetDataType" + ex);
            }
        }

        /// <summary>
        /// set data length
        /// </summary>
        private void SetDataLength()
        {
            try
            {
                // This reads ModbusDataType. The length follows the data type.
                var dataItemDataType = _DeviceWidget.GetItem("ModbusDataType");
                if (dataItemDataType != null && dataItemDataType.Value != null)
                {
                    var dataItemSetlength = _DeviceWidget.GetItem("DataLength");
                    if (dataItemSetlength != null)
                    {
                        // Only String lets the user edit the length; every other type's length is
                        // fixed.
                        if (dataItemDataType.Value.ToString() == "String")
                        {
                            dataItemSetlength.Enabled = true;
                        }
                        else
                        {
                            dataItemSetlength.Enabled = false;
                        }
                        // The length comes from lengthMap even for String, where it starts at 1;
                        // e.g. Double gives 8 and Int32 gives 4.
                        dataItemSetlength.SetUserValue(lengthMap[dataItemDataType.Value.ToString()]);
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("SetDataLength" + ex);
            }
        }

        /// <summary>
        /// convert decimal to hexadecimal value
        /// </summary>
        /// <param name="dataItem"></param>
        private void ConvertDecimalToHexadecimal(DataItem dataItem)
        {
            try
            {
                // Convert.ToInt32 throws for text that is not an integer or is outside the Int32
                // range; that case is logged and the value is left as it was.
                var modbusValueDec = Convert.ToInt32(dataItem.Value);
                var modbusValueHex = modbusValueDec.ToString("X");
                // ToString("X") drops leading zeros, so only a 7-digit result is padded to 8:
                // 19088743 (0x1234567) becomes 01234567, while 255 stays FF. Negative values
                // already give 8 digits, e.g. -1 gives FFFFFFFF.
                if (modbusValueHex.Length == 7)
                {
                    modbusValueHex = 0.ToString() + modbusValueHex;
                }
                dataItem.SetUserValue(modbusValueHex);
                // IsHot is cleared only after the hex text has been set.
                dataItem.IsHot = false;
            }
            catch (Exception ex)
            {
                _Log.Error("Error occured while converting decimal to hexadecimal value" + ex);
            }
        }

        /// <summary>
        /// show modbus data value as hexadecimal if required and enable or disable write button
        /// </summary>
        /// <param name="sender">reference object</param>
        /// <param name="eventArgs">event argument containing data item</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The cast assumes every subscription event reaching this mediator is a
            // ResultValueItemsEventArgs.
            if (((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection["ModbusDataValue"].Name == "ModbusDataValue")
            {
                var itemModbusDataValue = _DeviceWidget.GetItem("ModbusDataValue");
                // Hex conversion is skipped while ModbusDataValue is marked hot, and is done only
                // when HexaDecimalDisplay is true.
                if (!itemModbusDataValue.IsHot)
                {
                    DataItem itemHexaDecimalDisplay = _DeviceWidget.GetItem("HexaDecimalDisplay");
                    if (itemHexaDecimalDisplay != null && itemHexaDecimalDisplay.Value != null && Convert.ToBoolean(itemHexaDecimalDisplay.Value))
                    {
                        ConvertDecimalToHexadecimal(itemModbusDataValue);
                    }
                }
            }
            // Runs on every subscription update, so the Write button always follows the current
            // address type.
            EnableDisableWriteButton();
        }

        /// <summary>
        /// value changed events for particular items
        /// </summary>
        /// <param name="sender">reference object</param>
        /// <param name="eventArgs">event argument containing data item</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "ModbusDataType")
            {
                // The length is recomputed before the variable definition's type is changed.
                SetDataLength();
                var variableDefinition = Device.GetVariableDefinition("ModbusDataValue");
                // Real is mapped to the type name Float for the variable definition; other names
                // pass through unchanged, e.g. Int32 stays Int32.
                if (eventArgs.Item.Value.ToString() == "Real")
                {
                    variableDefinition.DataType = "Float";
                }
                else
                {
                    variableDefinition.DataType = eventArgs.Item.Value.ToString();
                }
            }
            if (eventArgs.Item.Name == "AddressType")
            {
                // Order matters here: SetDataType first fixes ModbusDataType for the new address
                // type, and SetDataLength then reads that type. For example, choosing Coil gives
                // Bool, length 1 and an enabled Write button.
                SetDataType();
                SetDataLength();
                EnableDisableWriteButton();
            }
        }
        #endregion

    }
}
