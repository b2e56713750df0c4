/*
 * Produces one combined out-of-range signal from two correction flags. Read ignores which items
 * were asked for, beyond checking that the list is not empty. It always reads
 * 0_CorrectedTimePeriodAverageOutofRange and 1_CorrectedTimeStabilityAverageOutofRange from the
 * HART data source, ORs the two, and returns a single CorrectedTimePeriodSignalOutofRange result.
 */
using System;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Command description
    /// Command name - KDVTimePeriodStabilityRead
    /// </summary>
    public class KDVTimePeriodStabilityReadCommand : HartCommand
    {

        #region Public Constuctors
        public KDVTimePeriodStabilityReadCommand(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Constructors

        public KDVTimePeriodStabilityReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        #endregion

        #region Functions
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();

            ItemValueResultCollection original = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            ItemCollection items = new ItemCollection();
            // These two names are fixed, whatever is in itemsToRead.
            items.Add(new Item("0_CorrectedTimePeriodAverageOutofRange"));
            items.Add(new Item("1_CorrectedTimeStabilityAverageOutofRange"));
			
            // The read runs under a new OperationContext, not the caller's context, and it
            // replaces diagnosticInfo with the data source's diagnostics.
            status = _HartDataSource.Read(new OperationContext(), items, out original, out diagnosticInfo);
            if (StatusCode.IsGood(status))
            {
                ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier("CorrectedTimePeriodSignalOutofRange"));
                // Both flags must be present and non-null. If either is missing or null, or if the
                // read failed, values comes back empty while the read status is still returned.
                if (original.Contains("0_CorrectedTimePeriodAverageOutofRange") && original["0_CorrectedTimePeriodAverageOutofRange"].Value != null && original.Contains("1_CorrectedTimeStabilityAverageOutofRange") && original["1_CorrectedTimeStabilityAverageOutofRange"].Value != null)
                {

                    //convert for input 
                    bool data1 = Convert.ToBoolean(original["0_CorrectedTimePeriodAverageOutofRange"].Value);
                    bool data2 = Convert.ToBoolean(original["1_CorrectedTimeStabilityAverageOutofRange"].Value);

                    // For example, false and true give true, and only false and false give false.
                    if (data1 || data2)
                    {
                        itemValueResult.Value = true;
                    }
                    else
                    {
                        itemValueResult.Value = false;
                    }

                    itemValueResult.StatusCode = status;
                    values.Add(itemValueResult);

                }
            }
            return status;
        }
        #endregion





    }


}
