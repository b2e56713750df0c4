/*
 * Writes and reads device values over a Modbus-over-HART path whose items are configured as
 * request parameters, each with a value encoding a data type and a Modbus address. For each
 * matched item, those two fields are split out and stored in the configuration definitions
 * ModbusOverHartDataType and ModbusOverHartStartingAddress. The value then moves through the data
 * source's ModbusDataValue item. Read first appends the extended-reply tags as request parameters,
 * uses Write for the address setup, and then reads ModbusDataValue.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.HART
{
    public class WriteModbusItemsOverHartCommand : HartCommand
    {
        #region Public Constructor
        public WriteModbusItemsOverHartCommand(ILogger logger) : base(logger)
        {
        }

        public WriteModbusItemsOverHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
                                        ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // Write and Read look items up in this request parameter collection by name; the
            // logger-only constructor does not set _Request.Parameters here.
            _Request.Parameters = GetWriteParameterCollection();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the specified items.
        ///
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="resultCollection"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");

            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;
            foreach (ItemValue item in itemsToWrite)
            {
                // Items without a same-named request parameter are skipped and get no entry in
                // resultCollection.
                HartParameter parameter = _Request.Parameters.Find(item.Name);
                if (parameter != null)
                {
                    // The parameter's configured Value is cast to string, so a value of any other
                    // type makes the cast throw.
                    NamedProperties recordsValues = NamedProperties.Split((string)parameter.Value);
                    ItemValueCollection toItemValues = new ItemValueCollection();
                    VariableDefinition dataType = this._Configuration.GetDataItemDefinition("ModbusOverHartDataType");
                    // Both configuration definitions must exist, because their Value is set
                    // without a null check; their stored values are replaced for each matched
                    // item.
                    dataType.Value = recordsValues.GetValueAsString("DataType");
                    VariableDefinition address = this._Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
                    address.Value = recordsValues.GetValueAsString("ModbusAddress");
                    ItemResult ir = null;
                    DiagnosticInfo di = null;
                    // write the modbus values that are provided.
                    result = _HartDataSource.Write(context, new ItemValue("ModbusDataValue", item.Value), out ir, out di);
                    resultCollection.Add(ir);
                }
                
            }
            return result;
        }

        /// <summary>
        /// Reads the specified items.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            // This initial status is what Read returns when no requested item matches a request
            // parameter.
            StatusCode result = new StatusCode(0);
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            
            // Extended-reply tags are appended to the request parameters on every call with their
            // configured values, which lets the Find below match extended-reply item names.
            foreach (HartParameterTag tag in _Tag.ExtendedReply)
            {
                HartParameter parameter = new HartParameter(tag.Name, tag.Length, tag.DataType, tag.Value);
                _Request.Parameters.Add(parameter);
            }
            foreach (Item item in itemsToRead)
            {
                HartParameter parameter = _Request.Parameters.Find(item.Name);
                if (parameter != null)
                {
                    NamedProperties recordsValues = NamedProperties.Split((string)parameter.Value);
                    ItemValueCollection toItemValues = new ItemValueCollection();
                    VariableDefinition dataType = this._Configuration.GetDataItemDefinition("ModbusOverHartDataType");
                    dataType.Value = recordsValues.GetValueAsString("DataType");
                    VariableDefinition address = this._Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
                    address.Value = recordsValues.GetValueAsString("ModbusAddress");
                    ItemValue itemValue = new ItemValue(new ItemIdentifier("ModbusHartDataType"));
                    itemValue.Value = dataType.Value;
                    toItemValues.Add(itemValue);
                    itemValue = new ItemValue(new ItemIdentifier("ModbusStartingAddress"));
                    itemValue.Value = address.Value;
                    toItemValues.Add(itemValue);
                    ItemResultCollection resultCollection;
                    // This call goes through this class's own Write, which acts only on names
                    // present in the request parameters; its status becomes result, and it also
                    // replaces diagnosticInfo.
                    result = this.Write(context, toItemValues, out resultCollection, out diagnosticInfo);
                    ItemValueResult ivResult = new ItemValueResult(new ItemIdentifier(item.Name));
                    ItemValueResult itemResult;
                    DiagnosticInfo tDiagnosticInfo;
                    // read modbus value   
                    StatusCode readStatus = _HartDataSource.Read(context, new Item("ModbusDataValue"), out itemResult, out tDiagnosticInfo);
                    // A missing result or a status that StatusCode.IsError flags returns at once,
                    // leaving values with only the items read before this one.
                    if (itemResult == null || StatusCode.IsError(readStatus))
                    {
                        return readStatus;
                    }
                    // Only items that reach this point are added to values, so unmatched names are
                    // absent from the output.
                    ivResult.Value = itemResult.Value;
                    values.Add(ivResult);
                }
            }
            // The returned status comes from the last Write call unless a value read fails.
            return result;
        }
        #endregion
    }

}
