/*
 * Writes one value to the device over Modbus through the HART data source. It does this in a
 * single data source write of three items: type code 1, starting address 442 and the value.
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
    /// Writes the enable compressibility calculations value
    /// to the device over Modbus
    /// </summary>
    public class WriteEnableCompressabilityOverModbusCommand : HartCommand
    {
        public WriteEnableCompressabilityOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        public WriteEnableCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// The caller must supply at least one item, and only the first is sent, whatever its name.
        /// No argument checks run here.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue itemVal = new ItemValue("ModbusOverHartDataType", 1); // 1 is bool
            modbusItemsToWrite.Add(itemVal);
            itemVal = new ItemValue("ModbusOverHartStartingAddress", 442);
            modbusItemsToWrite.Add(itemVal);

            itemVal = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(itemVal);           
            
            results = new ItemResultCollection();
            // results and diagnosticInfo are whatever the data source returns for the three Modbus
            // items, not entries named after the caller's item.
            StatusCode status = _HartDataSource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);

            return status;
        }
    }
}
