/*
 * Reads one value through the HART data source by a Modbus selection: a write of data type code 4
 * and starting address 4183, followed by a read of ModbusDataValue. The value is returned as a
 * single result. Nothing is kept between calls, so each call repeats both exchanges in that order.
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
    /// Reads the user defined compressibility value and adds
    /// it to the output item collection
    /// </summary>
    public class ReadUserDefinedCompressabilityOverModbusCommand : HartCommand
    {
        public ReadUserDefinedCompressabilityOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        public ReadUserDefinedCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// itemsToRead is only checked for null or empty. Its names and count do not change what is
        /// read, and one result named UserDefinedCompressibility is always returned.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection();

            ItemValue itemVal = new ItemValue("ModbusOverHartDataType", 4); // 4 is Float.
            itemsToWrite.Add(itemVal);
            itemVal = new ItemValue("ModbusOverHartStartingAddress", 4183);
            itemsToWrite.Add(itemVal);

            ItemResultCollection results = new ItemResultCollection();
            // The write's diagnostics are handed back as diagnosticInfo. Its per-item results and
            // the later read's diagInfo are not passed on.
            StatusCode status = _HartDataSource.Write(context, itemsToWrite, out results, out diagnosticInfo);

            // If the selection write fails, no read is made and this placeholder's Value goes into
            // the result.
            ItemValueResult itemValue = new ItemValueResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            // A failed selection write skips the read and decides the returned code and the item
            // status; else only this read does.
            status = StatusCode.IsError(status) ? status : _HartDataSource.Read(context, new Item("ModbusDataValue"), out itemValue, out diagInfo);

            ItemValueResult resultItem = new ItemValueResult("UserDefinedCompressibility");

            resultItem.Value = itemValue.Value;
            resultItem.StatusCode = status;
            values.Add(resultItem);

            return status;
        }
    }
}
