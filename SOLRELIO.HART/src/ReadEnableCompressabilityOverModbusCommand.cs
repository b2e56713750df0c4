/*
 * Reads one value through the HART data source by a Modbus selection: it writes data type code 1
 * and starting address 442, then reads ModbusDataValue. That value is returned as a single result.
 * The class keeps no state of its own, and each call makes both exchanges in that order.
 */
namespace SOLRELIO.HART
{
    using System.Security.Permissions;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Reads enable compressibility calulations value and adds
    /// it to the output item collection
    /// </summary>
    public class ReadEnableCompressabilityOverModbusCommand : HartCommand
    {
        public ReadEnableCompressabilityOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        public ReadEnableCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// The requested items are only checked for null or empty. Whatever they name, exactly one
        /// result comes back, always under the fixed name EnableCompressibilityCalculation.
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
            itemVal = new ItemValue("ModbusOverHartStartingAddress", 442);
            itemsToWrite.Add(itemVal);

            ItemResultCollection results = new ItemResultCollection();
            // Both selection items go in one write call. Its diagnostics become the caller's
            // diagnosticInfo, and its per-item results are not used.
            StatusCode status = _HartDataSource.Write(context, itemsToWrite, out results, out diagnosticInfo);

            // This is a placeholder: if the write fails the read is skipped, and this object's
            // Value is what the result carries.
            ItemValueResult itemValue = new ItemValueResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            // A failed selection write skips the read and decides the returned code and the item
            // status; else only this read does.
            status = StatusCode.IsError(status) ? status : _HartDataSource.Read(context, new Item("ModbusDataValue"), out itemValue, out diagInfo);

            ItemValueResult resultItem = new ItemValueResult("EnableCompressibilityCalculation");

            resultItem.Value = itemValue.Value;
            resultItem.StatusCode = status;
            values.Add(resultItem);

            return status;
        }
    }
}
