using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Network;

namespace SOLRELIO.HART
{
    /// <summary>
    /// This command is used to handle the commands with multi data index like Write(multiDataIndex x, h91, multiDataIndex y)
    /// where h91 is write command.
    /// </summary>
    public class MultiDataIndexWriteHartCommand : HartCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">The HartDataSource.</param>
        /// <param name="tag">The HartCommandDefinition.</param>
        /// <param name="config">The HartConfiguration.</param>
        /// <param name="channel"></param>
        /// <param name="logger"></param>
        public MultiDataIndexWriteHartCommand(
            IDataSource dataSource, 
            HartCommandDefinition tag, 
            HartConfiguration config, 
            IChannel channel, 
            SOLRELIO.Util.ILogger logger) 
            : base(dataSource, tag, config, channel, logger)
        {
        }
        /// <summary>
        /// This is not being used.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Read(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, out SOLRELIO.Data.ItemValueResultCollection values, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Execute a write command from the device.
        /// </summary>
        /// <param name="context"> implementation-specific context for this operation. </param>
        /// <param name="itemToWrite"> item to write.</param>
        /// <param name="result">Result retrieved from the device.</param>
        /// <param name="diagnosticInfo">List of diagnostic information for each failed items.</param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValue itemToWrite, out SOLRELIO.Data.ItemResult result, out SOLRELIO.Common.DiagnosticInfo diagnosticInfo)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(context, "context");
            SOLRELIO.Util.Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            SOLRELIO.Common.StatusCode status = SOLRELIO.Common.StatusCode.Good;
            // This default result, with code 0, is what the caller gets when the item is not in
            // the reply definition.
            result = new SOLRELIO.Data.ItemResult(new SOLRELIO.Data.ItemIdentifier(itemToWrite.Name), 0);
            diagnosticInfo = new SOLRELIO.Common.DiagnosticInfo(0);
            
            // The item is looked up in the reply definition even for a write. If it is absent,
            // nothing is written and Good is returned.
            HartParameterTag tag = _Tag.Reply.Find(itemToWrite.Name);
            if (tag != null)
            {
                status = ((DataSource)this._HartDataSource).Write(context, new SOLRELIO.Data.ItemValue("CMCurveIndex", tag.Index), out result, out diagnosticInfo);
                if (SOLRELIO.Common.StatusCode.IsGood(status))
                    status = ((DataSource)this._HartDataSource).Write(context, new SOLRELIO.Data.ItemValue("CMDataIndex", tag.Value), out result, out diagnosticInfo);
                // The value goes to the data item named by the tag's Group, at the curve and data
                // index just set.
                if (SOLRELIO.Common.StatusCode.IsGood(status))
                    status = ((DataSource)this._HartDataSource).Write(context, new SOLRELIO.Data.ItemValue(tag.Group, itemToWrite.Value), out result, out diagnosticInfo);
            }
            return (status);
        }

        /// <summary>
        /// Writes each item of the collection.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="resultCollection"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValueCollection itemsToWrite, out SOLRELIO.Data.ItemResultCollection resultCollection, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(context, "context");
            SOLRELIO.Util.Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            
            SOLRELIO.Common.StatusCode status = SOLRELIO.Common.StatusCode.Good;
            resultCollection = new SOLRELIO.Data.ItemResultCollection();
            SOLRELIO.Data.ItemResult itemResult = new SOLRELIO.Data.ItemResult();
            SOLRELIO.Common.DiagnosticInfo itemDiagnostic = new SOLRELIO.Common.DiagnosticInfo();
            diagnosticInfo = new SOLRELIO.Common.DiagnosticInfoCollection();
            // Items are written one by one in collection order. The first failed item's status is
            // returned, else Good; each item's result and diagnostic are added to resultCollection and diagnosticInfo.
            foreach (SOLRELIO.Data.ItemValue itemToWrite in itemsToWrite)
            { 
                SOLRELIO.Common.StatusCode itemStatus = this.Write(context, itemToWrite, out itemResult, out itemDiagnostic);
                if (SOLRELIO.Common.StatusCode.IsGood(status))
                    status = itemStatus;
                resultCollection.Add(itemResult);
                diagnosticInfo.Add(itemDiagnostic);
            }
            return (status);
        }
    }
}
