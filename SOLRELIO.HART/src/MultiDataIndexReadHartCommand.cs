using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{ 
    /// <summary>
    /// This command is used to handle the commands with multi data index like read(multiDataIndex x, h91, multiDataIndex y)
    /// where h91 is read command.
    /// </summary>
    public class MultiDataIndexReadHartCommand : HartCommand
        
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">The HartDataSource.</param>
        /// <param name="tag">The HartCommandDefinition.</param>
        /// <param name="config">The HartConfiguration.</param>
        /// <param name="channel"></param>
        /// <param name="logger"></param>
        public MultiDataIndexReadHartCommand(
            IDataSource dataSource, 
            HartCommandDefinition tag, 
            HartConfiguration config, 
            IChannel channel, 
            SOLRELIO.Util.ILogger logger) 
            : base(dataSource, tag, config, channel, logger)
        {
            
        }

        /// <summary>
        /// Execute a read command from the device.
        /// </summary>
        /// <param name="context"> implementation-specific context for this operation. </param>
        /// <param name="itemsToRead"> List of items to retrieve.</param>
        /// <param name="values">List of values retrieved from the device.</param>
        /// <param name="diagnosticInfo">List of diagnostic information for each failed items.</param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Read(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, out SOLRELIO.Data.ItemValueResultCollection values, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(context, "context");
            SOLRELIO.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            
            SOLRELIO.Common.StatusCode result = SOLRELIO.Common.StatusCode.Good;
            SOLRELIO.Common.StatusCode status = SOLRELIO.Common.StatusCode.Good;
            values = new SOLRELIO.Data.ItemValueResultCollection();
            diagnosticInfo = null;
            try
            {                
                foreach (SOLRELIO.Data.Item item in itemsToRead)
                {
                    // Items not found in the reply definition are skipped and get no entry in
                    // values.
                    HartParameterTag tag = _Tag.Reply.Find(item.Name);
                    if (tag != null)
                    {
                        SOLRELIO.Data.ItemResult valueResult = null;
                        SOLRELIO.Common.DiagnosticInfo itemDiagnostic = new SOLRELIO.Common.DiagnosticInfo();
                        // Each item costs a write of its curve index (tag.Index), a write of its
                        // data index (tag.Value), and a read of the item named by tag.Group. The
                        // three calls run in that order, so N items make up to 3N data-source calls.
                        result = ((DataSource)this._HartDataSource).Write(context, new SOLRELIO.Data.ItemValue("CMMatrixCurveIndex", tag.Index), out valueResult, out itemDiagnostic);
                        if (SOLRELIO.Common.StatusCode.IsGood(result))
                            result = ((DataSource)this._HartDataSource).Write(context, new SOLRELIO.Data.ItemValue("CMMatrixDataIndex", tag.Value), out valueResult, out itemDiagnostic);
                        bool indexesWritten = SOLRELIO.Common.StatusCode.IsGood(result);
                        SOLRELIO.Data.ItemValueResult valueResultData = null;
                        // The read runs only when both index writes succeeded, so a failed
                        // write's status is kept for the item.
                        if (indexesWritten)
                            result = ((DataSource)this._HartDataSource).Read(context, new SOLRELIO.Data.Item(tag.Group), out valueResultData, out itemDiagnostic);                        
                        // A repeated item name reuses the existing entry, so the later read
                        // replaces the earlier value.
                        if (!values.Contains(item.Name))
                        {
                            SOLRELIO.Data.ItemValueResult itemValue = new SOLRELIO.Data.ItemValueResult();
                            itemValue.Name = item.Name;
                            values.Add(itemValue);
                        }
                        if (indexesWritten)
                            values[item.Name].Value = valueResultData.Value;
                        values[item.Name].StatusCode = (SOLRELIO.Common.StatusCode)result.Code;
                        if (SOLRELIO.Common.StatusCode.IsGood(status))
                            status = result;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Exception while reading data", ex);
                status = SOLRELIO.Common.StatusCode.BadUnexpectedError;
            }
            // Returns the first item status that is not Good, else Good. An exception leaves values
            // partly filled and returns BadUnexpectedError.
            return status;
        }
        /// <summary>
        /// This is not being used.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="results"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValueCollection itemsToWrite, out SOLRELIO.Data.ItemResultCollection results, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This is not being used.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValue itemToWrite, out SOLRELIO.Data.ItemResult result, out SOLRELIO.Common.DiagnosticInfo diagnosticInfo)
        {
            throw new NotImplementedException();
        }
    }
}
