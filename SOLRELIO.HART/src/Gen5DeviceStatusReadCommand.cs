using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;

using System;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Maps the alert summary bits to one status category, given to every requested item.
    /// </summary>
    public class Gen5DeviceStatusReadCommand : HartCommand
    {
        #region Constructors

        public Gen5DeviceStatusReadCommand( ILogger logger )
            : base( logger )
        {
        }

        public Gen5DeviceStatusReadCommand( IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger ) :
            base( dataSource, tag, config, channel, logger )
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The value results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            #region Validate Parameters
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            #endregion Validate Parameters

            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            ItemValueResultCollection localValues = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection items = new ItemCollection();
            Item item = new Item( "NE107AlertSummary" );
            items.Add(item);
            // Uses a fresh context, not the caller's. The status of this read is what the method
            // returns; items get a category only when a summary value was read.
            statusCode = _HartDataSource.Read(new OperationContext(), items, out localValues, out diagnosticInfo);

            foreach(Item inItem in itemsToRead)
            {
                ItemValueResult valueResult = new ItemValueResult( new ItemIdentifier( inItem.Name ) );

                // Without a summary value the item gets no category and carries the read's status.
                if ( !StatusCode.IsGood(statusCode) || localValues["NE107AlertSummary"].Value == null)
                {
                    valueResult.StatusCode = StatusCode.IsGood(statusCode) ? localValues["NE107AlertSummary"].StatusCode : statusCode;
                    values.Add( valueResult );
                    continue;
                }
                // Convert.ToUInt16 throws OverflowException for values below 0 or above 65535.
                int NE107AlertSummary = Convert.ToUInt16(localValues["NE107AlertSummary"].Value);

                valueResult.Value = 0;

                // True when bit 0 or bit 1 is set; the second clause adds no case. Checks run in
                // priority order, so 0x0C (bits 2 and 3) gives 5, and 0x11 gives 6. With none of
                // bits 0 to 4 set the value stays 0.
                if( !((NE107AlertSummary & 0x01) != 0x01 &&
                     (NE107AlertSummary & 0x02) != 0x02) ||
                     ((NE107AlertSummary & 0x03) == 0x03) )
                {
                    valueResult.Value = 6; // Bit 0 or Bit 1 is 1 device status is diagnostic.
                }
                else if( ( NE107AlertSummary & 0x04 ) == 0x04 )
                {
                    valueResult.Value = 5; // Bit 2 is 1 device status is failure
                }
                else if( (NE107AlertSummary & 0x08) == 0x08 )
                {
                    valueResult.Value = 4; // Bit 3 is 1 device status is off spec
                }
                else if( ( NE107AlertSummary & 0x10 ) == 0x10 )
                {
                    valueResult.Value = 7; // Bit 4 is 1 device status is maintenance required.
                }
                valueResult.StatusCode = StatusCode.Good;
                values.Add( valueResult );
            }
            return statusCode;
        }

        #endregion Methods
    }
}
