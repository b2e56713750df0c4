using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Reads and writes values held on configuration data item definitions. No HART command is sent
    /// here.
    /// </summary>
    public class ReadModbusOverHartDataCommand : HartCommand
    {
        #region Public Constructor

        public ReadModbusOverHartDataCommand(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadModbusOverHartDataCommand"/> class.
        /// </summary>
        /// <param name="dataSource">Supporting data source.</param>
        /// <param name="tag">Tag defintion associated with this DCI command definition instance.</param>
        /// <param name="config">The supporting DCI configuration.</param>
        /// <param name="channel">The supporting channel</param>
        /// <param name="logger">Supporting logging mechanism</param>
        public ReadModbusOverHartDataCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            
            foreach (Item item in itemsToRead)
            {
                // Names without a definition are skipped, so the returned values can hold fewer
                // entries than were requested.
                VariableDefinition variableDefinition = this._Configuration.GetDataItemDefinition(item.Name);
                if (variableDefinition != null)
                {
                    ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier(item.Name));
                    // This returns whatever was last stored on the definition, which Write always
                    // stores as a string.
                    itemValueResult.Value = variableDefinition.Value;
                    values.Add(itemValueResult);
                }
            }
            // The result is always Good, even when no name matched.
            return result;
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
                if (variableDefinition != null)
                {
                    // Convert.ToString turns a null value into an empty string. The result echoes
                    // the original value, not the stored string.
                    variableDefinition.Value = Convert.ToString(item.Value);
                    ItemResult itemValueResult = new ItemResult { Name = item.Name, Result = item.Value };
                    resultCollection.Add(itemValueResult);
                }
            }
            return result;

        }
        #endregion

    }
}
