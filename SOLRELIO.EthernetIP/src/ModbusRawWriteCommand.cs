/*
 * Writes one value whose target is described at run time. The first item's value is an
 * XML-serialized string-to-object dictionary, and its AddressType, DataType, StartingAddress,
 * DataLength and Data entries override the command definition and the first request and response
 * parameters before ExecuteCommand sends the write. The overrides are stored on the shared
 * definition, so keys left out of a later call keep the values from an earlier one. Data is
 * converted by CorrectValue using the data type already applied in the same call.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Network;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Modbus Raw Write Command. Writes data whose address, type and length are given in an XML dictionary.
    /// </summary>
    internal class ModbusRawWriteCommand : ModbusWriteCommand
    {
        #region Constructor

        public ModbusRawWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            IsWriteCommand = true;
        }
        #endregion

        #region Public Methods
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;

            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            object Data = null;

            // Only the first item is used; any further items get no result entry and are ignored.
            ItemValue item = itemsToWrite[0];
            ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
            resultCollection.Add(result);

            ModbusCommandDefinition definition = _Tag as ModbusCommandDefinition;

            // A null value returns Good without parsing or sending anything.
            if (item.Value == null)
                return status;
            SerializableDictionary<string, object> WriterObject = null;
            // Malformed XML makes Deserialize throw, and the exception is not caught inside Write.
            using (System.Xml.XmlReader reader = XmlReader.Create(new StringReader(Convert.ToString(item.Value))))
            {
                // Instantiate a xml serializer object, deserialize xml value and store it in a dictionary
                XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, object>));
                WriterObject = serializer.Deserialize(reader) as SerializableDictionary<string, object>;
                reader.Close();
            }
            // Only the first request and response parameters take the overrides, so both keep
            // describing the same location, type, address and length.
            ModbusParameter reqparam = _Request[0] as ModbusParameter;
            ModbusParameter respparam = _Response[0] as ModbusParameter;
            if (WriterObject != null)
            {
                if (WriterObject.ContainsKey("AddressType"))
                {
                    // LocationType is read back from the definition after StringLocation is set,
                    // so both parameters get whatever location the definition derives from that
                    // string.
                    definition.StringLocation = Convert.ToString(WriterObject["AddressType"]);
                    reqparam.LocationType = definition.LocationType;
                    respparam.LocationType = definition.LocationType;
                }

                // DataType is applied before Data is handled, so a DataType sent in the same
                // dictionary decides how CorrectValue converts Data.
                if (WriterObject.ContainsKey("DataType"))
                {
                    definition.DataType = Convert.ToString(WriterObject["DataType"]);
                    reqparam.DataType = definition.DataType;
                    respparam.DataType = definition.DataType;
                }
                if (WriterObject.ContainsKey("StartingAddress"))
                {
                    definition.Address = Convert.ToInt32(WriterObject["StartingAddress"]);
                    reqparam.StartAddress = definition.Address;
                    respparam.StartAddress = definition.Address;
                }
                if (WriterObject.ContainsKey("DataLength"))
                {
                    definition.Length = Convert.ToInt32(WriterObject["DataLength"]);
                    reqparam.Length = definition.Length;
                    respparam.Length = definition.Length;
                }
                if (WriterObject.ContainsKey("Data"))
                {
                    Data = WriterObject["Data"];
                    // Only the request parameter carries the value; the response parameter's value
                    // is left as it was.
                    reqparam.Value = CorrectValue(Data, definition.DataType);
                }
            }
            // Without a Data entry the overrides are still stored on the definition, but nothing
            // is sent and Good is returned.
            if (Data != null)
                status = ExecuteCommand();
            return status;
        }

        /// <summary>
        /// Type names are matched case-sensitively, so "bool" or "int" fall to the default branch
        /// and pass the value through unchanged.
        /// </summary>
        private object CorrectValue(object value, string datatype)
        {
            object Data = null;

            switch (datatype)
            {
                case "Bool":
                    bool b;
                    // Text that parses as a boolean gives 1 or 0; otherwise only "0" gives 0, and
                    // anything else, for example "5" or "off", gives 1.
                    if (Boolean.TryParse(value.ToString(), out b))
                        Data = b == true ? 1 : 0;
                    else if (value.ToString().ToLower() == "0")
                        Data = 0;
                    else
                        Data = 1;
                    break;
                case "Int":
                case "Byte":
                case "UInt16":
                case "UInt32":
                    // The text is cut at the first dot without rounding, so an input whose text is
                    // "12.9" becomes the string "12". A value with no dot passes through as its
                    // original object.
                    int dotIndex = value.ToString().IndexOf(".");
                    if (dotIndex != -1)
                        value = value.ToString().Remove(dotIndex);
                    Data = value;
                    break;
                default:
                    Data = value;
                    break;
            }
            return Data;
        }

        #endregion

    }
}
