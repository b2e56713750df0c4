using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.HART
{
    /// <summary>
    /// A write-only counterpart that stores values on configuration data item definitions without
    /// sending a HART command.
    /// </summary>
    public class WriteModbusOverHartDataCommand : HartCommand
    {

        #region Public Constructor
     


        public WriteModbusOverHartDataCommand(ILogger logger) :
            base(logger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteModbusOverHartDataCommand"/> class.
        /// </summary>
        /// <param name="dataSource">Supporting data source.</param>
        /// <param name="tag">Tag defintion associated with this DCI command definition instance.</param>
        /// <param name="config">The supporting DCI configuration.</param>
        /// <param name="channel">The supporting channel</param>
        /// <param name="logger">Supporting logging mechanism</param>
        public WriteModbusOverHartDataCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // The write parameter collection is built once at construction.
            _Request.Parameters = GetWriteParameterCollection();
        }

        /// <summary>
        /// Writes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="resultCollection">The result collection.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;
            foreach (ItemValue item in itemsToWrite)
            {
                VariableDefinition variableDefinition = this._Configuration.GetDataItemDefinition(item.Name);
                // Names with no configuration definition are skipped and get no result entry.
                if (variableDefinition != null)
                {
                    // The value is stored as a string, and a null value becomes an empty string.
                    variableDefinition.Value = Convert.ToString(item.Value);
                    ItemResult itemValueResult = new ItemResult { Name = item.Name, Result = item.Value };
                    resultCollection.Add(itemValueResult);
                }
            }
            // The result is always Good, whether or not any name matched.
            return result;
        }
        /// <summary>
        /// Writes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The item to write.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // The single item is wrapped in a collection and handed to the collection overload. A
            // null context is rejected there.
            ItemValueCollection collection = new ItemValueCollection();
            collection.Add(itemToWrite);
            StatusCode sc = StatusCode.Good;
            // The result and diagnostic info returned are new empty objects. Nothing from the
            // collection write is copied into them.
            result  = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection outCollection = new ItemResultCollection();
            DiagnosticInfoCollection infoCollection= new DiagnosticInfoCollection();
            Write(context, collection, out outCollection, out infoCollection);

            // This returns Good no matter what the collection write reported.
            return sc;
        }

        #endregion

    }
}
