/*
 * Keeps process variable code items in the configuration held in memory, with every write also
 * carrying its first value into the stored PVTransmitterCode definition. Read returns each item's
 * stored VariableDefinition value. The collection Write appends a PVTransmitterCode entry holding
 * the first item's value, then stores each entry's value as a string. The single-item Write builds
 * a two-entry collection, the item plus PVTransmitterCode, hands it to the collection Write and
 * keeps only the first result and diagnostic. Every result is marked Good, whether or not a
 * definition was found.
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
    /// HartCommand that handles writing the Process Variable Code needed for the request
    /// immediately before the request itself
    /// </summary>
    public class ProcessVariableCodeWriteHartCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public ProcessVariableCodeWriteHartCommand(ILogger logger)
            : base(logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public ProcessVariableCodeWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag,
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
                // A missing definition leaves Value at its default, but the status is still Good.
                VariableDefinition varDef = _Configuration.GetDataItemDefinition(item.Name);
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name));
                if (varDef != null)
                {
                    result.Value = varDef.Value;
                }
                result.StatusCode = StatusCode.Good;
                values.Add(result);
            }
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
            // With this entry the collection Write appends a second PVTransmitterCode, so writing
            // item X as 7 yields three results, X, PVTransmitterCode and PVTransmitterCode, all
            // storing "7"; only the X result is handed back.
            ItemValue val = new ItemValue("PVTransmitterCode");
            val.Value = itemToWrite.Value;
            values.Add(val);

            // diagnosticInfos comes back null from the collection Write, so diagnosticInfo remains
            // null.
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

            // Only the first entry's value is copied, so for [A=1, B=2] PVTransmitterCode gets 1.
            // The Add changes the caller's collection in place, so it grows by one entry per call;
            // an empty collection is stopped by the guard before the index is read.
            ItemValue val = new ItemValue("PVTransmitterCode");
            val.Value = itemsToWrite[0].Value;
            itemsToWrite.Add(val);

            foreach (ItemValue item in itemsToWrite)
            {
                VariableDefinition varDef = _Configuration.GetDataItemDefinition(item.Name);
                if (varDef != null)
                {
                    // Stored as the string from ToString, which needs a non-null Value whenever
                    // the item has a definition.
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
