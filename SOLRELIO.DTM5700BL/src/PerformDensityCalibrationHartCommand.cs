/*
 * Runs a density calibration point on the device. For each item whose name matches an extended
 * request tag, the tag's value is a point code that selects a stored density variable. That
 * variable is read from the device, and its value is written back with the point code. The
 * single-item Write wraps its item in a collection, calls the collection Write, and returns the
 * first result and the first diagnostic entry from it.
 */
namespace SOLRELIO.DTM5700BL
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.HART;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    public class PerformDensityCalibrationHartCommand : HartCommand
    {
        /// <summary>
        /// Initializes a new instance of the PerformDensityCalibrationHartCommand class.
        /// Parameterized constructor
        /// </summary>
        /// <param name="dataSource">Associated IDataSource</param>
        /// <param name="tag">Associated HartCommand Definition</param>
        /// <param name="config">Associated HartConfiguration</param>
        /// <param name="channel">Associated Channel</param>
        /// <param name="logger">Associated Logger</param>
        public PerformDensityCalibrationHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// Write single value to data source
        /// </summary>
        /// <param name="context">Operation Context</param>
        /// <param name="itemToWrite">Item or Dynamic Variable to write</param>
        /// <param name="result">Item Result obtained from write operation</param>
        /// <param name="diagnosticInfo">Diagnostic Information obtained from write operation</param>
        /// <returns>Status Code</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            StatusCode status = StatusCode.Good;
            // result stays null when the collection Write adds no result. This happens when no
            // item matches a tag, the density read fails, or the read returns a null value.
            result = null;
            diagnosticInfo = null;
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();

            itemsToWrite.Add(itemToWrite);

            status = this.Write(context, itemsToWrite, out resultCollection, out diagnosticInfoCollection);
            if (resultCollection != null && resultCollection.Count > 0)
            {
                result = resultCollection[0];
            }

            // The collection Write sets its diagnostics to null and assigns them only from the
            // data source write, so they can still be null here.
            if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > 0)
            {
                diagnosticInfo = diagnosticInfoCollection[0];
            }

            return status;
        }

        /// <summary>
        /// Maps point codes 1 to 4 to the stored density variable names, so a tag value of 3 gives
        /// "TSeriesD3". Any other code returns an empty string, which the caller then uses as the
        /// name of the item it reads.
        /// </summary>
        private string GetVariable(int value)
        {
            Guard.ArgumentNotNull(value, "value");
            string variableName = string.Empty;

            switch (value)
            {
                case 1:
                    variableName = "Density1";
                    break;
                case 2:
                    variableName = "Density2";
                    break;
                case 3:
                    variableName = "TSeriesD3";
                    break;
                case 4:
                    variableName = "TSeriesD4";
                    break;
            }

            return variableName;
        }

        /// <summary>
        /// Writes multiple values to data source
        /// </summary>
        /// <param name="context">Operation Context</param>
        /// <param name="itemsToWrite">Item Values to be written</param>
        /// <param name="resultCollection">Item Results obtained from write operation</param>
        /// <param name="diagnosticInfoCollection">Diagnostic Information obtained from write operation</param>
        /// <returns>Status Code</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfoCollection = null;

            foreach (ItemValue item in itemsToWrite)
            {
                // Items without a matching extended request tag are skipped and get no entry in
                // resultCollection.
                HartParameterTag tag = this._Tag.ExtendedRequest.Find(item.Name);
                if (tag != null)
                {
                    //Read Indexed Density
                    Item densityItem = new Item();
                    // The tag's configured Value, not the item's written value, is both the point
                    // code that picks the variable and the DensityPointCode written below.
                    densityItem.Name = GetVariable(Convert.ToInt32(tag.Value));
                    
                    ItemValueResult resultValue = null;
                    DiagnosticInfo diagInfo = null;

                    // A failed read skips the write for this item and adds no result, but the loop
                    // goes on. A later item's read or write status replaces this one, so the
                    // returned status is that of the last read or write.
                    status = this._HartDataSource.Read(context, densityItem, out resultValue, out diagInfo);
                    if (StatusCode.IsGood(status))
                    {
                        // A null density value also skips the write and adds no result, while
                        // status stays Good from the read.
                        if (resultValue.Value != null)
                        {
                            ItemValueCollection itemValues = new ItemValueCollection();
                            ItemResultCollection resultCol = null;

                            ItemValue val = new ItemValue();
                            val.Name = "DensityForCal";
                            val.Value = resultValue.Value;

                            itemValues.Add(val);

                            val = new ItemValue();
                            val.Name = "DensityPointCode";
                            val.Value = tag.Value;

                            itemValues.Add(val);

                            // DensityForCal and DensityPointCode are sent together in one write.
                            // Each write replaces diagnosticInfoCollection, so only the last
                            // write's diagnostics reach the caller.
                            status = this._HartDataSource.Write(context, itemValues, out resultCol, out diagnosticInfoCollection);

                            ItemResult rslt = new ItemResult();
                            rslt.Name = item.Name;
                            rslt.StatusCode = status;

                            resultCollection.Add(rslt);
                        }
                    }
                }
            }

            return status;
        }
    }
}
