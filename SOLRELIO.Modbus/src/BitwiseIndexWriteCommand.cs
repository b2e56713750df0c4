using System;
using System.Linq;


using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Configuration;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// Class representing write operation for the Bitwise shift operation. 
    /// </summary>
    public class BitwiseIndexWriteCommand : WriteCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">ModbusDataSource object</param>
        /// <param name="logger">ILogger object</param>
        public BitwiseIndexWriteCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {
            // Sets a single bit in a register by reading the whole register, changing the bit and
            // writing the register back.
            _Log = logger;
        }

        /// <summary>
        /// Fucntion to write the supplied ItemValue to the Modbus device for the Bitwise shift operation. 
        /// </summary>
        /// <param name="context">OperationContext object</param>
        /// <param name="itemToWrite">ItemValue object which has to be written</param>
        /// <param name="result">Output parameter - ItemResult object where the function writes the result</param>
        /// <param name="diagnosticInfo">Output parameter - DiagnosticInfo object where the function writes the problem-cause info</param>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Initialize the return variable.
            StatusCode serverStatusCode = StatusCode.Bad;

            // Initialize the output parameters.
            result = new ItemResult(new SOLRELIO.Data.ItemIdentifier(itemToWrite.Name), StatusCode.Bad.Code);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad.Code);

            ModbusItemValueResult readValue = null;
            ModbusItemResult writeResult = null;
            try
            {
                BitIndexCommandDefinition commandDefn = _DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name) as BitIndexCommandDefinition;

                if (commandDefn == null)
                {
                    _Log.Error(String.Format("{0}{1}{2}",
                        "BitwiseIndexWriteCommand::",
                        "Write: ",
                        "ModbusBitIndexCommandDefinition is not defined for " + itemToWrite.Name));

                    return serverStatusCode;
                }

                // The DataItem element names the register definition that holds the bit.
                ElementDefinition elementDefn = commandDefn.GetElement("DataItem") as ElementDefinition;

                // Check if the Data Item is defined.
                if (elementDefn == null)
                {
                    _Log.Error(String.Format("{0}{1}{2}",
                        "BitwiseIndexWriteCommand::",
                        "Write: ",
                        "Element Definition is not defined for " + commandDefn));

                    return serverStatusCode;
                }

                ModbusCommandDefinition readCommandDefn = _DataSource.ModbusConfiguration.GetDataItemDefinition(elementDefn.Value);

                if (readCommandDefn == null)
                {
                    _Log.Error(String.Format("{0}{1}{2}",
                        "BitwiseIndexWriteCommand::",
                        "Write: ",
                        "ModbusCommandDefinition is not defined for " + elementDefn.Value));

                    return serverStatusCode;
                }

                ModbusItem modbusItem = new ModbusItem(readCommandDefn);

                // Read Value before write.
                serverStatusCode = _DataSource.Read(context, modbusItem, out readValue, out diagnosticInfo);

                // The write happens only after a good read, so the other bits written back are the
                // current ones from the device.
                if (StatusCode.IsGood(readValue.StatusCode) && readValue.Value != null)
                {
                    byte[] value = readValue.Value as byte[];
                    // Bytes are combined first byte highest: {0x01, 0x02} gives 0x0102 = 258.
                    int oldValue = ConvertToInteger(value);

                    // BitPosition counts from the least significant bit; position 3 gives mask 8.
                    int mask = (1 << commandDefn.BitPosition);

                    ModbusItemValue modbusItemValue = new ModbusItemValue(readCommandDefn);
                    // Writing true sets the bit and false clears it, leaving every other bit as it
                    // was read: with 0x0102 and position 3, true gives 0x010A.
                    modbusItemValue.Value = Convert.ToBoolean(itemToWrite.Value) ? (oldValue | mask) : (oldValue & ~(mask));

                    serverStatusCode = _DataSource.Write(context, modbusItemValue, out writeResult, out diagnosticInfo);

                    // Update the write result appropriately.
                    result.StatusCode = writeResult.StatusCode;

                    if (StatusCode.IsGood(serverStatusCode) == false)
                    {
                        _Log.Error(String.Format("{0}{1}{2}",
                            "BitwiseIndexWriteCommand::",
                            "Write: ",
                            "Write item " + commandDefn.Name + " is failed "));
                    }
                }
                else
                {
                    _Log.Error(String.Format("{0}{1}{2}",
                    "BitwiseIndexWriteCommand::",
                    "Write: ",
                    "Read item " + commandDefn.Name + " before Write is failed "));

                    if (StatusCode.IsGood(serverStatusCode))
                        serverStatusCode = StatusCode.Bad;
                }
            }
            catch (ConfigurationException e)
            {
                _Log.Exception("Configuration Exception in Read:BitwiseIndexWriteCommand", e);

                result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            return serverStatusCode;
        }

        /// <summary>
        /// Fucntion to convert the unsigned char array to corresponding integer value.
        /// </summary>
        /// <param name="data">Unsigned char array</param>
        /// <returns>Integer equivalent value</returns>
        private int ConvertToInteger(byte[] data)
        {
            int value = 0;
            // Each byte shifts the earlier ones up by 8 bits, so more than four bytes push the
            // first bytes out of the int.
            for (int index = 0; index < data.Count(); index++)
            {
                value <<= 8;
                value |= data[index];
            }

            return value;
        }
    }
}
