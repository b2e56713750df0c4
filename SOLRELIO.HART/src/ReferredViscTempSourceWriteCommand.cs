/*
 * Sets the referred viscosity temperature source by writing the EnableExternalTempVisc flag on the
 * HART data source. Value 1 writes the flag directly. Values 0 and 2 first clear polling source
 * slots through the shared ClearSlots helper, then write true or false once the clearing reports
 * good. The batch Write applies the single-item Write to each item, collects results and
 * diagnostics, and returns an error status if any item reports one.
 */
using System;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Command description
    /// Command name - ReferredViscTempSourceWrite
    /// Writing value to ReferredViscTempSource
    /// 0 - Zone1
    /// 1 - External
    /// 2 - Zone2
    /// </summary>
    public class ReferredViscTempSourceWriteCommand : HartCommand
    {
        //----------------------------------------------------------------
        #region Member Variables

        private ClearSlots _ClearSlots;

        #endregion
        //----------------------------------------------------------------
        #region Public Settings
        public ReferredViscTempSourceWriteCommand(ILogger logger)
            : base(logger)
        {
        }
        #endregion
        //----------------------------------------------------------------
        #region Constructors

        public ReferredViscTempSourceWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
            // The helper is made with 55 and the data source and serves both the 0 and 2 branches;
            // with the logger-only constructor it stays null.
            _ClearSlots = new ClearSlots(55, _HartDataSource, _Log);
        }

        #endregion
        //----------------------------------------------------------------
        #region Functions

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            // Nothing reassigns this, so the single-item Write returns Good on every path and the
            // real outcome travels in result.StatusCode.
            StatusCode returnCode = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo();
           
            // A null value becomes 0 under Convert.ToInt32 and so takes the 0 branch; a
            // non-numeric string throws. Value 1 writes the integer 1 and leaves the slots alone.
            if (Convert.ToInt32(itemToWrite.Value) == 1)
            {
                ItemResult results = null;                
                _HartDataSource.Write(context, new ItemValue("EnableExternalTempVisc", 1), out results, out diagnosticInfo);
                // The data source's returned status is ignored here, and the result takes the
                // status from the out ItemResult.
                result.StatusCode = results.StatusCode;
            }

            StatusCode status = StatusCode.Bad;
            if (Convert.ToInt32(itemToWrite.Value) == 2)
            {                 
                // The flag is written only if the clearing succeeds. Otherwise the clearing status
                // becomes the result and the flag stays as it was.
                status = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);                
                if (StatusCode.IsGood(status))
                {
                    ItemResult results = null;
                    status = _HartDataSource.Write(context, new ItemValue("EnableExternalTempVisc", false), out results, out diagnosticInfo);
                }
                result.StatusCode = status;
            }

            // Value 0 sets the flag to true, and 2 sets it to false. Values outside 0, 1 and 2
            // skip every branch and leave the result's status as the constructor set it.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {                
                status = _ClearSlots.ClearSourceSlots(context, diagnosticInfo);
                
                if (StatusCode.IsGood(status))
                {
                    ItemResult results = null;
                    status = _HartDataSource.Write(context, new ItemValue("EnableExternalTempVisc", true), out results, out diagnosticInfo);
                }
                result.StatusCode = status;
            }
            return returnCode;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnCode = StatusCode.Good;

            resultCollection = new ItemResultCollection();
            // Both placeholders are replaced by the out parameters on each pass of the loop.
            ItemResult result = new ItemResult();

            DiagnosticInfo DiagInfo = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();


            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                // Each item is written in turn; per-item results and diagnostics are collected,
                // and the return is the status of the last item that failed, else Good.
                Write(context, itemToWrite, out result, out DiagInfo);
                resultCollection.Add(result);
                diagnosticInfo.Add(DiagInfo);
                // This test uses IsError rather than !IsGood, so a status that is not good but for
                // which IsError is false is still collected, yet leaves the return value at Good.
                if (result.StatusCode != null && StatusCode.IsError(result.StatusCode))
                {
                    returnCode = result.StatusCode;
                }
            }

            return returnCode;
        }

        
        #endregion
        


    }
}
