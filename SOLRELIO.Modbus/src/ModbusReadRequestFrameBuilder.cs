using System.Linq;
using SOLRELIO.Util;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Turns one item or a contiguous run of items of one table into a read request frame for the
    /// given slave address.
    /// </summary>
    internal class ModbusReadRequestFrameBuilder : FrameBuilderBase, IModbusReadRequestFrameBuilder
    {
        public ModbusReadRequestFrameBuilder(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public ModbusFrame BuildFrame(int address, ModbusItem item)
        {
            Guard.ArgumentNotNull(item, "item");
            return BuildFrame(address, new ModbusItemCollection { item });
        }

        /// <summary>
        /// The items must be sorted by address and follow one another without a gap, as the data
        /// source groups them; the frame starts at the first item. A coil or input bit counts one,
        /// a register item its length in bytes rounded up to whole registers.
        /// </summary>
        public ModbusFrame BuildFrame(int address, ModbusItemCollection itemCollection)
        {
            Guard.CollectionNotNullOrEmpty(itemCollection, "itemCollection");
            var firstItem = itemCollection.First();
            var frame = new ModbusFrame();
            frame.SlaveAddress = (byte)address;
            frame.FunctionCode = LocationReadFunctionCodeMap[firstItem.Tag.LocationType];
            frame.Address = (short)(firstItem.Tag.Address & 0xFFFF);
            if (firstItem.Tag.LocationType == LocationType.Coil || firstItem.Tag.LocationType == LocationType.InputBit)
                frame.Quantity = (short)itemCollection.Count;
            else
                frame.Quantity = (short)itemCollection.Sum(item => (item.Tag.Length + 1) / 2);
            return frame;
        }
    }
}
