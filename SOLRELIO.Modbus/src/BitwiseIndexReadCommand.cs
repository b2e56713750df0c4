/*
 * Reads data items that are a single bit of another data item's register. Each item's definition
 * names the source data item in its "DataItem" element, and GetReadCommandParameters collects
 * those source registers without duplicates. Read takes each register's result from
 * _modbusItemResultCollection, picks the bit at the definition's BitPosition and returns it as a
 * boolean. Read also checks the source against _ReadCommandParameters, so GetReadCommandParameters
 * has to run first for the same items.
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
    /// Implements the class to read bit index objects
    /// </summary>
    public class BitwiseIndexReadCommand : ReadCommand
    {
        /// <summary>
        /// Creates an instace for BitwiseIndexReadCommand
        /// </summary>
        public BitwiseIndexReadCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            _DataSource = dataSource;
        }

        #region ICommand Methods
        /// <summary>
        /// Returns the collection of registers to read for the specified collection of items.
        /// </summary>
        /// <param name="itemsToRead">The collection of items to read.</param>
        /// <returns>The register collection to read.</returns>
        public override ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // Rebuilt from empty on each call. Read checks its items against this list, so it has
            // to cover the items later passed to Read.
            _ReadCommandParameters.Clear();

            foreach (Item item in itemsToRead)
            {
                try
                {
                    ModbusCommandDefinition definition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name);
                    if (definition == null)
                    {
                        _Log.Error(string.Format("BitwiseIndexReadCommand::GetModbusItemCollection: ModbusBitIndexDataItemDefinition is not found for {0}", item.Name));
                        continue;
                    }

                    // An absent or empty DataItem element skips the item. Otherwise its Value
                    // names the data item whose register holds the bit.
                    ElementDefinition relationalItem = definition.GetElement("DataItem") as ElementDefinition;
                    if (relationalItem == null || string.IsNullOrEmpty(relationalItem.Value))
                    {
                        _Log.Error(string.Format("BitwiseIBitwiseIndexReadCommand::GetModbusItemCollection: Element definition not found for {0}",item.Name));
                        continue;
                    }

                    ModbusCommandDefinition modbusItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(relationalItem.Value);
                    if (modbusItemDef == null)
                    {
                        _Log.Error(string.Format("BitwiseIndexReadCommand::GetModbusItemCollection: ModbusDataItemDefinition not found for {0}", relationalItem.Value));
                        continue;
                    }

                    ModbusItem modbusItem = new ModbusItem(modbusItemDef);
                    // Remove the duplicate modbus item
                    if (_ReadCommandParameters.Find(p => p.Tag == modbusItem.Tag) == null)
                    {
                        // Matching on Tag means several bit items on the same register cause only
                        // one register read.
                        _ReadCommandParameters.Add(modbusItem);
                    }
                }
                catch (ConfigurationException ex)
                {
                    // A ConfigurationException drops only the current item, and the remaining
                    // items are still collected.
                    this._Log.Exception("Problem to Read Command Parameters :", ex);
                }
            }
            return _ReadCommandParameters;
        }

        /// <summary>
        /// Returns the requested item values for the specified collection of items.
        /// </summary>
        /// <param name="context">The context for the read operation.</param>
        /// <param name="itemsToRead">The collection of items to read.</param>
        /// <param name="values">Returns the values for the collection of items.</param>
        /// <param name="diagnosticInfoCollection">The diagnostic info collection.</param>
        /// <returns>The status code for the read operation.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // This status is never changed below, so the method always returns Good. Per-item
            // status goes into the results and diagnostics.
            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            // Sized to the request, since one diagnostic is added per item.
            diagnosticInfoCollection = new DiagnosticInfoCollection(itemsToRead.Count);
            foreach (Item item in itemsToRead)
            {
                // Each result starts Bad with no Name. The continues below still pass through
                // finally, so an item with a missing definition or element comes back Bad and
                // unnamed, and there is still one entry per requested item.
                ItemValueResult itemValueResult = new ItemValueResult() { StatusCode = StatusCode.Bad.Code };
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Bad };
                try
                {
                    BitIndexCommandDefinition definition = _DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as BitIndexCommandDefinition;
                    if (definition == null)
                    {
                        _Log.Error(string.Format("BitwiseIndexReadCommand::Read: ModbusBitIndexCommandDefinition is not found for {0}", item.Name));
                        continue;
                    }

                    ElementDefinition relationalItem = definition.GetElement("DataItem") as ElementDefinition;
                    if (relationalItem == null)
                    {
                        _Log.Error(string.Format("BitwiseIndexReadCommand::Read: ElementDefinition is not found for {0}", item.Name));
                        continue;
                    }

                    // The source result is found by the Name of the ConfigurationElement in each
                    // result's Tag. The register must also be among the parameters from the last
                    // GetReadCommandParameters call; otherwise the item stays Bad.
                    ModbusItemValueResult modbusItemValueResult = _modbusItemResultCollection.Where(MC => ((ConfigurationElement)MC.Tag).Name == relationalItem.Value).FirstOrDefault();
                    if (_ReadCommandParameters.Find(p => ((ConfigurationElement)p.Tag).Name == relationalItem.Value) != null && modbusItemValueResult != null)
                    {
                        diagnosticInfo.StatusCode = modbusItemValueResult.StatusCode;

                        itemValueResult.Name = item.Name;
                        itemValueResult.Timestamp = System.DateTime.Now;
                        itemValueResult.TimestampSpecified = true;
                        itemValueResult.QualitySpecified = false;
                        // The register's status becomes the item's status, so a failed register
                        // read shows up per item even though Read itself returns Good.
                        itemValueResult.StatusCode = modbusItemValueResult.StatusCode;

                        // A null register value leaves Value unset while the item keeps the
                        // register's status.
                        int? indexValue = GetBitValue(modbusItemValueResult,definition.BitPosition);

                        if (indexValue.HasValue)
                        {
                            // Convert.ToBoolean maps 1 to true and 0 to false.
                            itemValueResult.Value = Convert.ToBoolean(indexValue);
                        }   
                    }
                    else
                    {
                        _Log.Error(string.Format("BitwiseIndexReadCommand::Read: {0} is failed to read",relationalItem.Value));
                    }
                }
                catch (ConfigurationException cEx)
                {
                    _Log.Exception("Failed to Read", cEx);
                    // The continue also runs finally, so the default Bad result and diagnostic are
                    // still added for this item.
                    continue;
                }
                finally
                {
                    values.Add(itemValueResult);
                    diagnosticInfoCollection.Add (diagnosticInfo);
                }
            }
            return statusCode;
        }

        private int? GetBitValue(ModbusItemValueResult valueResult, int index)
        {
            int? result = null;
            if (valueResult.Value == null)
            {
                _Log.Error(string.Format("BitwiseIndexReadCommand::GetBitValue: {0} is Null", ((ConfigurationElement)valueResult.Tag).Name));
                return result;
            }

            // The bytes are reversed so that BitArray index 0 is the least significant bit of the
            // last byte. Example: the value {0x80, 0x01} becomes {0x01, 0x80}. BitPosition 0 then
            // gives 1, 8 gives 0 and 15 gives 1.
            System.Collections.BitArray bitReg = new System.Collections.BitArray((valueResult.Value as byte[]).Reverse().ToArray());

            // Convert.ToInt16 of a bool gives 1 or 0, which Read converts back to a boolean.
            result = Convert.ToInt16(bitReg.Get(index));

            return result;
        }

        #endregion ICommand Methods
    }
}
