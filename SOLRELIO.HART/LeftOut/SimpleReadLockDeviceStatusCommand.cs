namespace SOLRELIO.HART
{
    using System;

    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    public class SimpleReadLockDeviceStatusCommand : HartCommand
    {
        /// <summary>
        /// This constructor is used when we want to create the command,
        /// but we are never going to execute it (only need to access its information)
        /// </summary>
        /// <param name="logger">The logger</param>
        public SimpleReadLockDeviceStatusCommand(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// This constructor is used to initialize the protected log number with a cutsom value
        /// </summary>
        /// <param name="dataSource">The device communication layer</param>
        /// <param name="tag">The details of this specific command, as configured in the configuration xml file</param>
        /// <param name="config">The application configuration, as read from the configuration xml file</param>
        /// <param name="channel">This is the channel this DevicePort is communication to, if it needs to be accessed by the Command</param>
        /// <param name="logger">The logger</param>
        public SimpleReadLockDeviceStatusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// The read method that dispatches the commands that execute the reading operations
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">Collection of ItemsToRead</param>
        /// <param name="values"> The Item values which are in ValueResultCollection</param>
        /// <param name="diagnosticInfo">The diagnostic information.</param>
        /// <returns>The result StatusCode</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();

            ItemValueResultCollection statusCollection = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection itemCollection = new ItemCollection();
            // The item requested from the device is Lock_UnlockDeviceStatus, while the value
            // returned to the caller is named Lock_UnlockDevice.
            itemCollection.Add(new Item("Lock_UnlockDeviceStatus"));

            statusCode = this._HartDataSource.Read(new SOLRELIO.Common.OperationContext(), itemCollection, out statusCollection, out diagnosticInfo);

            if (StatusCode.IsGood(statusCode))
            {
                ItemValueResult lockUnLockDevice = new ItemValueResult(new ItemIdentifier("Lock_UnlockDevice"));

                // If the status item is absent or null, nothing is added to values even though the
                // returned code may be Good.
                if (statusCollection.Contains("Lock_UnlockDeviceStatus") && statusCollection["Lock_UnlockDeviceStatus"].Value != null)
                {
                    int status = 0;
                    // A value that does not parse leaves status at 0, which reports the device as
                    // unlocked.
                    int.TryParse(statusCollection["Lock_UnlockDeviceStatus"].Value.ToString(), out status);

                    // Bit 0 clear means value 0 regardless of the other bits.
                    if ((status & 1) == 0)
                    {
                        lockUnLockDevice.Value = 0;
                    }
                    else
                    {
                        // Checked before the mask 3, because any status matching 11 (bits 0, 1 and
                        // 3) also matches 3. For example, status 11 gives 3, status 3 gives 2, and
                        // status 1 or 9 gives 1.
                        if ((status & 11) == 11)
                        {
                          lockUnLockDevice.Value = 3;
                        }
                        else if ((status & 3) == 3)
                        {
                           lockUnLockDevice.Value = 2;
                        }
                        else
                        {
                            lockUnLockDevice.Value = 1;
                        }
                    }

                    lockUnLockDevice.StatusCode = statusCode;
                    values.Add(lockUnLockDevice);
                }
            }

            return statusCode;
        }
    }
}
