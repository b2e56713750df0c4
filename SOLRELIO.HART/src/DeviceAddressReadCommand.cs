/*
 * Answers read requests by reporting the address held by the HART data source for every requested
 * item, whatever the item's name, with no device traffic of its own. Each item gets an S_OK result
 * and a matching S_OK diagnostic, so the two output collections stay aligned by index.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;


namespace SOLRELIO.HART
{
    public class DeviceAddressReadCommand : HartCommand
    {
        #region Constructors
        public DeviceAddressReadCommand(ILogger logger) : base(logger)
        {
        }

        public DeviceAddressReadCommand(IDataSource dataSource, HartCommandDefinition tag,
		                          HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel,logger)
        {
			_Log = logger;
        }
        #endregion

        #region HartCommand overrides
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode returnStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            ItemValueResultCollection subSet = new ItemValueResultCollection();

            diagnosticInfo = new DiagnosticInfoCollection();
            foreach (Item item in itemsToRead)
            {
                ItemValueResult ivr = new ItemValueResult(item.Name, ResultID.S_OK);
                // Every item receives the same address value; the item name only labels the
                // result.
                ivr.Value = _HartDataSource.Address;
                values.Add(ivr);
                diagnosticInfo.Add(new DiagnosticInfo(ResultID.S_OK));
            }
            // Reads cannot fail here: Good is returned once both guards pass.
            return returnStatusCode;

        }
        #endregion
    }
}
