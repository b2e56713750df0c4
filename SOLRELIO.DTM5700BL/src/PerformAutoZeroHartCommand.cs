namespace SOLRELIO.DTM5700BL
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.HART;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// This class is responsible for processing Auto Calibrate commands
    /// </summary>
    public class PerformAutoZeroHartCommand : HartCommand
    {
        /// <summary>
        /// Initializes a new instance of the PerformAutoZeroHartCommand class.
        /// Parameterized constructor
        /// </summary>
        /// <param name="dataSource">Associated IDataSource</param>
        /// <param name="tag">Associated HartCommand Definition</param>
        /// <param name="config">Associated HartConfiguration</param>
        /// <param name="channel">Associated Channel</param>
        /// <param name="logger">Associated Logger</param>
        public PerformAutoZeroHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// This method executes the transaction
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The collection.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic Info.</param>
        /// <returns>Returns Status Code</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            if (itemsToWrite.Count > 0)
            {
                #region Start Calibration               
                // Only the first item is read: true starts zero calibration, false stops it. A
                // value Convert.ToBoolean cannot handle throws.
                if (Convert.ToBoolean(itemsToWrite[0].Value))
                {
                    ItemValue val = new ItemValue(new ItemIdentifier("StartCalibration"));
                    // The item name selects the command, and 0 is only the payload that the write
                    // requires.
                    val.Value = 0;

                    ItemValueCollection itemVals = new ItemValueCollection();
                    itemVals.Add(val);

                    ItemResultCollection rsltsCol = new ItemResultCollection();

                    status = _HartDataSource.Write(context, itemVals, out rsltsCol, out diagnosticInfo);

                    ItemResult rslt = new ItemResult();
                    rslt.Name = itemsToWrite[0].Name;
                    rslt.StatusCode = status;

                    results.Add(rslt);

                }
                #endregion
                else
                {
                    Item item = new Item();
                    item.Name = "StopCalibration";

                    ItemCollection itemCol = new ItemCollection();
                    itemCol.Add(item);

                    ItemValueResultCollection rsltsCol = null;
                    // Performing a Read here ... just since Write requires a value. Won't be updating ChannelEntity
                    status = _HartDataSource.Read(new OperationContext(), itemCol, out rsltsCol, out diagnosticInfo);
                }                
            }
            return status;
        }
    }
}
