namespace SOLRELIO.HART
{
    using System;   
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// This command is used to read KDV TimePeriod And Stability Corrected Range OutOf Calibration data
    /// </summary>
    public class KDVTimePeriodStabilityReadCommand : HartCommand
    {
        /// <summary>
        /// This constructor is used when we want to create the command,
        /// but we are never going to execute it (only need to access its information)
        /// </summary>
        /// <param name="logger">The logger</param>
        public KDVTimePeriodStabilityReadCommand(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// This constructor is used to initialize the protected log number with a cutsom value
        /// </summary>
        /// <param name="dataSource">The device communication layer</param>
        /// <param name="tag">The details of this specific command, as configured in the configuration xml file</param>
        /// <param name="config">The application configuration, as read from the configuration xml file</param>
        /// <param name="channel">This is the channel this DevicePort is communication to, if it needs to be accessed by the Command</param>
        /// <param name="logger">The logger</param>
        public KDVTimePeriodStabilityReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger) : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;           
        }      

        /// <summary>
        /// The read method that dispatches the commands that execute the reading operations
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">Collection of ItemsToRead</param>
        /// <param name="values"> The Item values which are in ValueResultCollection</param>
        /// <param name="diagnosticInfo">The diagnostic information.</param>
        /// <returns>The result StatusCode</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();

            ItemValueResultCollection statusCollection = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection itemCollection = new ItemCollection();

            // The device item names carry index prefixes while the result is published under a
            // single unprefixed name.
            itemCollection.Add(new Item("0_CorrectedTimePeriodAverageOutofRange"));
            itemCollection.Add(new Item("1_CorrectedTimeStabilityAverageOutofRange"));

            statusCode = this._HartDataSource.Read(new SOLRELIO.Common.OperationContext(), itemCollection, out statusCollection, out diagnosticInfo);

            if (StatusCode.IsGood(statusCode))
            {
                ItemValueResult timePeriodStabilityInCalibalueRange = new ItemValueResult(new ItemIdentifier("CorrectedTimePeriodSignalOutofRange"));

                // Both flags must be present and non-null; if either is missing, no result is
                // added at all.
                if (statusCollection.Contains("0_CorrectedTimePeriodAverageOutofRange") && statusCollection["0_CorrectedTimePeriodAverageOutofRange"].Value != null &&
                    statusCollection.Contains("1_CorrectedTimeStabilityAverageOutofRange") && statusCollection["1_CorrectedTimeStabilityAverageOutofRange"].Value != null)
                {
                    // Convert.ToBoolean throws on text other than "True" or "False", so the device
                    // layer must deliver booleans or that text.
                    bool timePeriodAvgOutofRange = Convert.ToBoolean(statusCollection["0_CorrectedTimePeriodAverageOutofRange"].Value);
                    bool timeStabilityAvgOutofRange = Convert.ToBoolean(statusCollection["1_CorrectedTimeStabilityAverageOutofRange"].Value);
                    // The combined flag is the OR of the two: out of range if either average is
                    // out of range.
                    if (timePeriodAvgOutofRange || timeStabilityAvgOutofRange)
                    {
                        timePeriodStabilityInCalibalueRange.Value = true;                        
                    }
                    else
                    {                        
                        timePeriodStabilityInCalibalueRange.Value = false;
                    }

                    timePeriodStabilityInCalibalueRange.StatusCode = statusCode;
                    values.Add(timePeriodStabilityInCalibalueRange);
                }
            }
            return statusCode;
        }
    }
}
