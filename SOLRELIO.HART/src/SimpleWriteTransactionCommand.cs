/*
 * Sends a HART write command whose request parameters come from the written items, from a cache
 * kept in the data source, or from a read of the data source. Write builds the request from the
 * Request tags, reads any values still missing in one batch, prepares empty reply parameters and
 * runs the command through ExecuteCommand. Cacheable values that were written are stored back with
 * SetIndexItemValue only after the command returns a good status.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class SimpleWriteTransactionCommand : HartCommand
    {
       private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";

        public SimpleWriteTransactionCommand(ILogger logger) : base(logger)
        {

        }

        public SimpleWriteTransactionCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // validate arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statusCode = StatusCode.Good;

            // initialize output parameters.
            results = new ItemResultCollection();
            diagnosticInfo = null;

            //do not overwrite the cachable Value
            Dictionary<string, object> cachableParameters = null;
            // Initialize the ItemResultCollection for input.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                results.Add(result);
            }

            // Both collections are rebuilt on each call from the command definition.
            _Request.Parameters = new HartParameterCollection();
            _Response.Parameters = new HartParameterCollection();
            ItemCollection itemsForReading = new ItemCollection();
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                // The transaction command number is always sent with its configured value, even
                // when an item of that name is written.
                if (paramTag.Name == TRANSACTION_COMMAND_NUMBER_PARAM)
                {
                    HartParameter hartParameterTransaction = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                    _Request.Parameters.Add(hartParameterTransaction);
                    continue;
                }
                object val = null;
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    val = itemsToWrite[paramTag.Name].Value;

                    // if item is cachable and not null
                    if (paramTag.IsCacheable && val != null)
                    {
                        if (cachableParameters == null)
                        {
                            cachableParameters = new Dictionary<string, object>();
                        }
                        cachableParameters.Add(paramTag.Name, val);
                    }
                }
                else if (paramTag.IsCacheable)
                {
                    // A cacheable parameter that is not written takes the cached value and is not
                    // read from the data source; if the cache gives null, the parameter is left
                    // without a value.
                    val = _HartDataSource.GetIndexItemValue(paramTag.Name);
                }
                else
                {
                    // Everything else is read below, in one call for all such names.
                    Item item = new Item(new ItemIdentifier(paramTag.Name));
                    itemsForReading.Add(item);
                }
                HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                if (val != null)
                {
                    hartParameter.Value = val;
                }

                _Request.Parameters.Add(hartParameter);
            }

            // item value for which value from dataSource
            if (itemsForReading.Count > 0)
            {
                ItemValueResultCollection valueResults = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                statusCode = _HartDataSource.Read(context, itemsForReading, out valueResults, out diagnosticInfos);
                // If this read fails, the write is not sent and the read status is returned.
                if (StatusCode.IsGood(statusCode))
                {
                    foreach (HartParameter parameter in _Request.Parameters)
                    {
                        // Values are matched back by name into the request parameters already
                        // added in Request tag order.
                        if (valueResults.Contains(parameter.Name))
                        {
                            parameter.Value = valueResults[parameter.Name].Value;
                        }
                    }
                }
                else
                {
                    return statusCode;
                }
            }

            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(hartParameter);
            }

            // The command's status is returned; when it is not good, the cache keeps its old
            // values.
            statusCode = ExecuteCommand(context);

            if (cachableParameters != null && StatusCode.IsGood(statusCode))
            {
                // now update cachable parameters
                foreach (string key in cachableParameters.Keys)
                {
                    // Example: writing a cacheable item with 5 sends 5, and after a good reply the
                    // cache holds 5, so a later write without that item sends 5 again.
                    _HartDataSource.SetIndexItemValue(key, cachableParameters[key]);
                }
            }
            return statusCode;
        }

    }
}
