/*
 * Writes a calset number to the device through the data source's Modbus-over-HART items, using the
 * same data type 2 and starting address 4659 as the calset read. The selection values and the
 * value to write go to the data source in a single write, whose status, results and diagnostics
 * are returned unchanged.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// Uses modbus over HART (737 specific) to write the calset number
    /// </summary>
    public class WriteCalSetNumberOverModbusCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public WriteCalSetNumberOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public WriteCalSetNumberOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // itemsToWrite needs at least one entry, as the first value is read without a check;
            // only that first value is sent and any further entries are ignored.
            ItemValueCollection commandList = new ItemValueCollection();

            ItemValue dataType = new ItemValue("ModbusOverHartDataType", 2);
            commandList.Add(dataType);

            ItemValue startingAddress = new ItemValue("ModbusOverHartStartingAddress", 4659);
            commandList.Add(startingAddress);

            ItemValue value = new ItemValue("ModbusDataValue", (itemsToWrite[0]).Value);
            commandList.Add(value);

            results = new ItemResultCollection();

            return _HartDataSource.Write(context, commandList, out results, out diagnosticInfo);            
        }
    }

}
