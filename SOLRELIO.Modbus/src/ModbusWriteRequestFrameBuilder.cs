/*
 * Turns values to be written into Modbus write request frames. A single value gets its function
 * code from its location type, switching to a multi-write code when it spans more than one
 * register. A collection becomes one frame starting at the first item's address, holding either
 * consecutive holding-register data or coils packed into bits. Value bytes come from the
 * host-to-device converter named by each tag's data type.
 */
using System;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Util;
using System.Linq;
using System.Collections;

namespace SOLRELIO.Modbus
{
    internal class ModbusWriteRequestFrameBuilder : FrameBuilderBase, IModbusWriteRequestFrameBuilder
    {
        protected ILogger _Log;

        public ModbusWriteRequestFrameBuilder(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource)
        {
            _Log = logger;
        }

        public ModbusFrame BuildFrame(int address, ModbusItemValue item)
        {
            // The null check sits outside the try and throws. Later errors are logged and the
            // partly filled frame is returned instead.
            Guard.ArgumentNotNull(item, "item");
            var frame = new ModbusFrame();
            try
            {
                frame.SlaveAddress = (byte)address;
                //default assign..
                frame.FunctionCode = LocationWriteFunctionCodeMap[item.Tag.LocationType];
                // Masked to 16 bits and cast, so 0xFFFF keeps its bit pattern even though the
                // short reads as -1.
                frame.Address = (short)(item.Tag.Address & 0xFFFF);
                // Rounds Length/2 up: Length 1 gives 1, 3 gives 2, and 4 gives 2.
                frame.Quantity = (short)((item.Tag.Length + 1) / 2);
                // Any location other than HoldingRegister gets the multiple-coils code here.
                if (frame.Quantity > 1)
                    frame.FunctionCode = item.Tag.LocationType == LocationType.HoldingRegister ? (byte)FunctionCodes.WriteHoldingRegisters : (byte)FunctionCodes.WriteMultipleCoils;
                var deviceConvertor = _DataSource.GetHostToDeviceConvertor(item.Tag.DataType);
                var memStream = new MemoryStream();
                deviceConvertor.Convert(item, ref memStream);
                frame.Data = memStream.ToArray();
                frame.DataCount = (byte)memStream.Length;
            }
            catch (Exception ex)
            {
                _Log.Exception("Error while writing", ex);
            }
            return frame;
        }

        public ModbusFrame BuildFrame(int address, ModbusItemValueCollection itemCollection)
        {
            // Throws on null or empty input. Only the first item's address and location type are
            // read, so the rest must share that type and follow it in address order.
            Guard.CollectionNotNullOrEmpty(itemCollection, "itemCollection");
            var frame = new ModbusFrame();
            var firstItem = itemCollection.FirstOrDefault();
            frame.Quantity = 0;
            frame.SlaveAddress = (byte)address;
            frame.Address = (short)(firstItem.Tag.Address & 0xFFFF);
            var memStream = new MemoryStream();
            if (firstItem.Tag.LocationType == LocationType.HoldingRegister)
            {
                frame.FunctionCode = (byte)FunctionCodes.WriteHoldingRegisters;
                foreach (var item in itemCollection)
                {
                    // Quantity adds up each item's rounded register count; for example, Lengths 2
                    // and 3 give 1 + 2 = 3. The converters append their bytes to one stream in
                    // collection order.
                    frame.Quantity += (short)((item.Tag.Length + 1) / 2);
                    var deviceConvertor = _DataSource.GetHostToDeviceConvertor(item.Tag.DataType);
                    deviceConvertor.Convert(item, ref memStream);
                }
            }
            else
            {
                frame.FunctionCode = (byte)FunctionCodes.WriteMultipleCoils;
                // Ceiling of Count/8, so 10 coils need 2 bytes.
                short dataCount = (short)((itemCollection.Count) / 8);
                if ((itemCollection.Count % 8) != 0)
                    dataCount++;
                frame.Quantity = (short)(itemCollection.Count);
                byte[] result = new byte[dataCount];
                BitArray bits = new BitArray(itemCollection.Count, false);
                for (int index = 0; index < itemCollection.Count; index++)
                {
                    // Any nonzero value sets the bit. This method has no catch, so a value
                    // Convert.ToInt32 rejects throws out to the caller.
                    int value = Convert.ToInt32(itemCollection[index].Value);
                    bool bitValue = Convert.ToBoolean(value);
                    bits.Set(index, bitValue);
                }
                // CopyTo puts item 0 in the lowest bit of the first byte, which is the Modbus coil
                // order; values 1, 0, 1 give byte 0x05.
                bits.CopyTo(result, 0);
                memStream.Write(result, 0, result.Length);
            }
            frame.Data = memStream.ToArray();
            frame.DataCount = (byte)(memStream.Length);
            return frame;
        }
    }
}
