/*
 * Writes a composite integer item by read-modify-write on the registers its bit children live in.
 * Write gathers the distinct registers through GetModbusItemCollection, reads them, and loads each
 * register's current bytes as an integer. It then walks the children in definition order, setting
 * or clearing each child's bit range from the next bits of the new value, lowest value bits first,
 * the same packing CompositeIntegerReadCommand uses. Every changed register is written once, and
 * register bits outside any child keep the values just read.
 */
using SOLRELIO.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using ItemValueCollection = SOLRELIO.Data.ItemValueCollection;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// This command enable writing of group of register values for compsite nteger data items.
    /// </summary>
    public class CompositeIntegerWriteCommand : WriteCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="logger"></param>
        public CompositeIntegerWriteCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Takes item and calculates requierd modbus registers and writes the new values. 
        /// The registers are read first so that bits outside the item are kept.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Starts Bad and is replaced by the read's status and then by each write's status.
            StatusCode retcode = StatusCode.Bad;
            // These defaults stand on every path that returns before a register write, such as a
            // failed read or a missing composite definition.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 5100);
            diagnosticInfo = new DiagnosticInfo(5100);
            ItemValueResultCollection itemValueResults = new ItemValueResultCollection();
            ModbusItemResult modResult = null;
            try
            {
                //Read all the modbus register
                var modbusItemCollection = GetModbusItemCollection(itemToWrite, out itemValueResults, out diagnosticInfo);
                DiagnosticInfoCollection infoCollection = null;
                ModbusItemValueResultCollection regItemCollection = null;
                // A non-Good read returns its code at once and nothing is written.
                retcode = _DataSource.Read(context, modbusItemCollection, out regItemCollection, out infoCollection);
                if (!StatusCode.IsGood(retcode))
                {
                    _Log.Error(string.Format("CompositeIntegerWriteCommand::Write: Read Item {0} before write is failed.", itemToWrite.Name));
                    return retcode;
                }

                //Take required number of bits for writing
                var writeBitArray = new BitArray(BitConverter.GetBytes(Convert.ToInt32(itemToWrite.Value)));
                // bitIndexToRead walks the new value's bits across all children.
                // BitConverter.GetBytes gives 4 bytes in machine order, so on little-endian hosts
                // bit 0 is the value's lowest bit; only 32 bits exist, and child sizes summing
                // past 32 make Get throw.
                var bitIndexToRead = 0;
                var modTagCollection = new List<ModbusItemValue>();

                var compiDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name) as CompositeIntegerCommandDefinition;
                if (compiDataItemDef == null)
                {
                    _Log.Error(string.Format("CompositeIntegerWriteCommand::Write: ModbusCompositeIntegerCommandDefinition is not defined for {0}.", itemToWrite.Name));
                    retcode = StatusCode.Bad;
                    return retcode;
                }
                foreach (var bitItemDefinition in compiDataItemDef.BitItemDefinitions)
                {
                    var modItemDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitItemDefinition.Register);
                    //See if this ModbusItemValue already exists in collection
                    var modbusItem = modTagCollection.Where(I => ((ConfigurationElement)I.Tag).Name == bitItemDefinition.Register).FirstOrDefault();
                    // A register shared by several children is created and loaded only once, so
                    // later children modify the same value.
                    if (modbusItem == null)
                    {
                        modbusItem = new ModbusItemValue(modItemDefinition);
                        modTagCollection.Add(modbusItem);
                        // The register's read result is found by register name, and its bytes
                        // become the starting value, so untouched bits are preserved.
                        var itemData = regItemCollection.Where(RC => ((ConfigurationElement)RC.Tag).Name == bitItemDefinition.Register).FirstOrDefault().Value as byte[];                        
                        modbusItem.Value = ConvertToInteger(itemData);
                    }

                    //Set the bit according to its index and length to write to the register
                    for (int i = bitItemDefinition.Index; i - bitItemDefinition.Index < bitItemDefinition.Size; i++)
                    {
                        // Sets or clears bit i of the register value. Example: value 26 (binary
                        // 11010), first child Index 4, Size 3 takes value bits 0-2 (0, 1, 0) into
                        // register bits 4-6; a second child Index 0, Size 2 then takes value bits
                        // 3-4 (1, 1) into its register's bits 0-1.
                        var mask = 1 << i;
                        var modValue = Convert.ToInt32(modbusItem.Value);
                        modbusItem.Value = Convert.ToBoolean(writeBitArray.Get(bitIndexToRead)) ? (modValue | mask) : (modValue & ~mask);
                        bitIndexToRead++;
                    }
                }

                // Each register is written once even when several bit fields share it. Writing
                // stops at the first failed register, and its code and result are returned.
                foreach (var modbusTagValue in modTagCollection)
                {
                    //Write the registers
                    retcode = _DataSource.Write(context, modbusTagValue, out modResult, out diagnosticInfo);
                    // result tracks the status of the latest write attempted.
                    result.StatusCode = modResult.StatusCode;
                    if (!StatusCode.IsGood(retcode))
                    {
                        break;
                    }
                }
                
                if (!StatusCode.IsGood(retcode))
                {
                    _Log.Error(string.Format("CompositeIntegerWriteCommand::Write: Write is failed for {0}.", itemToWrite.Name));
                }
            }
            catch (ConfigurationException ce)
            {
                // retcode keeps its last assigned value here, while result and diagnosticInfo take
                // the exception's status and diagnostics.
                _Log.Exception("Exception Captured:", ce);
                result.StatusCode = ce.StatusCode;
                diagnosticInfo = ce.DiagnosticInfo;
            }
            return retcode;
        }

        /// <summary>
        /// Builds the distinct register list for one item, as the read command does; a
        /// ConfigurationException for one child is recorded in the item result and diagnostic, the
        /// last one winning, and the other children are still collected.
        /// </summary>
        private ModbusItemCollection GetModbusItemCollection(ItemValue itemToRead, out ItemValueResultCollection values, out DiagnosticInfo diagnosticInfo)
        {
            ModbusItemCollection modItemCollection = new ModbusItemCollection();
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfo();
            var itemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name);
            var itemResult = new ItemValueResult(new ItemIdentifier(itemToRead.Name), 0);
            var config = new DiagnosticInfo(0);
            // The handles are copied so the item result in values can be matched to the request.
            itemResult.ClientHandle = itemToRead.ClientHandle;
            itemResult.ServerHandle = itemToRead.ServerHandle;
            foreach (var bitcompositeDataitemDef in itemDef.GetChildren())
            {
                var bitItemDefinition = (BitItemDefinition)bitcompositeDataitemDef;
                try
                {
                    var modDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitItemDefinition.Register);
                    if (modDataItemDef != null)
                    {
                        var modbusItem = new ModbusItem(modDataItemDef);
                        if (modItemCollection.Find(p => p.Tag == modbusItem.Tag) == null)
                        {
                            modItemCollection.Add(modbusItem);
                        }
                    }
                    else
                    {
                        _Log.Debug(string.Format("CompositeIntegerWriteCommand::GetModbusItemCollection. ModbusDataItemDefinition is not found for {0} ", bitItemDefinition.Register));
                    }
                }
                catch (ConfigurationException exception)
                {
                    _Log.Exception("Configuration Exception in Write:CompositeIntegerWriteCommand", exception);
                    itemResult.StatusCode = exception.StatusCode;
                    config = exception.DiagnosticInfo;
                }
            }
            values.Add(itemResult);
            diagnosticInfo = config;
            return modItemCollection;
        }

        #region Private methods

        /// <summary>
        /// Folds the bytes big-endian into an int: {0x01, 0x02} gives 0x0102 (258). With more than
        /// 4 bytes the earliest ones are shifted out, and null data throws.
        /// </summary>
        private int ConvertToInteger(byte[] data)
        {
            int valueLen = 0;
            for (int index = 0; index < data.Count(); index++)
            {
                valueLen <<= 8;
                valueLen |= data[index];
            }
            return valueLen;
        }

        #endregion Private methods
    }
}
