/*
 * Builds and sends a HART write command whose request parameters come from values the caller
 * supplies, values held by the data source as index items, or values read from the device first.
 * The collection Write walks the request tags in order to fill _Request, reads any missing values
 * in one data source read, adds empty reply parameters to _Response, and then runs ExecuteCommand.
 * The single-item Write wraps one value and delegates to it. Cacheable values the caller supplies
 * are saved back to the data source only after the command succeeds.
 */
namespace SOLRELIO.HART
{
    using System;
    using System.Security.Permissions;
    using System.Collections.Generic;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    public class SimpleWriteHartCommand : HartCommand
    {
        public SimpleWriteHartCommand(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        public SimpleWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// Writes a single parameter to the device.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // validate context and output parameters.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode status = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection locDiagnosticInfo = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);
            status = Write(context, itemsToWrite, out resultCollection, out locDiagnosticInfo);
            // Only the first result and first diagnostic are passed back; result or diagnosticInfo
            // stays null when the collection overload yields none.
            if (resultCollection != null
                && resultCollection.Count > 0) result = resultCollection[0];
            if (locDiagnosticInfo != null
                && locDiagnosticInfo.Count > 0) diagnosticInfo = locDiagnosticInfo[0];
            return status;
        }

        /// <summary>
        /// Writes a collection of parameters to the device.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            // validate context and output parameters.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            Dictionary<string, Object> cacheableParams = null;

            // assume success.
            foreach (ItemValue writeParamItem in itemsToWrite)
            {
                // One result per written item, named after it, with no status set here; the
                // outcome is reported only through the returned status.
                ItemResult result = new ItemResult(new ItemIdentifier(writeParamItem.Name));
                resultCollection.Add(result);
            }

            ItemCollection hartItemsToRead = new ItemCollection();
            // Parameters are appended in request tag order, not in the order of itemsToWrite. A
            // supplied item whose name matches neither a request tag nor an index tag is not sent.
            foreach (HartParameterTag paramTag in this._Tag.Request)
            {
                Object codedValue = null;
                HartParameter requestParam = null;
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    codedValue = itemsToWrite[paramTag.Name].Value;
                    requestParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                    if (paramTag.IsCacheable
                        && codedValue != null)
                    {
                        if (cacheableParams == null) cacheableParams = new Dictionary<string, Object>();
                        // Dictionary.Add throws if the same request tag name appears twice with a
                        // supplied cacheable value.
                        cacheableParams.Add(paramTag.Name, codedValue);
                    }
                }
                else
                {
                    // first, search for the value of its index parameter
                    HartParameterTag indexParamTag = this._Tag.ExtendedRequest.Find(delegate(HartParameterTag compareItem)
                    {
                        return compareItem.Group == paramTag.Name;
                    });

                    if (indexParamTag != null && itemsToWrite.Contains(indexParamTag.Name))
                    {
                        codedValue = itemsToWrite[indexParamTag.Name].Value;
                        requestParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    }
                    else
                    {
                        // if the parameter is cacheable, use the value saved in the data source.
                        if (paramTag.IsCacheable)
                        {
                            codedValue = _HartDataSource.GetIndexItemValue(paramTag.Name);
                            requestParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                        }
                        else
                        {
                            // if the parameter is not cacheable, it needs to be read 
                            // from the device to determine its value. 
                            requestParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                            Item item = new Item(new ItemIdentifier(paramTag.Name));
                            hartItemsToRead.Add(item);
                        }
                    }
                }

                // Value is only assigned when one was found. Parameters queued for a device read,
                // and null cached values, keep what the HartParameter constructor gives.
                if (codedValue != null)
                {
                    requestParam.Value = codedValue;
                }

                // now add the parameter to the collection.
                _Request.Parameters.Add(requestParam);
            }

            // If this read fails, the write is not sent and the read status is returned.
            if (hartItemsToRead.Count > 0)
            {
                ItemValueResultCollection readItems = null;
                DiagnosticInfoCollection diagItems = null;

                // All missing values come from this one data source read, and its diagnostics are
                // not passed to the caller.
                status = _HartDataSource.Read(context, hartItemsToRead, out readItems, out diagItems);

                if (StatusCode.IsGood(status))
                {
                    foreach (HartParameter param in _Request.Parameters)
                    {
                        // Only parameters whose names appear in the read results get a value here;
                        // the others keep what was set above.
                        if (readItems.Contains(param.Name)) param.Value = readItems[param.Name].Value;
                    }
                }
                else
                {
                    return status;
                }
            }

            // One reply parameter per reply tag, in tag order, with no value set here.
            foreach (HartParameterTag paramTag in this._Tag.Reply)
            {
                HartParameter responseParam = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(responseParam);
            }

            // ExecuteCommand runs only after _Request and _Response, both held by the base
            // command, are filled.
            status = this.ExecuteCommand(context);

            // Supplied cacheable values reach the data source only when the command succeeds.
            // After a failed write, the stored values stay as they were, and later writes that
            // omit those parameters fall back to them.
            if (cacheableParams != null
                && StatusCode.IsGood(status.Code))
            {
                foreach (string key in cacheableParams.Keys)
                {
                    _HartDataSource.SetIndexItemValue(key, cacheableParams[key]);
                }
            }

            return status;
        }
    }
}
