/*
 * Writes one element of an indexed item by writing the element's index to one device register and
 * then the new value to another. The item's IndexCommandDefinition supplies the index and, through
 * its DataItem element, names a Modbus definition whose WriteItem and ReadItem elements name the
 * two register definitions. Both writes go through the data source, in that fixed order.
 * Configuration lookup failures are caught, and their status and diagnostic info are copied into
 * the results.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Writes one element of an indexed item in two steps: the index goes to one register, then the
    /// value goes to another.
    /// </summary>
    public class IndexedWriteCommand : WriteCommand
    {
        public IndexedWriteCommand( IModbusDataSource dataSource, ILogger logger)
            : base (dataSource, logger)
        {
            _Log = logger;
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode sc = StatusCode.Good;
            // Result and diagnostic info start as Failed, so a return before any write reports
            // failure.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), BadStatusCode.Failed);
            diagnosticInfo = new DiagnosticInfo(BadStatusCode.Failed);

            try
            {
                IndexCommandDefinition indexDataItem = _DataSource.ModbusConfiguration.GetDataItemDefinition((itemToWrite as ItemIdentifier).Name) as IndexCommandDefinition;
                if (indexDataItem == null)
                {
                    _Log.Error(String.Format("IndexedWriteCommand::Write: IndexCommandDefinition is not found for {0}", itemToWrite.Name));
                    return StatusCode.Bad;
                }

                    
                // The DataItem value is a definition name, not a register; that definition's
                // WriteItem receives the index and its ReadItem receives the value.
                ElementDefinition itemElement = indexDataItem.GetElement("DataItem") as ElementDefinition;

                ModbusCommandDefinition modbusDataItem = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemElement.Value);

                ElementDefinition readItem = modbusDataItem.GetElement("ReadItem") as ElementDefinition;
                ElementDefinition writeItem = modbusDataItem.GetElement("WriteItem") as ElementDefinition;

                ModbusCommandDefinition readModbusCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(readItem.Value);
                ModbusCommandDefinition writeModbusCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(writeItem.Value);

                // Write index value to ModbusRegister.
                ModbusItemResult itemResult = null;
                // The index must be written first; the value is sent only if the index write
                // returned a good status.
                sc = _DataSource.Write(context, new ModbusItemValue(writeModbusCommandDefinition, indexDataItem.Index), out itemResult, out diagnosticInfo);

                // The result mirrors the item status of the latest write, and that item status,
                // not sc, decides whether the value is sent.
                result.StatusCode = itemResult.StatusCode;

                if (StatusCode.IsGood(itemResult.StatusCode))
                {
                    // Write value to ModbusRegister.
                    sc = _DataSource.Write(context, new ModbusItemValue(readModbusCommandDefinition, itemToWrite.Value), out itemResult, out diagnosticInfo);

                    result.StatusCode = itemResult.StatusCode;
                }
            }
            catch (ConfigurationException excp)
            {
                _Log.Exception("IndexedWriteCommand :: Write : Configuration Exception in Write", excp);
                // A ConfigurationException from any lookup replaces the Failed defaults with its
                // own status and diagnostic info.
                result.StatusCode = excp.StatusCode;
                diagnosticInfo = excp.DiagnosticInfo;
            }

            // After any write, sc holds the status of the last one attempted, so a refused index
            // write returns that write's status.
            return sc;
        }
    }
}
