/*
 * Sends a Modbus write by filling the request parameters and executing the command once. The
 * single-item Write wraps its item in a collection, calls the collection overload and hands back
 * the first result and diagnostic. The collection overload copies each written value onto the
 * request parameter of the same name. It then fetches every other request parameter's current
 * value from the data source so the whole request is populated, and calls ExecuteCommand. Pack
 * encodes the request in write mode, and Unpack accepts any reply.
 */
using System;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
    public class ModbusWriteCommand : EthernetIPModbusCommand
    {
        #region Constructor

        public ModbusWriteCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger) : base(dataSource, tag, config, channel, logger)
        {
            IsWriteCommand = true;
        }
        #endregion

        #region Public Methods
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode status = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfos = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            // Delegates to the collection overload; result and diagnosticInfo stay null when that
            // overload returns empty collections.
            status = Write(context, itemsToWrite, out results, out diagnosticInfos);

            if (results != null && results.Count > 0)
                result = results[0];

            if (diagnosticInfos != null && diagnosticInfos.Count > 0)
                diagnosticInfo = diagnosticInfos[0];

            return status;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;

            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Fill up item results
            foreach (ItemValue item in itemsToWrite)
            {
                // One result per written item is built from its name only, and nothing in this
                // method sets its status, so the returned StatusCode is the only outcome.
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(result);
            }

            // Build read collection for extra receive parameters
            ItemCollection param_read = new ItemCollection();

            // Update Request parameters values
            foreach (Parameter param in _Request)
            {
                object paramvalue = null;
                IParameter reqparam = null;

                // Check if parameter is affected by Write operation
                if (itemsToWrite.Contains(param.Name))
                {
                    paramvalue = itemsToWrite[param.Name].Value;
                    reqparam = _Request.Find(x => x.Name == param.Name);
                }
                else
                {
                    // Collect parameter values from the request that is not 
                    // included in request but requested from the server
                    reqparam = _Request.Find(x => x.Name == param.Name);
                    Item read_item = new Item(new ItemIdentifier(param.Name));
                    param_read.Add(read_item);
                }

                // Update parameter value
                if (paramvalue != null)
                {
                    reqparam.Value = paramvalue;
                }
            }

            // If something to read
            if (param_read.Count > 0)
            {
                ItemValueResultCollection paramvalues = null;
                DiagnosticInfoCollection diagnostic = null;

                // If this read is not Good, the unwritten parameters keep their previous values
                // and the write still executes.
                if (StatusCode.IsGood(_EthernetIPDataSource.Read(context, param_read, out paramvalues, out diagnostic)))
                {
                    foreach (Parameter param in _Request)
                    {
                        if (paramvalues.Contains(param.Name))
                        {
                            // Only names the data source actually returned are overwritten.
                            param.Value = paramvalues[param.Name].Value;
                        }
                    }
                }
            }

            // Execute write command
            status = ExecuteCommand();

            return status;
        }

        public override byte[] Pack()
        {
           return base.Pack(ActionMode.Write);
        }

        /// <summary>
        /// Returns true without inspecting the buffer, so reply contents are not checked here.
        /// </summary>
        public override bool Unpack(byte[] commandBuffer)
        {
            return true;
        }
        #endregion

    }
}
