/*
 * Reads the Lock_UnlockDeviceStatus item from the HART data source and turns its bits into one
 * Lock_UnlockDevice value. The value is 0 when lock is unsupported, 3 when bits 0, 1 and 3 are
 * set, 2 when bits 0 and 1 are set, and 1 otherwise. The requested items only need to be
 * non-empty; their names are not used.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Lock/Unlock
    /// </summary>
    public class SimpleReadLockDeviceStatusCommand : HartCommand
    {
        public SimpleReadLockDeviceStatusCommand(ILogger logger)
            : base(logger)
        {
        }

        public SimpleReadLockDeviceStatusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        #region ICommand<ItemCollection,ItemValueResultCollection> 成员

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = StatusCode.Good;


            values = new ItemValueResultCollection();
            ItemValueResultCollection resultCollection = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection realItemsToRead = new ItemCollection();
            realItemsToRead.Add(new Item("Lock_UnlockDeviceStatus"));

            // The caller's context is not passed on, and diagnosticInfo is replaced by the read's
            // diagnostics.
            result = _HartDataSource.Read(new OperationContext(), realItemsToRead, out resultCollection, out diagnosticInfo);

            if (StatusCode.IsGood(result))
            {
                ItemValueResult itemResult = new ItemValueResult(new ItemIdentifier("Lock_UnlockDevice"));
                // When the read is good but the status item is missing or null, values stays empty
                // while Good is returned.
                if (resultCollection.Contains("Lock_UnlockDeviceStatus") && resultCollection["Lock_UnlockDeviceStatus"].Value != null)
                {
                    int value = 0;
                    // A value that does not parse leaves 0, which is reported as unsupported.
                    int.TryParse(resultCollection["Lock_UnlockDeviceStatus"].Value.ToString(), out value);

                    //第0位用于判断设备是否支持Lock/Unlock,若该位为0则说明不支持
                    //第1位用于判断该位是否被锁定,若该位为1则说明被"软"锁定
                    //第3位用于判断该位是否被"硬"锁定
                    if ((value & 0x0001) == 0)
                    {
                        itemResult.Value = 0;
                    }
                    else
                    {
                        // The 0x000B test needs bits 0, 1 and 3 together, so 0x09 (bit 3 without
                        // bit 1) gives 1, 0x0B gives 3, and 0x03 or 0x07 gives 2.
                        if ((value & 0x000B) == 0x000B)
                        {
                            itemResult.Value = 3;
                        }
                        else if ((value & 0x0003) == 0x0003)
                        {
                            itemResult.Value = 2;
                        }
                        else
                        {
                            itemResult.Value = 1;
                        }
                    }

                    itemResult.StatusCode = result;
                    values.Add(itemResult);
                } 
            }
            
            return result;
        }

        #endregion
    }
}
