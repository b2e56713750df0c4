/*
 * Reads composite integer items whose value is assembled from bit fields held in one or more
 * Modbus registers. GetReadCommandParameters fills the shared _ReadCommandParameters list with
 * each distinct register named by the requested items' bit children. Read relies on
 * _modbusItemResultCollection already holding results for those registers. For each item,
 * GetItemValueResult cuts every child's bit range out of its register into the child's Data.
 * GetCompositeDataItemValueResult then packs the children, first child in the lowest bits, into
 * big-endian bytes for the item's device-to-host converter, and CompositeStringReadCommand
 * overrides both virtual steps to work on bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;
using ItemValueCollection = SOLRELIO.Data.ItemValueCollection;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// This command enable reading of group of register values for compsite nteger data items.
    /// </summary>
    public class CompositeIntegerReadCommand : ReadCommand
    {
        public CompositeIntegerReadCommand(IModbusDataSource dataSource, ILogger logger)
            :base(dataSource, logger)
        {
        }

        /// <summary>
        /// This method evaluates the ModbusDataItemDefinition corressponding to the item identified in itemToRead parameter
        /// adds them to modbusItemCollection
        /// </summary>
        /// <param name="itemsToRead"></param>
        /// <returns></returns>
        public override ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead)
        {
            // The list is a field reused by every call, so clearing it drops registers gathered
            // for an earlier request; the method returns this same field.
            _ReadCommandParameters.Clear();
            foreach (Item nameItemToRead in itemsToRead)
            {
                var itemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(nameItemToRead.Name);
                // An unknown item adds no register and is only logged at debug level, so Read
                // later reports it as Bad.
                if (itemDef == null)
                {
                    _Log.Debug(string.Format("CompositeIntegerReadCommand::GetModbusItemCollection. ModbusCommandDefinition is not found for {0} ", nameItemToRead.Name));
                    continue;
                }

                foreach (var bitcompositeDataitemDef in itemDef.GetChildren())
                {
                    // Every child must be a BitItemDefinition; this cast sits outside the try, so
                    // an InvalidCastException is not caught by the ConfigurationException handler.
                    var bitItemDefinition = (BitItemDefinition)bitcompositeDataitemDef;
                    try
                    {
                        // A child's Register names another data item definition, the register that
                        // holds its bits.
                        var modDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(bitItemDefinition.Register);
                        if (modDataItemDef != null)
                        {
                            var modbusItem = new ModbusItem(modDataItemDef);
                            // Registers are kept distinct by Tag, so two fields in one register,
                            // say bits 0-3 and 4-7, or two items sharing a register give a single
                            // read entry.
                            if (_ReadCommandParameters.Find(p => p.Tag == modbusItem.Tag) == null)
                            {
                                _ReadCommandParameters.Add(modbusItem);
                            }
                        }
                        else
                        {
                            _Log.Debug(string.Format("CompositeIntegerReadCommand::GetReadParameters. ModbusCommandDefinition is not found for {0} ", bitItemDefinition.Name));
                        }
                    }
                    catch (ConfigurationException exception)
                    {
                        // A configuration failure drops only this child's register; the remaining
                        // children and items are still processed.
                        _Log.Exception("Problem to Read Command Parameters :", exception);
                    }
                }
            }

            return _ReadCommandParameters;
        }

        /// <summary>
        /// This method sets the Item values in itemValues from collecion of registers specified in itemsToRead. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <param name="diagnosticInfoCollection"></param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Stays Good unless an item fails; when several fail, the status of the last failing
            // item is returned.
            StatusCode returnStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult iResult = null;
                // The diagnostic starts Bad and is given the item result's status once that result
                // is built.
                DiagnosticInfo info = new DiagnosticInfo { StatusCode = StatusCode.Bad };
                try
                {
                    // The "as" cast gives null for an item that is not a composite integer, and
                    // such an item gets a Bad result.
                    var compiDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as CompositeIntegerCommandDefinition;
                    iResult = compiDataItemDef != null
                        ? GetItemValueResult(compiDataItemDef)
                        : new ItemValueResult { StatusCode = (StatusCode)StatusCode.Bad.Code, Name = itemToRead.Name };
                    info.StatusCode = iResult.StatusCode;
                    if (StatusCode.IsError(iResult.StatusCode))
                    {
                        returnStatusCode = iResult.StatusCode;
                    }
                }
                catch (ConfigurationException configException)
                {
                    info = configException.DiagnosticInfo;
                    iResult = new ItemValueResult { StatusCode = (StatusCode)StatusCode.Bad.Code, Name = itemToRead.Name };
                    _Log.Exception("Error :", configException);
                }
                finally
                {
                    // Adding in finally gives one value and one diagnostic per requested item, in
                    // input order, so callers can pair the two collections by position.
                    values.Add(iResult);
                    diagnosticInfoCollection.Add(info);
                }
            }
            return returnStatusCode;
        }

        protected virtual ItemValueResult GetItemValueResult(CompositeIntegerCommandDefinition compositeIntDataItemDef)
        {
            ItemValueResult result = null;
            compositeIntDataItemDef.UpdateCompositeItemDefinitions();
            foreach (var modBusBitCompositeDataItemDef in compositeIntDataItemDef.BitItemDefinitions)
            {
                // Register results are found by register name; a register with no result (a
                // negative index) is skipped silently and that child's Data is left as it was.
                var dataItemIndex = _modbusItemResultCollection.IndexOf(modBusBitCompositeDataItemDef.Register);
                if(dataItemIndex >= 0)
                {
                    var modResult = _modbusItemResultCollection.ElementAt(dataItemIndex);
                    // The first child whose register read failed ends the item with that
                    // register's status, or Bad when no result object exists; nothing is
                    // assembled.
                    if (modResult == null || !StatusCode.IsGood(modResult.StatusCode))
                    {
                        _Log.Error(string.Format("CompositeIntegerReadCommand::GetItemValueResult: Failed to read Register {0} for  {1}", modBusBitCompositeDataItemDef.Register, compositeIntDataItemDef.Name));
                        result = new ItemValueResult(compositeIntDataItemDef.Name) { StatusCode = modResult != null ? modResult.StatusCode : (StatusCode)StatusCode.Bad.Code };
                        return result;
                    }
                    this.SetCompositeChildItemData(modBusBitCompositeDataItemDef, modResult);
                }                
            }
            result = this.GetCompositeDataItemValueResult(compositeIntDataItemDef);

            // The mask applies only when it is positive and a value was produced; for example an
            // assembled 0x1F5 (501) with MaskValue 0xFF becomes 0xF5 (245). Convert.ToInt32 needs
            // the converted value to be numeric.
            if (compositeIntDataItemDef.MaskValue > 0 && result.Value != null)
            {
                var resultValue = Convert.ToInt32(result.Value);
                result.Value = (resultValue) & compositeIntDataItemDef.MaskValue;
            }

            return result;
        }

        /// <summary>
        /// This method returns a bit array for the given ModbusItemValueResult
        /// </summary>
        /// <param name="itemValueResult"></param>
        /// <returns></returns>
        protected virtual BitArray GetModbusItemValueAsBitArray(ModbusItemValueResult itemValueResult)
        {
            // A Value that is not a byte array is treated as missing, giving a null result.
            var  itemData = itemValueResult.Value != null ? (itemValueResult.Value as byte[]) : null;

            if (itemValueResult.Tag.LocationType != LocationType.InputBit)
            {
                if (itemData != null)
                {
                    // BitArray numbers bits from the lowest bit of its first byte, so reversing
                    // the big-endian register bytes makes bit i the i-th bit of the register
                    // value: {0x12, 0x34} becomes {0x34, 0x12}, bit 0 is the lowest bit of 0x34
                    // and bit 15 the highest of 0x12.
                    return new BitArray(itemData.Reverse().ToArray());
                }
                return null;
            }
            
            if (itemData == null)
                return null;

            // An InputBit yields a one-bit array, true when the first byte is non-zero, so only
            // Index 0 with Size 1 can be cut from it.
            var bitArray = new BitArray(1);
            bitArray.Set(0, Convert.ToBoolean(itemData[0]));
            return bitArray;
        }

        /// <summary>
        /// Returns number of bytes for a given count of bits
        /// </summary>
        /// <param name="bitCount"></param>
        /// <returns></returns>
        protected int GetBytesCount(int bitCount)
        {
            // Rounds up to whole bytes: 12 bits give 1 byte plus 1 for the remainder, so 2; 16
            // bits give exactly 2.
            var numBytes = bitCount / 8;
            if (bitCount % 8 != 0)
            {
                numBytes++;
            }
            return numBytes;
        }

        /// <summary>
        /// Extracts the bits relevant to the item based on index and length on its modbus register and
        /// and sets it corresponding bit item definition 
        /// </summary>
        /// <param name="bitItemDefinition"></param>
        /// <param name="itemValueResult"></param>
        protected virtual void SetCompositeChildItemData(BitItemDefinition bitItemDefinition, ModbusItemValueResult itemValueResult)
        {
            var regBitArray = GetModbusItemValueAsBitArray(itemValueResult);
            if (regBitArray == null)
            {
                // A null Data marks this child as failed; GetCompositeDataItemValueResult then
                // returns Bad for the whole item.
                bitItemDefinition.Data = null;
                _Log.Error(string.Format("CompositeIntegerReadCommand::SetCompositeChildItemData: Failed to read register {0} " , bitItemDefinition.Register));
                return;
            }
            var itemBitArray = new BitArray(bitItemDefinition.Size);
            // Copies Size bits starting at register bit Index to item bits 0 upward: Index 4, Size
            // 3 moves register bits 4, 5, 6 to item bits 0, 1, 2. Index + Size must not exceed the
            // register's bit count, or Get throws ArgumentOutOfRangeException.
            for (int i = bitItemDefinition.Index; i - bitItemDefinition.Index < bitItemDefinition.Size; i++)
            {
                itemBitArray.Set(i - bitItemDefinition.Index, regBitArray.Get(i));
            }

            bitItemDefinition.Data = itemBitArray;
        }

        protected virtual ItemValueResult GetCompositeDataItemValueResult(CompositeIntegerCommandDefinition compositeIntDataItemDef)
        {
            var itemResult = new ItemValueResult { Timestamp = DateTime.Now, TimestampSpecified = true, QualitySpecified = false, Name = compositeIntDataItemDef.Name, StatusCode = (StatusCode)StatusCode.Good.Code };

            var totalBitCount = compositeIntDataItemDef.BitItemDefinitions.Sum(BI => BI.Size);
            var bytes = new byte[GetBytesCount(totalBitCount)];
            var currentIndex = 0;

            var bitsArr = new bool[totalBitCount];
            foreach (BitItemDefinition bitComposite in compositeIntDataItemDef.BitItemDefinitions)
            {
                var bitArray = bitComposite.Data as BitArray;
                if (bitArray != null)
                {
                    // Children are packed in definition order, first child lowest: with sizes 4
                    // then 8 the first fills bits 0-3 and the second bits 4-11, so the value is
                    // first | second << 4.
                    bitArray.CopyTo(bitsArr, currentIndex);
                    currentIndex += bitComposite.Size;
                }
                else
                {
                    _Log.Error(string.Format("CompositeIntegerReadCommand::GetCompositeDataItemValueResult: Failed to read composite item {0}", compositeIntDataItemDef.Name));
                    itemResult.StatusCode = (StatusCode)StatusCode.Bad.Code;
                    // Any child without bits makes the whole item Bad with no Value, which also
                    // skips the mask step in GetItemValueResult.
                    return itemResult;
                }
            }

            var bitArr = new BitArray(bitsArr);
            // CopyTo writes bit 0 into the lowest bit of bytes[0], so the bytes come out least
            // significant first.
            bitArr.CopyTo(bytes, 0);
            if (bytes.Length > 1)
            {
                // Multi-byte values are flipped to big-endian before conversion; the 12-bit
                // example becomes {top 4 bits, low 8 bits}.
                bytes = bytes.Reverse().ToArray();
            }
            itemResult.Value = GetHostValue(bytes, compositeIntDataItemDef.DeviceToHostConverter);

            return itemResult;
        }
    }
}
