/*
 * Reads device data by executing the command once and then answering each requested item from the
 * response parameter of the same name. Every value is stamped with that one execution status, and
 * diagnosticInfo is always returned null.
 */
using SOLRELIO.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Data;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
    public class SimpleReadCommand : EthernetIPCommand
    {
        #region Constructor
        /// <summary>
        /// Initializes the instance with its data source, tag, configuration, channel and command logger objects.
        /// </summary>
        /// <param name="dataSource">Data source.</param>
        /// <param name="tag">Command tag.</param>
        /// <param name="config">Configuration.</param>
        /// <param name="channel">Device channel.</param>
        /// <param name="logger">command logger.</param>
        public SimpleReadCommand(IDataSource dataSource, EthernetIPCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger) : base(dataSource, tag, config, channel, logger)
        {
            // The response parameter collection is built up front so Read has named parameters to
            // search after each execution.
            _Response = GetResponseParameterCollection();
        }
        #endregion

        #region Public Methods
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // The command runs once per call however many items are requested. Even on a bad
            // status, the loop below still reports the parameters' current values.
            status = ExecuteCommand();

            foreach (Item item in itemsToRead)
            {
                
                IParameter receiveParameter = _Response.Find(x => x.Name == item.Name);

                // Items with no response parameter of the same name are skipped, so values can
                // hold fewer entries than itemsToRead.
                if (receiveParameter != null)
                {

                    ItemValueResult readResult = new ItemValueResult();
                    readResult.Name = receiveParameter.Name;
                    readResult.Value = receiveParameter.Value;
                    readResult.StatusCode = status;

                    values.Add(readResult);
                }
            }

            return status;
        }
        #endregion

    }
}
