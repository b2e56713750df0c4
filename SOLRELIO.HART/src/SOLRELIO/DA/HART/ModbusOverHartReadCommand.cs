/*
 * Answers reads from configuration without contacting the device. Only the item
 * "ModbusDataItemName" is served, and its value is the Name of the configured data item definition
 * with that key. Both write forms return Good without sending anything: the single-item write
 * wraps the collection write, which adds no results.
 */
using System;
using System.Net.Sockets;

using SOLRELIO.HART;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
 
namespace SOLRELIO.DA.HART
{
    public class ModbusOverHartReadCommand : HartCommand
    {
        #region Constructors
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">IDataSource</param>
        /// <param name="tag">HartCommandDefinition</param>
        /// <param name="logger">ILogger</param>
        public ModbusOverHartReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
            _HartDataSource = dataSource as HartDataSource;
        }

        #endregion



        #region Overrides

        /// <summary>
        /// Read
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            
            // A status with code 0 is returned even when the requested items include nothing this
            // command serves.
            StatusCode statCode = new StatusCode(0);            
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Other requested items get no result entry, so values can be shorter than
            // itemsToRead, or empty.
            if (itemsToRead.Contains("ModbusDataItemName"))
            {
                VariableDefinition tag = _Configuration.GetDataItemDefinition("ModbusDataItemName");
                ItemValueResult ivr = new ItemValueResult(new ItemIdentifier("ModbusDataItemName"));
                // The value returned is the definition's Name, not a value read from the device.
                ivr.Value = tag.Name;
                diagnosticInfo.Add(new DiagnosticInfo());
                values.Add(ivr);
            }

            return statCode;
        }


        /// <summary>
        /// Write 
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode statCode = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            // The single item is wrapped so the collection overload decides the result. Because
            // that overload adds no results, result stays null.
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection iDiagnosticInfo = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            statCode = Write(context, itemsToWrite, out resultCollection, out iDiagnosticInfo);

            if ((resultCollection != null) && (resultCollection.Count > 0))
                result = resultCollection[0];

            if ((iDiagnosticInfo != null) && (iDiagnosticInfo.Count > 0))
                diagnosticInfo = iDiagnosticInfo[0];

            return statCode;
        }


        /// <summary>
        /// Write Multiple Values 
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // The collection write returns Good with empty results and diagnostics. No command is
            // packed or sent to the device.
            return statCode;
        }

        #endregion
    }
}
