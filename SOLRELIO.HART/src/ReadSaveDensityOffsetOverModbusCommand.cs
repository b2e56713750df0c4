namespace SOLRELIO.HART
{
    using System.Security.Permissions;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Reads the save density offset value and adds
    /// it to the output item collection
    /// </summary>
    public class ReadSaveDensityOffsetOverModbusCommand : HartCommand
    {
        public ReadSaveDensityOffsetOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        public ReadSaveDensityOffsetOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// Two exchanges: write type code 1 and starting address 441, then read ModbusDataValue.
        /// Exactly one result is returned, under the name of the first item asked for.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();

            ItemValue itemVal = new ItemValue("ModbusOverHartDataType", 1); // 1 is bool
            itemsToWrite.Add(itemVal);
            itemVal = new ItemValue("ModbusOverHartStartingAddress", 441);
            itemsToWrite.Add(itemVal);

            ItemResultCollection results = new ItemResultCollection();
            // The selection must be written before the read, because the read carries no address
            // or type of its own.
            StatusCode status = _HartDataSource.Write(context, itemsToWrite, out results, out diagnosticInfo);

            ItemValueResult itemValue = new ItemValueResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            // A failed selection write skips the read and decides the returned code and the item
            // status; else only this read does.
            status = StatusCode.IsError(status) ? status : _HartDataSource.Read(context, new Item("ModbusDataValue"), out itemValue, out diagInfo);

            ItemValueResult resultItem = new ItemValueResult(itemsToRead[0].Name);

            resultItem.Value = itemValue.Value;
            resultItem.StatusCode = status;
            values.Add(resultItem);

            return status;
        }
    }
}
