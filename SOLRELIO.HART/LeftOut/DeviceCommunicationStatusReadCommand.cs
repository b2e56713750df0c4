/*
 * Returns the device communication status without reading any requested item. Read checks its
 * arguments and then builds one result named "DeviceCommunicationStatus", whose value comes from
 * _Interface.GetCommunicationStatus() and whose status is Good. The diagnostic collection comes
 * back empty.
 */
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class DeviceCommunicationStatusReadCommand : HartCommand
    {
        #region Constructors

        public DeviceCommunicationStatusReadCommand( ILogger logger )
            : base( logger )
        {
        }

        public DeviceCommunicationStatusReadCommand( IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger ) :
            base( dataSource, tag, config, channel, logger )
        {
            // Only this constructor assigns _Log here; the logger-only constructor leaves that to
            // the base.
            _Log = logger;
        }

        #endregion Constructors

        #region Methods

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            #region Validate Parameters
            Guard.ArgumentNotNull(context, "context");
            // The collection must hold at least one item, though its item names are not consulted
            // below.
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            #endregion Validate Parameters

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            ItemValueResult valueResult = new ItemValueResult();
            valueResult.Name = "DeviceCommunicationStatus";
            valueResult.Value = _Interface.GetCommunicationStatus();
            // The status is Good whatever GetCommunicationStatus returns, and Read itself also
            // returns Good.
            valueResult.StatusCode = StatusCode.Good;

            values.Add(valueResult);

            return StatusCode.Good;
        }

        #endregion Methods

    }
}
