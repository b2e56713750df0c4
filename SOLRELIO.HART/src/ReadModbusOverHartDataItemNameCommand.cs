/*
 * Defines a HART command whose Read checks its arguments and returns Good with empty results,
 * without building a request or using the channel.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// A command whose read reports success without reading anything.
    /// </summary>
    public class ReadModbusOverHartDataItemNameCommand : HartCommand
    {
        #region Constructors
        public ReadModbusOverHartDataItemNameCommand(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The data source, command definition, configuration and channel go to the base unchanged;
        /// Read uses none of them.
        /// </summary>
        public ReadModbusOverHartDataItemNameCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        #endregion

        #region Public
        #region Read

        /// <summary>
        /// Returns Good with empty values and diagnostics, and sends nothing to the device.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Runs the same Guard checks as the other commands' Read methods before anything else.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = new StatusCode(StatusCodes.Good);
            values = new ItemValueResultCollection();
            // An empty collection rather than null, so callers can enumerate it without a null
            // check.
            diagnosticInfo = new DiagnosticInfoCollection();

            return status;
        }
        #endregion
        #endregion
    }
}
