/*
 * Writes an integer to a composite item whose bits live inside one or more Modbus registers, using
 * read-modify-write so the other bits of each register survive. Write asks GetModbusItemCollection
 * for the distinct registers named by the definition's bit expressions and reads them all. It then
 * walks the OR children and their bit expressions in order, giving the nth expression the nth bit
 * of the value. Each register's current value is decoded once by ConvertToInteger and cached, so
 * several bits in one register build up on the same value. Each modified register is then written
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Handles writes for items configured with a BitCompositeIntegerCommandDefinition.
    /// </summary>
    public class BitCompositeIntegerWriteCommand : CompositeIntegerWriteCommand
    {
        public BitCompositeIntegerWriteCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            _Log = logger;
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // result starts as Failed and is changed only by a write or by a configuration
            // exception, so the early returns below report Failed.
            StatusCode sc = StatusCode.Bad;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), BadStatusCode.Failed);
            diagnosticInfo = new DiagnosticInfo(BadStatusCode.Failed);

            ItemValueResultCollection modbusItemValueResults = new ItemValueResultCollection();
            ModbusItemResult modbusItemResult = null;

            try
            {
                ModbusItemCollection modbusItemCollection = GetModbusItemCollection(itemToWrite, out modbusItemValueResults, out diagnosticInfo);

                DiagnosticInfoCollection diagnosticInfos = null;
                ModbusItemValueResultCollection modbusItemValueResultCollection = null;

                // All registers are read before anything is changed; a failed read returns its
                // status and no write is attempted.
                sc = _DataSource.Read(context, modbusItemCollection,out modbusItemValueResultCollection, out diagnosticInfos);

                if (!StatusCode.IsGood(sc))
                {
                    _Log.Error(String.Format("BitCompositeIntegerWriteCommand::Write: Read Item {0} before write is failed.", itemToWrite.Name));

                    return sc;
                }

                // Convert.ToInt32 throws for values outside the Int32 range, and that exception is
                // not caught here. BitArray index 0 is the lowest bit of the first byte; on a
                // little-endian host that is bit 0 of the value, so value 5 gives bits 0 and 2
                // set.
                BitArray bits = new BitArray(BitConverter.GetBytes(Convert.ToInt32(itemToWrite.Value)));
                // Counts bit expressions across all OR children; with more than 32 expressions,
                // bits.Get throws ArgumentOutOfRangeException.
                int bitArrayCounter = 0;
                List<ModbusItemValue> modbusItemValues = new List<ModbusItemValue>();

                BitCompositeIntegerCommandDefinition modbusCompositeIntegerCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name) as BitCompositeIntegerCommandDefinition;

                if (modbusCompositeIntegerCommandDefinition == null)
                {
                    _Log.Error(String.Format("BitCompositeIntegerWriteCommand::Write: ModbusCompositeIntegerCommandDefinition is not defined for {0}.", itemToWrite.Name));

                    sc = StatusCode.Bad;
                    return sc;
                }

                // The order in which the children are visited decides which bit of the value each
                // expression receives, since bitArrayCounter is the only link between an
                // expression and its bit.
                foreach (OrExprDefinition OrChildren in modbusCompositeIntegerCommandDefinition.Children)
                {
                    foreach (BitEqualExpressionDefinition bitItemDefinition in OrChildren.Children)
                    {
                        ModbusCommandDefinition modbusCommandDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitItemDefinition.Register);
                        // Reuses the cached value for this register, so a second bit in the same
                        // register changes the already updated value rather than the value that
                        // was read.
                        ModbusItemValue modbusItemValue = modbusItemValues.Where(I => I.Tag.Name == bitItemDefinition.Register).FirstOrDefault();
                        if (modbusItemValue == null)
                        {
                            modbusItemValue = new ModbusItemValue(modbusCommandDefinition);
                            modbusItemValues.Add(modbusItemValue);

                            // The register's bytes from the earlier read.
                            byte[] retrievedValue = modbusItemValueResultCollection.Where(RC => RC.Tag.Name == bitItemDefinition.Register).FirstOrDefault().Value as byte[];

                            modbusItemValue.Value = ConvertToInteger(retrievedValue);
                        }

                        int mask = (1 << bitItemDefinition.Index);
                        int modbusItemValueAggregateValue = Convert.ToInt32(modbusItemValue.Value);

                        // Sets or clears one bit. For example, with register value 18 and Index 1
                        // (mask 2), a set bit keeps 18 and a clear bit gives 16.
                        modbusItemValue.Value = Convert.ToBoolean(bits.Get(bitArrayCounter)) ? modbusItemValueAggregateValue | mask : modbusItemValueAggregateValue & ~mask;
                        bitArrayCounter++;
                    }
                }

                // One write per distinct register. Writing stops at the first failed write, whose
                // status is returned; otherwise the status and item result reflect the last write.
                foreach (ModbusItemValue item in modbusItemValues)
                {
                    sc = _DataSource.Write(context, item, out modbusItemResult, out diagnosticInfo);

                    result.StatusCode = modbusItemResult.StatusCode;

                    if (!StatusCode.IsGood(sc))
                    {
                        break;
                    }
                }
                if (!StatusCode.IsGood(sc))
                {
                    _Log.Error(String.Format("BitCompositeIntegerWriteCommand::Write: Write is failed for {0}.", itemToWrite.Name));
                }
            }
            catch (ConfigurationException excp)
            {
                // Only ConfigurationException is caught; sc keeps whatever status was last
                // assigned, and result takes the exception's status.
                _Log.Exception("BitCompositeIntegerWriteCommand::Write Item {0} is failed" + itemToWrite.Name, excp);
                result.StatusCode = excp.StatusCode;

                diagnosticInfo = excp.DiagnosticInfo;
            }

            return sc;
        }

        /// <summary>
        /// Returns the distinct registers referenced by the item's bit expressions, in order of
        /// first use. On normal return, values holds one result for the item. A configuration error
        /// on any register is logged and recorded on that result and in diagnosticInfo, with the
        /// last such error winning. A register with no definition is only debug-logged and skipped.
        /// </summary>
        private ModbusItemCollection GetModbusItemCollection(ItemValue itemToRead, out ItemValueResultCollection values, out DiagnosticInfo diagnosticInfo)
        {
            ModbusItemCollection modbusItemCollection = new ModbusItemCollection();
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfo();

            ModbusCommandDefinition modbusDataItem = _DataSource.ModbusConfiguration.GetDataItemDefinition((itemToRead as ItemIdentifier).Name);
            ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier((itemToRead as ItemIdentifier).Name), BadStatusCode.None);
            diagnosticInfo = new DiagnosticInfo(BadStatusCode.None);

            itemValueResult.ClientHandle = itemToRead.ClientHandle;
            itemValueResult.ServerHandle = itemToRead.ServerHandle;

            foreach (OrExprDefinition OrChildren in modbusDataItem.GetChildren())
            {
                foreach (IConfigurationElement bitItemDefinition in OrChildren.GetChildren())
                {
                    BitEqualExpressionDefinition bitItem = (BitEqualExpressionDefinition)bitItemDefinition;

                    try
                    {
                        ModbusCommandDefinition modbusCommandDefinitionItem = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitItem.Register);
                        if (modbusCommandDefinitionItem != null)
                        {
                            ModbusItem modbusItem = new ModbusItem(modbusCommandDefinitionItem);

                            // Duplicates are found by comparing Tag with ==, so a register named
                            // by several bit expressions is read once.
                            if (modbusItemCollection.Find(p => p.Tag == modbusItem.Tag) == null)
                            {
                                modbusItemCollection.Add(modbusItem);
                            }
                        }
                        else
                        {
                            _Log.Debug(string.Format("BitCompositeIntegerWriteCommand::GetModbusItemCollection. ModbusDataItemDefinition is not found for {0} ", bitItem.Register));
                        }
                    }
                    catch (ConfigurationException excp)
                    {
                        _Log.Exception("BitCompositeIntegerWriteCommand::GetModbusItemCollection. ModbusDataItemDefinition is not found for {0} " + bitItem.Register, excp);

                        itemValueResult.StatusCode = excp.StatusCode;
                        diagnosticInfo = excp.DiagnosticInfo;
                    }
                }
            }

            values.Add(itemValueResult);

            return modbusItemCollection;
        }

        /// <summary>
        /// Folds bytes most significant first, so {0x01, 0x02} gives 258. An empty array gives 0,
        /// and past four bytes the earliest bytes are shifted out of the int.
        /// </summary>
        private int ConvertToInteger(byte[] data)
        {
           
                int value = 0;

                for (int index = 0; index < data.Count(); index++)
                {
                    value = value << 8;
                    value = value | data[index];
                }

                return value;
            
        }
    }
}
