/*
 * Turns one bit-state item into a named state by running each configured state's logical
 * expression in order and returning the value of the first state whose result converts to true. If
 * no state matches, the item falls back to the definition's default state.
 * GetReadCommandParameters collects the Modbus reads that those expressions need, and Read
 * evaluates them afterwards. Read adds exactly one value and one diagnostic per requested item, in
 * request order, so the two output collections line up by index.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.DataAccess;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.Modbus
{
    public class BitStateItemReadCommand : LogicalExpressionReadCommand
    {
        public BitStateItemReadCommand(IModbusDataSource dataSource, ILogger logger) : base(dataSource, logger) {}
        public override ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // The inherited collection is reused on every call, so clearing it first stops reads
            // requested for an earlier batch from being returned again.
            _ReadCommandParameters.Clear();
            foreach (Item item in itemsToRead)
            {
                try
                {
                    BitStateCommandDefinition bitStateCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as BitStateCommandDefinition;
                    if ((bitStateCommandDefinition != null) && (bitStateCommandDefinition.Children.Count > 0))
                    {
                        foreach (IConfigurationElement configElement in bitStateCommandDefinition.Children)
                        {
                            // The direct cast assumes every child of a bit-state definition is a
                            // StateItemDefinition. Any other element type throws an
                            // InvalidCastException, which the ConfigurationException handler below
                            // does not catch.
                            StateItemDefinition stateDef = (StateItemDefinition)configElement;
                            if (stateDef.Children.Count == 0)
                                continue;
                            // Only the first child of a state is treated as its expression,
                            // matching how Read evaluates states.
                            ParseExprnAndAddModbusItem(stateDef.Children.ElementAt<IConfigurationElement>(0) as ExpressionDefinition);
                        }
                    }
                    else
                    {
                        // This branch covers both an item with no bit-state definition and a
                        // definition with no states.
                        _Log.Error(String.Format("BitStateItemReadCommand::GetModbusItemCollection: ModbusStateCommandDefinition is not defined for {0}", item.Name));
                    }
                }
                catch (ConfigurationException cfgErr)
                {
                    _Log.Exception("Problem Reading Command Parameters", cfgErr);
                }
            }
            return _ReadCommandParameters;
        }
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
		{
			// The result stays Good on every path; callers rely on the per-item entries in values
			// and diagnosticInfoCollection.
			StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
			diagnosticInfoCollection = new DiagnosticInfoCollection(itemsToRead.Count);
            foreach (Item item in itemsToRead)
			{
                ItemValueResult itemValResult = null;
                // The diagnostic starts as Bad and becomes Good only when a state matches, so the
                // fallback block below can tell whether any state won.
                DiagnosticInfo info = new DiagnosticInfo() { StatusCode = StatusCode.Bad };
				try
				{
                    BitStateCommandDefinition bitStateCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as BitStateCommandDefinition;
                    if (bitStateCommandDefinition != null)
                    {
                        foreach (IConfigurationElement configElement in bitStateCommandDefinition.Children)
                        {
                            StateItemDefinition stateDef = (StateItemDefinition)configElement;
                            if (stateDef.Children.Count > 0)
                            {
                                itemValResult = this.RunExpression(stateDef.Children.ElementAt<IConfigurationElement>(0) as ExpressionDefinition);
                                // States are tried in configuration order and the loop breaks on
                                // the first true result. If two states are both true, the earlier
                                // one wins.
                                if ((itemValResult.Value != null) && (Convert.ToBoolean(itemValResult.Value) == true))
                                {
                                    itemValResult.Value = stateDef.Value;
                                    info.StatusCode = itemValResult.StatusCode;
                                    break;
                                }
                            }
                        }
                        // After the loop, itemValResult holds either the matching state's result
                        // or the last evaluated state's result. For example, if states A and B
                        // both evaluate to false with Good status and the default is "Off", the
                        // value becomes "Off" and the diagnostic becomes Good.
                        itemValResult.Name = item.Name;
                        // If no state matches (info is still Bad), the configured default state is
                        // the value; with none configured the item has no value and is Bad.
                        if (!StatusCode.IsGood(info.StatusCode))
                        {
                            itemValResult.Value = null;
                            // The default is used only when the last evaluation itself was Good,
                            // so a failed read reports its own status instead of the default
                            // state.
                            if (String.IsNullOrEmpty(bitStateCommandDefinition.DefaultState))
                                itemValResult.StatusCode = StatusCode.Bad.Code;
                            else if (StatusCode.IsGood(itemValResult.StatusCode))
                                itemValResult.Value = bitStateCommandDefinition.DefaultState;
                            info.StatusCode = itemValResult.StatusCode;
                        }
                    }
                    else
                    {
                        _Log.Error(String.Format("BitStateItemReadCommand::Read: ModbusStateDataItemDefinition is not defined for {0}", item.Name));
                        itemValResult = new ItemValueResult() { StatusCode = StatusCode.Bad.Code, Name = item.Name };
                    }
				}
				catch (ConfigurationException cfgErr)
				{
					_Log.Exception("Failed to Configure BitStateItemReadCommand", cfgErr);
                    if (itemValResult == null)
                        itemValResult = new ItemValueResult() { Name = item.Name };
                    // A configuration error keeps the item's name but takes both its status and
                    // its diagnostic from the exception.
                    itemValResult.StatusCode = cfgErr.StatusCode;
                    info = cfgErr.DiagnosticInfo;
				}
				catch (Exception ex)
				{
					// Any other failure, including a definition whose states have no expressions
					// so that itemValResult is still null at the name assignment, lands here and
					// yields a Bad entry.
					_Log.Exception("Failed to Read BitStateItemReadCommand", ex);
                    if (itemValResult == null)
                        itemValResult = new ItemValueResult() { StatusCode = StatusCode.Bad.Code, Name = item.Name };
				}
				finally
				{
					// Both collections are filled here, whatever path was taken, so every
					// requested item gets one value and one diagnostic.
					diagnosticInfoCollection.Add(info);
                    values.Add(itemValResult);
				}
			}
            return result;

		}
	}
}
