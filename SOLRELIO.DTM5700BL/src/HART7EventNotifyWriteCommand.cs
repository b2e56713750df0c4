using System;
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Custom HART7 implementation for the event notify write command. Sets the notification bit (bit 0) of the event status, or clears the low four bits that HART7EventNotifyReadCommand reports as notification on.
    /// </summary>
    public class HART7EventNotifyWriteCommand : HartCommand
    {
        public HART7EventNotifyWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger) : base(dataSource, tag, config, channel, logger) { }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;
            ItemValueResultCollection readResult = new ItemValueResultCollection();
            ItemCollection readItem = new ItemCollection();

            readItem.Add(new Item("EventStatus"));

            // Read the current event status first, so the write below changes only the low four bits and
            // keeps the other bits as the device reports them.
            status = base._HartDataSource.Read(context, readItem, out readResult, out diagnosticInfo);
            if (!StatusCode.IsGood(status))
            {
                return status;
            }

            int bit0Mask = 0x01;
            int notifyMask = 0x0F;

            ItemValueCollection writeItem = new ItemValueCollection();

            ItemValue addItem = new ItemValue();
            addItem.Name = "EventStatus";
            // Only the first item's value is used: zero clears bits 0 to 3, any other value sets bit 0.
            // For example, status 0x26 with value 1 gives 0x27, and 0x27 with value 0 gives 0x20.
            if (Convert.ToInt16(itemsToWrite[0].Value) == 0)
            {
                addItem.Value = Convert.ToInt32(readResult[0].Value) & ~notifyMask;
            }
            else
            {
                addItem.Value = Convert.ToInt32(readResult[0].Value) | bit0Mask;
            }
            writeItem.Add(addItem);


            ItemResultCollection resultForWriteItem;
            status = base._HartDataSource.Write(context, writeItem, out resultForWriteItem, out diagnosticInfo);
            // Every requested item gets the same status, the one from the single EventStatus
            // write.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = status;
                resultCollection.Add(result);
            }

            return status;
        }

        /// <summary>
        /// Wraps the one item in a collection and delegates to the collection overload.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);
            StatusCode status = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagInfo = new DiagnosticInfoCollection();

            status = this.Write(context, itemsToWrite, out resultCollection, out diagInfo);
            foreach (ItemResult itemResult in resultCollection)
            {
                result = itemResult;
            }
            
            return status;
        } 
    }
}
