/*
 * Reports whether HART 7 event notification is on. It reads the EventStatus item from the data
 * source and reduces its low four bits to 1 or 0.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
   public class HART7EventNotifyReadCommand : HartCommand
    {
       private HartParameterCollection _extendedReplyParameter;

        public HART7EventNotifyReadCommand(ILogger logger)
            : base(logger)
        {
        }

        public HART7EventNotifyReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Response.Parameters = GetReadParameterCollection();
            _extendedReplyParameter = new HartParameterCollection();
            foreach (HartParameterTag paramTag in _Tag.ExtendedReply)
            {
                HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _extendedReplyParameter.Add(hartParameter);
            }
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // validate arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            // initialize output parameters.
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueResultCollection eventStatus = new ItemValueResultCollection();
            // The requested names are only checked to be non-empty; a single entry under a fixed
            // name is returned, built from EventStatus alone.
            ItemCollection item = new ItemCollection();
            item.Add(new Item("EventStatus"));
            StatusCode statusCode =  _HartDataSource.Read(context, item, out eventStatus , out diagnosticInfo);

            ItemValueResult value = new ItemValueResult();
            value.Name = "HART7EventNotifyControl";
            // Example: EventStatus 0x26 gives 0x06 and so 1, while 0x20 gives 0 and stays 0. Bits
            // above the low four do not count.
            value.Value = Convert.ToByte(eventStatus[0].Value) & 0x0F;
            if(Convert.ToInt16(value.Value) != 0)
            {
               value.Value = 1;
            }
            // The read's status goes on the value, while the method itself returns Good;
            // diagnostics are those of the read.
            value.StatusCode = statusCode;
            values.Add(value);
            return StatusCode.Good;
        }
    }
}
