/*
 * Reads and writes one value through the Modbus-over-HART items of the data source. Each call
 * first writes ModbusOverHartDataType as 2 and ModbusOverHartStartingAddress as 2555. A write
 * sends the caller's value as ModbusDataValue in that same call. A read sends the two selectors
 * alone and then reads ModbusUInt16Value. The single-item Write wraps its item in a collection and
 * goes through the collection Write.
 */
using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    public class ReadWriteHartUniversalModeCommand : HartCommand
    {
        public ReadWriteHartUniversalModeCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger) : base(dataSource, tag, config, channel, logger) { }

        /// <summary>
        /// Only itemsToWrite[0].Value is sent, and the three items go out in one data source write
        /// whose status is returned as is. resultCollection is left empty, and the per-item results
        /// of that write are not copied into it.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;
            ItemValueResultCollection readResult = new ItemValueResultCollection();
            ItemResultCollection writeResultCollection = new ItemResultCollection();
            ItemValueCollection writePrimerItems = new ItemValueCollection();
            ItemCollection readItems = new ItemCollection();

            ItemValue modbusDataType = new ItemValue("ModbusOverHartDataType");
            modbusDataType.Value = 2;
            ItemValue modbusAddress = new ItemValue("ModbusOverHartStartingAddress");
            modbusAddress.Value = 2555;
            ItemValue modbusValue = new ItemValue("ModbusDataValue");
            modbusValue.Value = itemsToWrite[0].Value;

            writePrimerItems.Add(modbusDataType);
            writePrimerItems.Add(modbusAddress);
            writePrimerItems.Add(modbusValue);
            status = base._HartDataSource.Write(context, writePrimerItems, out writeResultCollection, out diagnosticInfo);
            return status;
        }

        /// <summary>
        /// Only the first requested item matters: its name labels the one result, which carries the
        /// value read from ModbusUInt16Value. Any further requested items get no result.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            values = new ItemValueResultCollection();
            StatusCode status = StatusCode.Good;
            diagnosticInfo = null;
            ItemValueResultCollection readResult = new ItemValueResultCollection();
            ItemResultCollection writeResultCollection = new ItemResultCollection();
            ItemValueCollection writePrimerItems = new ItemValueCollection();
            ItemCollection readItems = new ItemCollection();

            ItemValue modbusDataType = new ItemValue("ModbusOverHartDataType");
            modbusDataType.Value = 2;
            ItemValue modbusAddress = new ItemValue("ModbusOverHartStartingAddress");
            modbusAddress.Value = 2555;

            writePrimerItems.Add(modbusDataType);
            writePrimerItems.Add(modbusAddress);
            // This write selects the register that ModbusUInt16Value then reports, so it must come
            // before the read. If it fails, its status is returned and no read is made.
            status = base._HartDataSource.Write(context, writePrimerItems, out writeResultCollection, out diagnosticInfo);
            // IsError, not IsGood, is tested here, so a status that is neither good nor an error
            // still lets the read go ahead.
            if (StatusCode.IsError(status))
            {
                return status;
            }
            readItems.Add(new Item("ModbusUInt16Value"));

            // The read's status is what the method returns, and readResult[0] is taken as the
            // value whatever that status is.
            status = base._HartDataSource.Read(context, readItems, out readResult, out diagnosticInfo);
            ItemValueResult result = new ItemValueResult();
            result.Name = itemsToRead[0].Name;
            result.Value = readResult[0].Value;
            values.Add(result);

            return status;
        }

        /// <summary>
        /// The collection Write adds nothing to its results, so result stays the new empty
        /// ItemResult and diagnosticInfo stays the new empty DiagnosticInfo. Only the returned
        /// status reports the outcome.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);
            StatusCode status = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagInfo = new DiagnosticInfoCollection();
            
            status = this.Write(context, itemsToWrite, out resultCollection, out diagInfo);
            
            return status;
        }
    }
}
