/*
 * Writes one value to the device over Modbus through the HART data source, as one data source
 * write of three items: type code 1, starting address 441, then the value.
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
    /// Writes the save density offset value
    /// to the device over Modbus
    /// </summary>
    public class WriteSaveDensityOffsetOverModbusCommand : HartCommand
    {
        public WriteSaveDensityOffsetOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        public WriteSaveDensityOffsetOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// At least one item must be supplied, and only the first one's value is sent, whatever its
        /// name. Nothing is checked here.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue itemVal = new ItemValue("ModbusOverHartDataType", 1); // 1 is bool
            modbusItemsToWrite.Add(itemVal);
            itemVal = new ItemValue("ModbusOverHartStartingAddress", 441);
            modbusItemsToWrite.Add(itemVal);

            itemVal = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(itemVal);

            results = new ItemResultCollection();
            // The caller gets the data source's results and diagnostics for the three Modbus
            // items, not entries named after its own item.
            StatusCode status = _HartDataSource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);

            return status;
        }
    }
}
