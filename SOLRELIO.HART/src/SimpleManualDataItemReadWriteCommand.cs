/*
 * Serves data items whose values live in the configuration rather than on the device. Reads return
 * each item's configured definition value, and writes store the new value as text back into that
 * definition. The single-item Write wraps its item in a collection, hands it to the batch Write,
 * then takes the first result.
 */
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;


namespace SOLRELIO.HART
{
    public class SimpleManualDataItemReadWriteCommand : HartCommand
    {
        #region Constructors
        public SimpleManualDataItemReadWriteCommand(ILogger logger) : base(logger)
        {
        }

		public SimpleManualDataItemReadWriteCommand(IDataSource dataSource, HartCommandDefinition tag,
		                               HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel,logger)
        {
			_Log = logger;
        }
        #endregion

        #region HartCommand overrides
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode returnStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            // ToList copies the items first, so the loop runs over a snapshot of the collection.
            foreach (Item item in itemsToRead.ToList())
            {
                // A name with no definition still gets a Good result, just with no value set. No
                // diagnostics are added, so the diagnostic collection stays empty.
                VariableDefinition defn = _Configuration.GetDataItemDefinition(item.Name);
                ItemValueResult ivr = new ItemValueResult(new ItemIdentifier(item.Name));
                if (defn != null)
                    ivr.Value = defn.Value;
                ivr.StatusCode = StatusCode.Good;
                values.Add(ivr);                
            }
            return returnStatusCode;
        }
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode returnStatusCode = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticCollection = new DiagnosticInfoCollection();
            itemsToWrite.Add(itemToWrite);            

            // The batch Write sets its diagnostic collection to null, so diagnosticInfo stays null
            // here, and result is the first and only entry.
            returnStatusCode = Write(context, itemsToWrite, out resultCollection, out diagnosticCollection);

            if (resultCollection != null && resultCollection.Count > 0)
            {
                result = resultCollection[0];
            }
            if (diagnosticCollection != null && diagnosticCollection.Count > 0)
            {
                diagnosticInfo = diagnosticCollection[0];
            }
            return returnStatusCode;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection,
	                                     out DiagnosticInfoCollection diagnosticInfo)
		{
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnStatusCode = StatusCode.Good;

            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;
            foreach (ItemValue item in itemsToWrite.ToList())
            {
                VariableDefinition defn = _Configuration.GetDataItemDefinition(item.Name);
                // Unknown names are skipped but still get a Good result. Values are stored through
                // ToString, so a double 12.5 becomes its text form under the current culture.
                if (defn != null)
                {
                    defn.Value = item.Value.ToString();
                }
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = StatusCode.Good;
                resultCollection.Add(result);
            }
            // Always Good once the guards pass; per-item results carry no failure.
            return returnStatusCode;
        }
        #endregion
    }
}
