/*
 * Writes one value to the device over Modbus through the HART data source, in a single data source
 * write of three items: type code 4, starting address 4183 and the value.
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
    /// Writes the user defined compressibility value
    /// to the device over Modbus
    /// </summary>
    public class WriteUserDefinedCompressabilityOverModbusCommand : HartCommand
    {
        public WriteUserDefinedCompressabilityOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        public WriteUserDefinedCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// Only itemsToWrite[0] is used, whatever its name, so the caller must supply at least one
        /// item; no arguments are checked here.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue itemVal = new ItemValue("ModbusOverHartDataType", 4); // 4 is Float.
            modbusItemsToWrite.Add(itemVal);
            itemVal = new ItemValue("ModbusOverHartStartingAddress", 4183);
            modbusItemsToWrite.Add(itemVal);

            itemVal = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(itemVal);

            results = new ItemResultCollection();
            // results and diagnosticInfo come from the data source's write of the three Modbus
            // items, not from the caller's item names.
            StatusCode status = _HartDataSource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);

            return status;
        }
    }
}
