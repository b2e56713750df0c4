/*
 * Reads one register by first writing a data-type selection (2) and a starting address (0x1055) to
 * the HART data source, and then reading the "ModbusDataValue" item from that same source. The
 * value is returned under the item name "MBUS_ViscRangeSelIndex_Hart", so callers see it as that
 * item rather than as the generic Modbus value. The order matters, because the read relies on the
 * selection written just before it.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
    public class ReadViscosityRangeSelectionOverModbusCommand : HartCommand
    {
        public ReadViscosityRangeSelectionOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config,
            IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
			_Log = logger;
        }

        /// <summary>
        /// Returns the first error status from either step, and in that case values stays empty; on
        /// success values holds a single item and the status is Good.
        /// </summary>
        public override StatusCode Read(OperationContext context, 
                                        ItemCollection itemsToRead,
                                        out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {

			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

			StatusCode result = StatusCode.Good;

			values = new ItemValueResultCollection();
			diagnosticInfo = null;

            ItemValueCollection potentialWriteCollection = new ItemValueCollection();

            // The data type and the address are sent in one Write call, so both are in place
            // before any read happens.
            ItemValue itemToWrite = new ItemValue("ModbusOverHartDataType", 2); // tells register we want to read a uint16
            potentialWriteCollection.Add(itemToWrite);
            itemToWrite = new ItemValue("ModbusOverHartStartingAddress", 0x1055); // tells register we want to read starting at address 0x1055
            potentialWriteCollection.Add(itemToWrite);

			ItemResultCollection writeResults = new ItemResultCollection();
			// A failed setup stops here, so the read below never uses a stale register selection.
			StatusCode writeStatus = this._HartDataSource.Write(context, potentialWriteCollection, out writeResults, out diagnosticInfo);
			if (StatusCode.IsError(writeStatus))
			{
				return writeStatus;
			}

			ItemValueResult potentialValue = new ItemValueResult();
			DiagnosticInfo diagnosticResult = new DiagnosticInfo();
            // The out value is only used once the read status is not an error.
            StatusCode readStatus = _HartDataSource.Read(context, new Item("ModbusDataValue"), out potentialValue, out diagnosticResult);
            if (StatusCode.IsError(readStatus))
            {
                return readStatus;
            }

			// Only the value is copied, and the name is replaced so the result is reported under
			// this command's own item.
			ItemValueResult itemValue = new ItemValueResult("MBUS_ViscRangeSelIndex_Hart");
            itemValue.Value = potentialValue.Value;
            values.Add(itemValue);

			return result;
        }

    }
}
