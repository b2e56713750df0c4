/*
 * Serves process variable code items from the configuration held in memory rather than from the
 * device. Read copies each item's stored VariableDefinition value into its result, and the
 * collection Write stores each item's value back as a string. The single-item Write pairs the item
 * with a PVTransmitterCode entry carrying the same value and sends both through the collection
 * Write, so one write also updates the stored PVTransmitterCode. Every item comes back with a Good
 * status whether or not a definition exists for it.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// Handles overriding the Process Variable Codes for Read
    /// </summary>
    public class ProcessVariableCodeReadHartCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public ProcessVariableCodeReadHartCommand(ILogger logger)
            : base(logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public ProcessVariableCodeReadHartCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            this._Log = logger;
        }

        //--------------------------------------------------------------------------------------
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode rtnVal = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (Item item in itemsToRead)
            {
                // Items without a definition still get a result, with Value left at its default
                // and StatusCode set to Good.
                VariableDefinition varDef = _Configuration.GetDataItemDefinition(item.Name);
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name));
                if (varDef != null)
                {
                    result.Value = varDef.Value;
                }
                result.StatusCode = StatusCode.Good;
                values.Add(result);
            }
            // rtnVal is never reassigned, so the call as a whole always reports Good.
            return rtnVal;
        }

        //--------------------------------------------------------------------------------------
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite,
            out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode rtnVal = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            ItemValueCollection values = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfos = new DiagnosticInfoCollection();
            values.Add(itemToWrite);
            // The added entry makes the stored PVTransmitterCode follow the item: writing 3 to an
            // item stores "3" in both that item's and PVTransmitterCode's definitions, where each
            // has one.
            ItemValue val = new ItemValue("PVTransmitterCode");
            val.Value = itemToWrite.Value;
            values.Add(val);

            // The collection Write sets its diagnostic output to null, so diagnosticInfo stays
            // null here; result is the entry for itemToWrite, which sits first in values.
            rtnVal = Write(context, values, out resultCollection, out diagnosticInfos);
            if (resultCollection != null && resultCollection.Count > 0)
            {
                result = resultCollection[0];
            }
            if (diagnosticInfos != null && diagnosticInfos.Count > 0)
            {
                diagnosticInfo = diagnosticInfos[0];
            }
            return rtnVal;
        }

        //--------------------------------------------------------------------------------------
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode rtnVal = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue item in itemsToWrite)
            {
                VariableDefinition varDef = _Configuration.GetDataItemDefinition(item.Name);
                if (varDef != null)
                {
                    // Values are kept as strings through ToString, so Value must not be null for
                    // an item that has a definition, and Read later returns that string rather
                    // than the original type.
                    varDef.Value = item.Value.ToString();
                }
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = StatusCode.Good;
                resultCollection.Add(result);
            }
            return rtnVal;
        }
    }
}
