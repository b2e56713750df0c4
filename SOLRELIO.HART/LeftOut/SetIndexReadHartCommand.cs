/*
 * Reads a HART command whose single request parameter is an index, then returns the reply values
 * the caller asked for. The request value comes from a public HartDataSource property with the
 * parameter's name. Failing that, it comes from the sources the request tag selects: a
 * Modbus-over-HART exchange, the data source's index cache, a data source read or a configuration
 * value. The request is replaced by that one parameter and the response collection is rebuilt
 * before ExecuteCommand runs. Results are then matched to the requested items by name, or through
 * an extended reply tag's Group.
 */
namespace SOLRELIO.HART
{
    using System;
    using System.Reflection;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Command whose request carries only the first request tag of its definition; Read does all
    /// the work.
    /// </summary>
    public class SetIndexReadHartCommand : HartCommand
    {
        public SetIndexReadHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public SetIndexReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// The guards fail on a null context or an empty item list before anything is sent. An
        /// early return in the Modbus step or the code-read step hands back the failing status with
        /// values still empty, and no command is sent in that case.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            StatusCode result = StatusCode.Good;

            // Only the first request tag is used; any further request tags in the definition are
            // not sent.
            HartParameterTag tag = _Tag.Request[0];
            HartParameter parameter = new HartParameter(tag.Name, tag.Length, tag.DataType);

            // Reflection looks up a public property by exact name. A tag named like a
            // HartDataSource property takes its value straight from the data source and skips
            // every branch in the else block.
            PropertyInfo property = typeof(HartDataSource).GetProperty(tag.Name);

            if (property != null)
            {
                parameter.Value = property.GetValue(_HartDataSource, null);
            }
            else // lookup in the tag
            {
                // Find with the parameter's name returns the request tag that carries the
                // UseModbusOverHart and IsCacheable flags.
                HartParameterTag paramTag = _Tag.Request.Find(parameter.Name);

                if (paramTag != null && paramTag.UseModbusOverHart)
                {
                    #region Use Modbus over HART for device reply
                    // The Modbus exchange is two writes and then a read: the data type code, then
                    // the start address from the configured definition's Value, then
                    // ModbusDataValue. The second write runs only if the first succeeded.
                    StatusCode read_status = StatusCode.Good;

                    VariableDefinition il = _Configuration
                        .GetDataItemDefinition(paramTag.Name);

                    if (il != null)
                    {
                        ItemResult ilRes = null;
                        DiagnosticInfo diag = new DiagnosticInfo(0);

                        read_status = _HartDataSource.Write(context,
                             new ItemValue("ModbusOverHartDataType", GetDataTypeValue(il.DataType)), out ilRes, out diag);

                        if (StatusCode.IsGood(read_status))
                        {
                            read_status = _HartDataSource.Write(context,
                                new ItemValue("ModbusOverHartStartingAddress", il.Value), out ilRes, out diag);
                        }

                        if (!StatusCode.IsGood(read_status))
                        {
                            return read_status;
                        }

                        ItemValueResult ilResult = null;
                        DiagnosticInfo ilDiag = null;

                        // A bad status or a null result returns at once without sending the
                        // command.
                        read_status = _HartDataSource.Read(context, new Item("ModbusDataValue"),
                            out ilResult, out ilDiag);

                        if (!StatusCode.IsGood(read_status) || ilResult == null)
                        {
                            return read_status;
                        }

                        // Convert.ToInt16 throws an OverflowException for values outside -32768 to
                        // 32767, such as 40000.
                        parameter.Value = Convert.ToInt16(ilResult.Value);
                    }
                    #endregion

                }

                // This check runs after the Modbus step, so for a cacheable tag the cached index
                // value is what ends up in the parameter.
                if (paramTag != null && paramTag.IsCacheable)
                {
                    parameter.Value = _HartDataSource.GetIndexItemValue(paramTag.Name);
                }
                else if (parameter.Name == "PVCode" || parameter.Name == "SVCode" ||
                    parameter.Name == "TVCode" || parameter.Name == "FVCode")
                {
                    ItemValueResult itemValueResult = null;
                    DiagnosticInfo diagnosticInfo2 = null;

                    // The four variable-code names are read from the data source under the same
                    // name. A bad status or a null result returns before the command is sent.
                    StatusCode codeStatus = _HartDataSource.Read(context, new Item(parameter.Name),
                        out itemValueResult, out diagnosticInfo2);

                    if (!StatusCode.IsGood(codeStatus) || itemValueResult == null)
                    {
                        return codeStatus;
                    }

                    parameter.Value = itemValueResult.Value;
                }
                else if (parameter.Name == "PVTransmitterCode" || parameter.Name == "ProcessVariableCode")
                {
                    // GetDataItemDefinition must return a definition for these two names, because
                    // its Value is read without a null check.
                    VariableDefinition def = _Configuration.GetDataItemDefinition(parameter.Name);

                    parameter.Value = def.Value;
                }
            }

            // The request is replaced by this single parameter, so request parameters from an
            // earlier call are dropped.
            _Request.Parameters = new HartParameterCollection();
            _Request.Parameters.Add(parameter);
            _Response.Parameters = this.GetReadParameterCollection();

            // Every returned value carries this command status, whether good or bad.
            result = ExecuteCommand(context);

            #region append the results

            foreach (Item item in itemsToRead)
            {
                ItemValueResult value = new ItemValueResult();
                value.Name = item.Name;

                // An item found directly in the reply takes that parameter's value.
                HartParameter reply = _Response.Parameters.Find(item.Name);

                if (reply != null)
                {
                    value.Value = reply.Value;
                    value.StatusCode = result;
                    values.Add(value);
                }
                else
                {
                    // Otherwise an extended reply tag can name the item, and its Group names the
                    // reply parameter that holds the value, so several items may share one
                    // parameter's value. Items matched neither way get no entry in values.
                    HartParameterTag extenedReplyTag = _Tag.ExtendedReply.Find(item.Name);

                    if (extenedReplyTag != null)
                    {
                        HartParameter parentParameter = _Response.Parameters.Find(extenedReplyTag.Group);

                        if (parentParameter != null)
                        {
                            ItemValueResult value2 = new ItemValueResult();
                            value2.Name = item.Name;
                            value2.Value = parentParameter.Value;
                            value2.StatusCode = result;
                            values.Add(value2);
                        }
                    }
                }
            }

            #endregion

            return result;
        }

        /// <summary>
        /// Maps a data type name, ignoring case, to the code written to ModbusOverHartDataType. For
        /// example, "Float" lowers to "float" and gives 4, while an unknown name such as "string"
        /// falls to the default 2. A null name throws on ToLower.
        /// </summary>
        int GetDataTypeValue(string DataType)
        {
            int DataTypeValue;
            switch (DataType.ToLower())
            {
                case "int16":     // int16
                case "uint16":     // int16
                    DataTypeValue = 2;
                    break;
                case "int32":  //int32
                case "uint32":  //int32
                    DataTypeValue = 3;
                    break;
                case "float":  //float
                    DataTypeValue = 4;
                    break;
                case "bool":
                    DataTypeValue = 1;
                    break;
                default: // u16
                    DataTypeValue = 2;
                    break;
            }
            return DataTypeValue;
        }
    }
}
