/*
 * Writes device values for named items through the data source given to the constructor, which is
 * the only state the class holds. Write looks up the item's definition in the data source's
 * configuration, wraps the value in a ModbusItemValue built from it, and passes that to the data
 * source's Write. It then copies the item status from the returned result. GetParameters uses the
 * same lookup to build a list of write values without writing anything.
 */
using System;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Writes a single named item through the data source; the collection write is not supported.
    /// </summary>
    public class WriteCommand: Command,
        IWriteCommand
    {
        #region IWriteCommand Members
        protected IModbusDataSource _DataSource;

        public WriteCommand(IModbusDataSource dataSource,ILogger logger)
            : base(logger)
        {
            _Log = logger;
            _DataSource = dataSource;
        }

        public virtual StatusCode Write(OperationContext context,ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Starts as Bad, so a missing definition, or a ConfigurationException thrown before
            // the data source write, makes the method return failure.
            StatusCode status = StatusCode.Bad;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            // Status returned when no write result comes back.
            result.StatusCode = (StatusCode)5110;
            // Stays null when no definition is found, so callers must allow a null diagnostic.
            diagnosticInfo = null;
            try
            {
                ModbusCommandDefinition modbusDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name);
                if (modbusDef == null)
                {
                    _Log.Error(String.Format("WriteCommand::Write: ModbusCommandDefinition is not found for {0}", itemToWrite.Name));
                    // The result keeps its preset status, and no diagnostic is produced on this
                    // path.
                    return status;
                }
                // Runs only when a definition was found.
                ModbusItemValue value = new ModbusItemValue(modbusDef);
                value.Value=itemToWrite.Value;
                ModbusItemResult writeResult=null;
                status = _DataSource.Write(context, value,out writeResult,out diagnosticInfo);                
                // A null write result leaves the preset status in place even when the returned
                // status is good.
                if (writeResult != null)
                {
                    result.StatusCode = writeResult.StatusCode;
                }
                // The method's status comes from the data source, while result carries the item
                // status.
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(String.Format("WriteCommand::Write: Write item {0} is failed ", modbusDef.Name));
                }
            }
            catch (ConfigurationException cEx)
            {
                _Log.Exception("Configuration Exception in Write:WriteCommand", cEx);
                // Only ConfigurationException is caught here; any other exception reaches the
                // caller with result already created.
                result.StatusCode = cEx.StatusCode;
                diagnosticInfo = cEx.DiagnosticInfo;
            }            
            return status;
        }

        public StatusCode Write(OperationContext context,ItemValueCollection itemToWrite, out ItemResultCollection result, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Callers writing several items must call the single-item overload once per item.
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Builds write values for the named items; items mapping to the same tag keep the first
        /// value, and items that fail are skipped after logging.
        /// </summary>
        public ModbusItemValueCollection GetParameters(ItemValueCollection itemsToWrite)
        {
            ModbusItemValueCollection writeCommandParameters = new ModbusItemValueCollection();
            foreach (ItemValue valueview in itemsToWrite)
            {
                try
                {
                    ModbusCommandDefinition configDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(valueview.Name);
                    ModbusItemValue parameter = new ModbusItemValue(configDef);
                    parameter.Value = valueview.Value;
                    // With two items on the same tag, the second is dropped and its value is never
                    // written.
                    if (writeCommandParameters.Find(p => p.Tag == parameter.Tag) == null)
                        writeCommandParameters.Add(parameter);
                }
                catch (ConfigurationException cEx)
                {
                    // A failed lookup skips only this item, and the loop continues with the rest.
                    _Log.Exception("", cEx);
                }
                catch (Exception ex)
                {
                    _Log.Exception("", ex);
                }
            }
            return writeCommandParameters;
        }
        #endregion
    }
}
