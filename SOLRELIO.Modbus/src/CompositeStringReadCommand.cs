using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;
using ItemValueCollection = SOLRELIO.Data.ItemValueCollection;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// This command enable reading of group of register values for compsite string data items.
    /// </summary>
    public class CompositeStringReadCommand : CompositeIntegerReadCommand
    {
        private const int LowerByteIndex = 0;
        private const int UpperByteIndex =1;

        public CompositeStringReadCommand(IModbusDataSource dataSource, ILogger logger) : base(dataSource, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Extracts the bits relevant to the item based on index and length on its modbus register and
        /// and sets it corresponding bit item definition 
        /// </summary>
        /// <param name="bitItemDefinition"></param>
        /// <param name="itemValueResult"></param>
        protected override void SetCompositeChildItemData(BitItemDefinition bitItemDefinition, ModbusItemValueResult itemValueResult)
        {
            // Reversing puts the low byte first, so the lower byte is at 0 and the upper byte at
            // 1.
            var regByteArray = SwapItemValueResult(itemValueResult);
            byte[] itemByteArray = null;
            if (regByteArray == null)
            {
                bitItemDefinition.Data = itemByteArray;
                _Log.Error(string.Format("CompositeStringReadCommand::SetCompositeChildItemData: Failed to read register {0} ", bitItemDefinition.Register));
                return;
            }
            itemByteArray = new byte[bitItemDefinition.Length];
            // Any Index other than zero selects the upper byte.
            var index = bitItemDefinition.Index == LowerByteIndex ? 0 : 1;
            // Length must fit in the register from the chosen offset, for example Length 2 is only
            // valid from the lower byte, or BlockCopy throws.
            Buffer.BlockCopy(regByteArray, index, itemByteArray, 0, bitItemDefinition.Length);
            bitItemDefinition.Data = itemByteArray;
        }

        /// <summary>
        /// This method returns the bytes of the ModbusItemValueResult in reversed order
        /// </summary>
        /// <param name="itemValueResult"></param>
        /// <returns></returns>
        protected byte[] SwapItemValueResult(ModbusItemValueResult itemValueResult)
        {
            var itemValue = itemValueResult.Value as byte[];
            if (itemValue == null)
            {
                return itemValue;
            }
            return itemValue.Reverse().ToArray();
        }

        /// <summary>
        /// Joins the bytes of all child items and converts them to the host value.
        /// </summary>
        /// <param name="compositeIntDataItemDef"></param>
        /// <returns></returns>
        protected override ItemValueResult GetCompositeDataItemValueResult(CompositeIntegerCommandDefinition compositeIntDataItemDef)
        {
            var itemResult = new ItemValueResult() { Timestamp = DateTime.Now, TimestampSpecified = true, QualitySpecified = false, Name = compositeIntDataItemDef.Name, StatusCode = (StatusCode)StatusCode.Good.Code };
            // The result holds Length bytes per child in definition order, for example three
            // children of 2, 1 and 1 bytes give 4 bytes.
            var itemSize = compositeIntDataItemDef.BitItemDefinitions.Sum(BI => BI.Length);
            var bytes = new byte[itemSize];
            var index = 0;
            foreach (BitItemDefinition bytecompositeDataitemDef in compositeIntDataItemDef.BitItemDefinitions)
            {
                if (bytecompositeDataitemDef.Data != null)
                {
                    Buffer.BlockCopy(bytecompositeDataitemDef.Data as byte[], 0, bytes, index, bytecompositeDataitemDef.Length);
                    index += bytecompositeDataitemDef.Length;
                }
                else
                {
                    _Log.Error(string.Format("CompositeStringReadCommand::CompileCompositeDataItemValueResult: Failed to read composite item {0}", compositeIntDataItemDef.Name));
                    itemResult.StatusCode = (StatusCode)StatusCode.Bad.Code;
                    // After a missing child the loop stops with status Bad, but the partly filled
                    // bytes are still converted and returned as the value.
                    break;
                }
            }
            itemResult.Value = GetHostValue(bytes, compositeIntDataItemDef.DeviceToHostConverter);
            return itemResult;
        }
    }
}
