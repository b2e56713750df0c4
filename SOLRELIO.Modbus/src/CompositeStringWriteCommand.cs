/*
 * Writes a composite string item by read-modify-write on the registers its byte children use.
 * Write reads the distinct registers gathered by GetModbusItemCollection, then walks the children
 * in definition order, giving each the next Length characters of the string as UTF-8 bytes. A
 * two-byte child replaces its whole register value, while a one-byte child replaces one byte and
 * keeps the other from the read. Each register value passes through GetHostValue with the item's
 * host-to-device converter, then every distinct register is written once; unlike the integer
 * write, a failed write does not stop the remaining ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;
using ItemValueCollection = SOLRELIO.Data.ItemValueCollection;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// This command enable writing of group of register values for compsite string data items.
    /// </summary>
    public class CompositeStringWriteCommand : WriteCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="logger"></param>
        public CompositeStringWriteCommand(IModbusDataSource dataSource, ILogger logger) : base(dataSource, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Takes item and calculates requierd modbus registers and writes the new values. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode retcode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), 5100);
            diagnosticInfo = new DiagnosticInfo(5100);
            var itemValueResults = new ItemValueResultCollection();
            ModbusItemResult modResult = null;
            try
            {
                //Read all the modbus register
                var modbusItemCollection = GetModbusItemCollection(itemToWrite, out itemValueResults, out diagnosticInfo);
                DiagnosticInfoCollection infoCollection = null;
                ModbusItemValueResultCollection regItemCollection = null;
                // A non-Good read returns its code and nothing is written, so past this check
                // retcode is Good until a write fails.
                retcode = _DataSource.Read(context, modbusItemCollection, out regItemCollection, out infoCollection);
                if (!StatusCode.IsGood(retcode))
                {
                    _Log.Error(string.Format("CompositeStringWriteCommand::Write: Read Item {0} before write is failed.", itemToWrite.Name));
                    return retcode;
                }

                var modTagCollection = new List<ModbusItemValue>();
                // The value must be a string; anything else gives null, and newStrVal.Length then
                // throws NullReferenceException, which the ConfigurationException handler does not
                // catch.
                var newStrVal = itemToWrite.Value as String;
                var modBusRegCount = 0;
                // lengthWritten advances by each child's Length, not by the number of bytes
                // produced.
                int lengthWritten = 0;

                var compiDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name) as CompositeStringCommandDefinition;
                if (compiDataItemDef == null)
                {
                    _Log.Error(string.Format("CompositeStringWriteCommand::Write: ModbusCompositeStringDataItemDefinition is not defined for {0}.", itemToWrite.Name));
                    retcode = StatusCode.Bad;
                    return retcode;
                }
                foreach (var bitItemDefinition in compiDataItemDef.BitItemDefinitions)
                {
                    // Every child must be a ByteItemDefinition, or this cast throws.
                    var byteItemDefinition = (ByteItemDefinition)bitItemDefinition;
                    var modItemDefinition = _DataSource.ModbusConfiguration.GetDataItemDefinition(byteItemDefinition.Register);
                    var modbusItem = modTagCollection.Where(I => ((ConfigurationElement)I.Tag).Name == byteItemDefinition.Register).FirstOrDefault();
                    if (modbusItem == null)
                    {
                        modbusItem = new ModbusItemValue(modItemDefinition);
                        modTagCollection.Add(modbusItem);
                        // The read results are matched by position to the distinct registers,
                        // in the order they are first used by the children.
                        var itemData = regItemCollection[modBusRegCount++].Value as byte[];
                        if(itemData!=null)
                        {
                            // Reversing puts the register's last byte at position 0, the same
                            // order CompositeStringReadCommand uses when it picks a byte by Index.
                            // If no bytes were read, Value is not set here.
                            modbusItem.Value = itemData.Reverse().ToArray();
                        }
                    }

                    byte[] byteArr = null;
                    if (lengthWritten < newStrVal.Length)
                    {
                        // Takes up to Length characters: for "ABC" and children of Length 2, 1, 2
                        // the chunks are "AB", "C", then nothing.
                        var len = (newStrVal.Length - lengthWritten >= byteItemDefinition.Length) ? byteItemDefinition.Length : (newStrVal.Length - lengthWritten);
                        string strVal = newStrVal.Substring(lengthWritten, len);
                        // UTF-8 gives one byte per ASCII character but more for others, so the
                        // byte count can exceed Length.
                        byteArr = Encoding.UTF8.GetBytes(strVal);
                    }

                    if (byteArr == null)
                    {
                        // Children past the end of the string get zeros: a two-byte child clears
                        // its register, a one-byte child writes 0 into its byte.
                        byteArr = new byte[2];
                    }

                    var registerValue = modbusItem.Value as byte[];
                    if (byteItemDefinition.Length == 2)
                    {
                        if (byteArr.Length < 2)
                        {
                            // A single byte is padded with a trailing zero, so "A" gives {0x41,
                            // 0x00}, and the read bytes are dropped.
                            Array.Resize(ref byteArr, 2);
                        }
                        registerValue = byteArr;
                    }
                    else if (byteArr != null)
                    {
                        // Index 0 selects position 0 and any other Index position 1 of the
                        // reversed register bytes; the other byte keeps its read value.
                        var index = byteItemDefinition.Index == 0 ? 0 : 1;
                        registerValue[index] = byteArr[0];
                    }

                    // The converted value is stored on the shared register item, and a later child
                    // on the same register starts from this stored value taken as a byte array.
                    modbusItem.Value = GetHostValue(registerValue, compiDataItemDef.HostToDeviceConverter);
                    lengthWritten += byteItemDefinition.Length;
                }

                foreach (var modbusTagValue in modTagCollection)
                {
                    //Write the registers
                    DiagnosticInfo writeInfo;
                    var writeCode = _DataSource.Write(context, modbusTagValue, out modResult, out writeInfo);
                    // Only the first failing write's code, diagnostic and status are kept, because
                    // retcode is copied only while still Good; later registers are still written.
                    // With registers A, B, C where B fails, C is written and B's code is returned.
                    if (StatusCode.IsGood(retcode))
                    {
                        retcode = writeCode;
                        diagnosticInfo = writeInfo;
                        result.StatusCode = modResult.StatusCode;
                    }
                }
                if (!StatusCode.IsGood(retcode))
                {
                    _Log.Error(string.Format("CompositeStringWriteCommand::Write: Write is failed for {0}.", itemToWrite.Name));
                }
            }
            catch (ConfigurationException exception)
            {
                // retcode keeps its last assigned value, while result and diagnosticInfo take the
                // exception's values.
                _Log.Exception("Configuration Exception in Write:CompositeStringWriteCommand", exception);
                result.StatusCode = exception.StatusCode;
                diagnosticInfo = exception.DiagnosticInfo;
            }
            return retcode;
        }

        /// <summary>
        /// This method returns data scaled to host convention.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="deviceToHostConverter"></param>
        /// <returns></returns>
        protected virtual object GetHostValue(byte[] data, string deviceToHostConverter)
        {
            // The converter is looked up through GetDeviceToHostConvertor by whatever name is
            // passed, which in Write is the item's host-to-device converter.
            var converter = _DataSource.GetDeviceToHostConvertor(deviceToHostConverter);
            var itemValue = new ModbusItemValueResult();

            if (data != null)
            {
                // The bytes are reversed before the converter reads them as a stream; for a
                // one-byte child this undoes the reversal applied after reading, restoring device
                // order, while a two-byte child's "AB" reaches the converter as {0x42, 0x41}.
                var outStream = new MemoryStream((data).Reverse().ToArray());
                converter.Convert(outStream, ref itemValue);
            }

            // With null data the converter is not called and the Value of a fresh
            // ModbusItemValueResult is returned.
            return itemValue.Value;
        }

        /// <summary>
        /// Builds the distinct register list for one item like the integer write command; a
        /// ConfigurationException for a child is recorded in the item result and diagnostic, the
        /// last one winning, and collection continues.
        /// </summary>
        private ModbusItemCollection GetModbusItemCollection(ItemValue itemToRead, out ItemValueResultCollection values, out DiagnosticInfo diagnosticInfo)
        {
            ModbusItemCollection modItemCollection = new ModbusItemCollection();
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfo();
            var itemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name);
            var itemResult = new ItemValueResult(new ItemIdentifier(itemToRead.Name), 0);
            var config = new DiagnosticInfo(0);
            itemResult.ClientHandle = itemToRead.ClientHandle;
            itemResult.ServerHandle = itemToRead.ServerHandle;
            foreach (var bytecompositeDataitemDef in itemDef.GetChildren())
            {
                var byteItemDefinition = (ByteItemDefinition)bytecompositeDataitemDef;
                try
                {
                    var modDataItemDef = _DataSource.ModbusConfiguration.GetDataItemDefinition(byteItemDefinition.Register);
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
                        _Log.Debug(string.Format("CompositeStringWriteCommand::GetModbusItemCollection. ModbusDataItemDefinition is not found for {0} ", byteItemDefinition.Name));
                    }
                }
                catch (ConfigurationException exception)
                {
                    _Log.Exception("Configuration Exception in Write:CompositeStringWriteCommand", exception);
                    itemResult.StatusCode = exception.StatusCode;
                    config = exception.DiagnosticInfo;
                }
            }
            values.Add(itemResult);
            diagnosticInfo = config;
            return modItemCollection;
        }
    }
}
