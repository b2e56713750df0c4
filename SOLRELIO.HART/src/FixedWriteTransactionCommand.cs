/*
 * Sends one HART write transaction. The value of each request parameter comes from one of four
 * sources, in order: a fixed tag value; a written item; a cached index value held by the data
 * source (for cacheable tags); or a batched read from the data source. Written values for
 * cacheable tags are stored back into the data source only after the transaction returns Good.
 * Only the collection write is supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class FixedWriteTransactionCommand : HartCommand
    {
        /// <summary>
        /// Name of the parameter that has the transaction number.
        /// </summary>
        private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">logger</param>
        public FixedWriteTransactionCommand(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">IDataSource</param>
        /// <param name="tag">HartCommandDefinition</param>
        /// <param name="logger">ILogger</param>
        public FixedWriteTransactionCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Write Multiple Values
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            // This is created only when a cacheable tag is actually written with a non-null value.
            Dictionary<string, object> cachedValues = null;
            StatusCode statCode = StatusCode.Good;
            results = new ItemResultCollection();
            // diagnosticInfo is returned as null on every path.
            diagnosticInfo = null;

            // Results are placeholder entries named after the items. Their contents are not set
            // from the transaction status.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                results.Add(result);
            }

            _Request.Parameters = new HartParameterCollection();
            _Response.Parameters = new HartParameterCollection();
            ItemCollection cachedItem = new ItemCollection();
            foreach (HartParameterTag parmTag in _Tag.Request)
            {
                object o = null;

                // The transaction number parameter, and any tag with a configured Value, is sent
                // with the tag's value even if an item of the same name was written.
                if (parmTag.Name == TRANSACTION_COMMAND_NUMBER_PARAM || parmTag.Value != null)
                {
                    HartParameter rParam = new HartParameter(parmTag.Name, parmTag.Length, parmTag.DataType, parmTag.Value);
                    _Request.Parameters.Add(rParam);
                    continue;
                }
                else
                {
                    o = null;
                    // For the remaining tags, a written item wins. Otherwise a cacheable tag takes
                    // the data source's remembered index value, and any other tag is queued for
                    // one batched read.
                    if (itemsToWrite.Contains(parmTag.Name) == true)
                    {
                        o = itemsToWrite[parmTag.Name].Value;
                        if (parmTag.IsCacheable && o != null)
                        {
                            if (cachedValues == null)
                            {
                                cachedValues = new Dictionary<string, object>();
                            }

                            // Dictionary.Add throws ArgumentException if two cacheable request
                            // tags have the same name.
                            cachedValues.Add(parmTag.Name, o);
                        }
                    }
                    else if (parmTag.IsCacheable)
                    {
                        o = _HartDataSource.GetIndexItemValue(parmTag.Name);
                    }
                    else
                    {
                        // The parameter is still added below without a value, and it is filled in
                        // after the batched read.
                        Item newItem = new Item(new ItemIdentifier(parmTag.Name));
                        cachedItem.Add(newItem);
                    }

                    HartParameter newParam = new HartParameter(parmTag.Name, parmTag.Length, parmTag.DataType);

                    // When no value is available, for example a written null or a missing index
                    // value, the parameter keeps its default.
                    if (o != null)
                    {
                        newParam.Value = o;
                    }
                    _Request.Parameters.Add(newParam);
                }
            }
            
            // All missing non-cacheable values are fetched in one read before the command is
            // built.
            if (cachedItem.Count > 0)
            {
                ItemValueResultCollection itemValues = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                // If this read fails, the write is not sent and the read status is returned.
                statCode = _HartDataSource.Read(context, cachedItem, out itemValues, out diagnosticInfos);

                if (StatusCode.IsGood(statCode) == true)
                {
                    foreach (HartParameter param in _Request.Parameters)
                    {
                        // Only parameters whose names appear in the read results are updated.
                        if (itemValues.Contains(param.Name) == true)
                        {
                            param.Value = itemValues[param.Name].Value;
                        }
                    }
                }
                else
                {
                    return statCode;
                }
            }

            // The reply layout comes from the Reply tags so Unpack can split the device reply.
            foreach (HartParameterTag prm in _Tag.Reply)
            {
                HartParameter hartParam = new HartParameter(prm.Name, prm.Length, prm.DataType);
                _Response.Parameters.Add(hartParam);
            }

            statCode = ExecuteCommand(context);

            // The cache is updated only after a Good transaction, so a failed write leaves the
            // remembered index values unchanged.
            if (cachedValues != null && StatusCode.IsGood(statCode) == true)
            {
                foreach (string name in cachedValues.Keys)
                {
                    _HartDataSource.SetIndexItemValue(name, cachedValues[name]);
                }
            }

            return statCode;
        }

        /// <summary>
        /// Write 
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // This throws rather than returning the base class's BadNotSupported status.
            throw new NotSupportedException();
        }
    }
}
