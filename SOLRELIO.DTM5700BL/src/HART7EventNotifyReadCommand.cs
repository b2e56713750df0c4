/*
 * Reports a single HART7EventNotifyControl flag, whatever items are requested. The flag is derived
 * from the EventStatus value, which is read through the data source.
 */
using System;
using SOLRELIO.HART;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    public class HART7EventNotifyReadCommand : HartCommand
    {
        private SOLRELIO.HART.HartParameterCollection _extendedReplyParameter;

        #region Constructor

        public HART7EventNotifyReadCommand(SOLRELIO.Network.IDataSource dataSource, SOLRELIO.HART.HartCommandDefinition tag, SOLRELIO.HART.HartConfiguration config, SOLRELIO.Network.IChannel channel, SOLRELIO.Util.ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            this._Response.Parameters = this.GetReadParameterCollection();
            this._extendedReplyParameter = new SOLRELIO.HART.HartParameterCollection();

            foreach (var k in this._Tag.ExtendedReply)
            {
                SOLRELIO.HART.HartParameter p = new SOLRELIO.HART.HartParameter(k.Name, k.Length, k.DataType);
                this._extendedReplyParameter.Add(p);
            }
        }
        #endregion

        #region IHartDevice Members

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // EventStatus is read through the data source, and that read's diagnostics become this
            // call's diagnosticInfo. Its status is not checked, and the first result is used
            // directly.
            ItemValueResultCollection EventStatusResult = new ItemValueResultCollection();
            ItemCollection itemCollection = new ItemCollection() {new Item("EventStatus")};
            _HartDataSource.Read(context, itemCollection, out EventStatusResult, out diagnosticInfo);

            // Only the low four bits of EventStatus are kept. For example, 0x25 leaves 5 and 0x20
            // leaves 0.
            ItemValueResult controlResult = new ItemValueResult()
                {
                    Name = "HART7EventNotifyControl", Value = Convert.ToByte(EventStatusResult[0].Value) & 0x0F
                };
            // Any nonzero low nibble collapses to 1, so the flag is always 0 or 1.
            if (Convert.ToInt16(controlResult.Value) != 0)
            {
                controlResult.Value = 1;
            }
            values.Add(controlResult);

            // Good is returned regardless of the EventStatus read's status.
            return StatusCode.Good;
        }
        #endregion
    }
}
