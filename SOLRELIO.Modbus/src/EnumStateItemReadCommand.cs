/*
 * Reads items whose number stands for one of several named states. GetReadCommandParameters walks
 * each requested item's definition down through its state items to their bit items and collects
 * one ModbusItem per distinct register tag. Read then, for each item, gets a result from the
 * inherited GetItemValueResult, finds the state item whose EnumValue matches that value as text,
 * and replaces the value with that state's Value. Every item that Read handles adds one result and
 * one diagnostic entry, and Read itself returns Good even when items fail.
 */
using System;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Common;
namespace SOLRELIO.Modbus
{
    public class EnumStateItemReadCommand : CompositeIntegerReadCommand
    {
        public EnumStateItemReadCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {

        }


        public override ModbusItemCollection GetReadCommandParameters(SOLRELIO.Data.ItemCollection itemsToRead)
        {
            // _ReadCommandParameters is a shared field that is cleared and refilled on every call.
            // The returned collection is that same object, so its contents last only until the
            // next call.
            _ReadCommandParameters.Clear();

            foreach (SOLRELIO.Data.Item item in itemsToRead)
            {//Get the modbus item and create a modbus parameter for each of the EnumStateItems.
                
                // A ConfigurationException for one item is logged and that item is skipped, so the
                // other items still contribute their registers.
                try
                {
                    ModbusCommandDefinition modbusCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name);
                    if (modbusCommandDefinition == null)
                    {
                        _Log.Debug(string.Format("EnumStateItemReadCommand::GetReadParameters. ModbusCommandDefinition is not found for {0} ", item.Name));
                        continue;
                    }
                    foreach (SOLRELIO.Configuration.IConfigurationElement configItem in  modbusCommandDefinition.GetChildren())
                    {
                        // Every child must be a StateItemDefinition. The direct cast throws
                        // InvalidCastException otherwise, and that exception leaves the method
                        // because only ConfigurationException is caught.
                        SOLRELIO.Common.StateItemDefinition stateItem = (SOLRELIO.Common.StateItemDefinition)configItem;
                        AddModbusItem(stateItem, _ReadCommandParameters);
                    }
                }
                catch (ConfigurationException e)
                {
                    _Log.Exception("Problem in Read Command Parameters:", e);
                    continue;
                }

            }

            return _ReadCommandParameters;
        }



        public override SOLRELIO.Common.StatusCode Read(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemCollection itemsToRead, out SOLRELIO.Data.ItemValueResultCollection values, out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // statusCode is never reassigned, so per-item failures show up only in values and
            // diagnosticInfoCollection.
            StatusCode statusCode = StatusCode.Good;
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();

            foreach (SOLRELIO.Data.Item item in itemsToRead)
            {
                ItemValueResult itemResult = null; ;
                // The diagnostic starts Bad and takes the item's own status only after a
                // successful lookup, so any early exit leaves a Bad diagnostic.
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Bad.Code };
                try
                {
                    // If the definition is missing or not an EnumStateCommandDefinition,
                    // enumCommand is null and the item is reported with a bad status.
                    EnumStateCommandDefinition enumCommand = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as EnumStateCommandDefinition;
                    if (enumCommand == null)
                    {
                        _Log.Error(string.Format("EnumStateItemReadCommand::Read: EnumStateCommandDefinition is not found for {0}", item.Name));
                        itemResult = new ItemValueResult() { StatusCode = StatusCode.Bad.Code, Name = item.Name };
                        // continue still runs the finally block, so this item adds its Bad result
                        // and diagnostic.
                        continue;
                    }
                    /* Get the value and convert it to an enum value */
                    itemResult = GetItemValueResult(enumCommand);

                    StateItemDefinition stateItem = null;
                    if (itemResult.Value != null && enumCommand.EnumStateItems != null)
                    {
                        // The match compares string forms, so a value of 3 matches an EnumValue of
                        // 3 whatever their numeric types are. If several states share the value,
                        // the first one wins.
                        stateItem = enumCommand.EnumStateItems.Where(E => E.EnumValue.ToString() == itemResult.Value.ToString()).FirstOrDefault();
                    }
                    // When no state matches, or there is no state list, an error is logged and the
                    // value is cleared. The item keeps the status that GetItemValueResult gave it.
                    if (enumCommand.EnumStateItems!=null && stateItem!=null)
                    {
                        itemResult.Value = stateItem.Value; 
                    }
                    else
                    {
                        _Log.Error(string.Format("EnumStateItemReadCommand::Read: No Enum Items found in {0} for the value {1}", enumCommand.Name, itemResult.Value));
                        itemResult.Value = null;
                    }
                    diagnosticInfo.StatusCode = itemResult.StatusCode;
                }
                catch (ConfigurationException cmException)
                {
                    _Log.Exception("Error while Configuring", cmException);
                    // itemResult is still null when the exception comes before GetItemValueResult
                    // returns, so a bare result carrying the item name is made instead.
                    if (itemResult == null)
                        itemResult = new ItemValueResult() { Name = item.Name };
                    itemResult.StatusCode = cmException.StatusCode;
                    diagnosticInfo = cmException.DiagnosticInfo;
                }
                finally
                {
                    // This block runs for every item, including after continue, so values and
                    // diagnostics stay in step with itemsToRead.
                    diagnosticInfoCollection.Add(diagnosticInfo);
                    values.Add(itemResult);
                }
            }
            return statusCode;
        }

        /// <summary>
        /// For each bit item under the state, looks up the definition of the register it names and
        /// adds a ModbusItem for it. The item is added only if none with the same Tag is already
        /// collected, so several bits in one register produce a single entry.
        /// </summary>
        private void AddModbusItem(StateItemDefinition stateItem, ModbusItemCollection modbusCollection)
        {
            foreach (SOLRELIO.Configuration.IConfigurationElement subItem in stateItem.GetChildren())
            {
                BitItemDefinition bitItem = (BitItemDefinition)subItem;

                {
                    ModbusItem modbusItem = null;
                    ModbusCommandDefinition modbusCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitItem.Register);
                    if (modbusCommandDefinition == null)
                    {
                        _Log.Debug(string.Format("EnumStateItemReadCommand::AddModbusItem. ModbusCommandDefinition is not found for {0} ", bitItem.Register));
                        continue;
                    }
                    modbusItem = new ModbusItem(modbusCommandDefinition);
                    if (modbusItem != null && modbusCollection.Find(p => p.Tag == modbusItem.Tag) == null)
                        modbusCollection.Add(modbusItem);

                }
            }


        }
    }
}
