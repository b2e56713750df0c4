/*
 * Reads a single calset number from the device through the data source's Modbus-over-HART items. A
 * selection write sets ModbusOverHartDataType to 2 and ModbusOverHartStartingAddress to 4659, then
 * ModbusDataValue is read and returned under the name CalSetNumber. The read happens only after
 * that selection write and is skipped when the write reports an error.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    //--------------------------------------------------------------------------------------
    /// <summary>
    /// A Read command complex command that te involved obtaining a calset number via 
    /// modbus over HART (737 specific)
    /// </summary>
    public class ReadCalSetNumberOverModbusCommand : HartCommand
    {
        //--------------------------------------------------------------------------------------
        public ReadCalSetNumberOverModbusCommand(ILogger logger)
            : base(logger)
        {
        }

        //--------------------------------------------------------------------------------------
        public ReadCalSetNumberOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// The names in itemsToRead are not used beyond the non-empty check; the result always
        /// holds exactly one entry, CalSetNumber.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection commandList = new ItemValueCollection();

            ItemValue dataType = new ItemValue("ModbusOverHartDataType", 2);
            commandList.Add(dataType);

            ItemValue startingAddress = new ItemValue("ModbusOverHartStartingAddress", 4659);
            commandList.Add(startingAddress);

            ItemResultCollection writeResults = new ItemResultCollection();
            // The read status reaches the caller unless this selection write fails. The diagnosticInfo
            // handed back comes from this selection write.
            StatusCode writeStatus = _HartDataSource.Write(context, commandList, out writeResults, out diagnosticInfo);

            // If the write fails the read is skipped, and this default result supplies the
            // CalSetNumber value, with the write's error as its status.
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo writeDiag = new DiagnosticInfo();
            // The read's own diagnostic lands in writeDiag and is dropped.
            StatusCode readStatus = StatusCode.IsError(writeStatus) ? writeStatus : _HartDataSource.Read(context, new Item("ModbusDataValue"), out result, out writeDiag);
            ItemValueResult calSetResult = new ItemValueResult("CalSetNumber");
            calSetResult.Value = result.Value;
            calSetResult.StatusCode = readStatus;
            values.Add(calSetResult);

            return readStatus;
        }
    }

}
