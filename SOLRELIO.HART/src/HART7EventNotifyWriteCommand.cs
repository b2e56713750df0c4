using System;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
   /// <summary>
   /// Switches event notification with a read-modify-write of the EventStatus item in the data
   /// source: on sets bit 0, off clears the low four bits.
   /// </summary>
   public class HART7EventNotifyWriteCommand : HartCommand
    {

        public HART7EventNotifyWriteCommand(ILogger logger)
            : base(logger)
        {
        }

        public HART7EventNotifyWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            // validate arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

             // initialize output parameters.
            resultCollection = new ItemResultCollection();

            diagnosticInfo = null;
            ItemValueResultCollection eventStatus = new ItemValueResultCollection();
            ItemCollection item = new ItemCollection();
            item.Add(new Item("EventStatus"));
            StatusCode statusCode =  _HartDataSource.Read(context, item, out eventStatus, out diagnosticInfo);
            if (!StatusCode.IsGood(statusCode))
            {
                return statusCode;
            }
            // Only the low four bits change; the other bits are written back as read. With 0x26 read, a
            // nonzero request writes 0x27 (bit 0 set) and a zero request writes 0x20 (the four bits that
            // HART7EventNotifyReadCommand reports as on are cleared).
            int bitPos = 1;
            int notifyMask = 0x0F;

            ItemValueCollection value = new ItemValueCollection();
            ItemValue itemValue = new ItemValue();
            itemValue.Name = "EventStatus";
            
            // Only the first item's value is used. Zero clears the four bits; any other value sets bit 0.
            if(Convert.ToInt16(itemsToWrite[0].Value) == 0)
            {
                itemValue.Value = (Convert.ToInt32(eventStatus[0].Value) & ~(notifyMask));
            }
            else
            {
                itemValue.Value = (Convert.ToInt32(eventStatus[0].Value) | bitPos);
            }
            value.Add(itemValue);
            // The write status replaces the read status.
            statusCode = _HartDataSource.Write(context, value, out resultCollection, out diagnosticInfo);

            return statusCode;
        }

        /// <summary>
        /// Wraps the single item in a collection and delegates, returning the inner write's
        /// status together with its first result and diagnostic when present.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection value = new ItemValueCollection();
            value.Add(itemToWrite);
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection collectionresult = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            statusCode = Write(context, value, out collectionresult, out diagnosticInfoCollection);
            if (collectionresult != null && collectionresult.Count > 0)
            {
                result = collectionresult[0];
            }
            if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > 0)
            {
                diagnosticInfo = diagnosticInfoCollection[0];
            }
            return statusCode;
        }
    }
}
