/*
 * Reads a value over HART whose data type and starting address come from configuration, and
 * converts the reply into one typed value. Read fills the request from the configuration items
 * ModbusOverHartDataType and ModbusOverHartStartingAddress, which are the same names that
 * ReadModbusItemsOverHartCommand.Read sets. It then creates reply slots from the Reply
 * definitions, runs ExecuteCommand and copies requested reply parameters by name.
 * GetModbusDataValue picks the reply parameter that matches the returned data type code and
 * converts it. Both Write overloads send caller-supplied values through the same request and reply
 * build, the single-item form wrapping the collection form.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    public class ReadModbusOverHartCommand : HartCommand
    {
        #region Constructors
        public ReadModbusOverHartCommand(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public ReadModbusOverHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        #endregion

        #region Internal to Class



        #endregion

        #region Public
        #region Read

        /// <summary>
        /// Chooses the reply parameter by the code in ModbusHartDataType: 1 returns ModbusCoilValue
        /// as is, 2 returns ModbusUInt16Value as UInt16, 3 combines two words, and 4 returns
        /// ModbusFloatValue as Single. Any other code, a missing type parameter or a missing value
        /// parameter yields null.
        /// </summary>
        object GetModbusDataValue()
        {
            object value = null;
            HartParameter dataTypeParam = null;
            if (_Response.Parameters.Contains("ModbusHartDataType"))
                dataTypeParam = _Response.Parameters.Find("ModbusHartDataType");

            if (dataTypeParam == null) 
                return value;

            if (dataTypeParam.Value != null && dataTypeParam.Value.ToString() == "1")
            {
                //COIL
                if (_Response.Parameters.Contains("ModbusCoilValue"))
                {
                    HartParameter coilParam = _Response.Parameters.Find("ModbusCoilValue");
                    value = coilParam.Value;
                }

            }
            if (dataTypeParam.Value != null && dataTypeParam.Value.ToString() == "2")
            {
                // WORD
                if (_Response.Parameters.Contains("ModbusUInt16Value"))
                {
                    HartParameter wordParam = _Response.Parameters.Find("ModbusUInt16Value");
                    value = Convert.ToUInt16(wordParam.Value);
                }
            }
            if (dataTypeParam.Value != null && dataTypeParam.Value.ToString() == "3")
            {
                // DOUBLE WORD
                if (_Response.Parameters.Contains("ModbusUInt32Value_HiWord") && _Response.Parameters.Contains("ModbusUInt32Value_LoWord"))
                {
                    HartParameter doubleWordParamHi = _Response.Parameters.Find("ModbusUInt32Value_HiWord");
                    HartParameter doubleWordParamLo = _Response.Parameters.Find("ModbusUInt32Value_LoWord");
                    int hi = Convert.ToInt32(doubleWordParamHi.Value);
                    int lo = Convert.ToInt32(doubleWordParamLo.Value);
                    // The high word is shifted into the top 16 bits and the low word is kept in
                    // the bottom 16; with hi 1 and lo 2 the result is 0x00010002, or 65538. The
                    // uint mask makes the whole expression long, so the boxed value is a long.
                    value = ((hi << 16) & 0xFFFF0000) | (lo & 0x0000FFFF);

                }
            }
            if (dataTypeParam.Value != null && dataTypeParam.Value.ToString() == "4")
            {
                // FLOAT
                if (_Response.Parameters.Contains("ModbusFloatValue"))
                {
                    HartParameter floatParam = _Response.Parameters.Find("ModbusFloatValue");
                    value = Convert.ToSingle(floatParam.Value);
                }
            }
            return value;
        }

        /// <summary>
        /// Sends one command however many names are requested, then answers each name from the same
        /// reply.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = new StatusCode(StatusCodes.Good);
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                HartParameter p = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                VariableDefinition itemDef;
                // Only ModbusHartDataType maps to the data type item; every other request
                // parameter, whatever its name, takes the starting address item. If the definition
                // is not found, the parameter keeps its default value.
                if (paramTag.Name == "ModbusHartDataType")
                   itemDef = _Configuration.GetDataItemDefinition("ModbusOverHartDataType");
                else
                    itemDef = _Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");

                if (itemDef != null)
                    p.Value = itemDef.Value;
                _Request.Parameters.Add(p);
            }
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter p = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(p);
            }

            // This command status is applied to every value returned below.
            status = ExecuteCommand(context);

            // Requested names that are absent from the reply are skipped and produce no entry.
            foreach (Item item in itemsToRead)
            {
                HartParameter param = _Response.Parameters.Find(item.Name);
                if (param != null)
                {
                    ItemValueResult result = new ItemValueResult();
                    result.Name = param.Name;
                    result.Value = param.Value;
                    result.StatusCode = status;
                    values.Add(result);
                }
            }
            // ModbusDataValue is added whenever the extended reply defines it, even if it was not
            // requested, holding the converted value or null.
            HartParameterTag modbusData = _Tag.ExtendedReply.Find("ModbusDataValue");
            if (modbusData != null)
            {
                ItemValueResult result = new ItemValueResult(new ItemIdentifier("ModbusDataValue"));
                result.Value = GetModbusDataValue();
                result.StatusCode = status;
                values.Add(result);
            }
            return status;
        }

        /// <summary>
        /// Finds the configured data item whose value equals the reply's starting address and
        /// stores that item's name into the ModbusDataItemName configuration item.
        /// </summary>
        void SetModbusDataItemName()
        {
            try
            {
                HartParameter hartDataTypeParam = null;
                if (_Response.Parameters.Contains("ModbusHartDataType"))
                    hartDataTypeParam = _Response.Parameters.Find("ModbusHartDataType");

                // Nothing is done unless the reply holds a ModbusHartDataType parameter with a
                // value.
                if (hartDataTypeParam == null) return;
                if(hartDataTypeParam.Value == null)
                    return;

                string hartValue = hartDataTypeParam.Value.ToString();
                if (hartValue == null)
                {
                    return;
                }
                VariableDefinition modbusDataName = _Configuration.GetDataItemDefinition("ModbusStartingAddress");

                
                if (_Response.Parameters.Contains("ModbusStartingAddress"))
                {
                    // Defaults to 120 when the reply's ModbusStartingAddress parameter has no
                    // value.
                    int baseAddress = 120;
                    HartParameter modbusAddress = _Response.Parameters.Find("ModbusStartingAddress");
                    if (modbusAddress.Value != null)
                        baseAddress = Convert.ToInt32(modbusAddress.Value);

                    // Scans the dataItemSection children in order and stops at the first
                    // VariableDefinition whose value converts to the same integer; with no match,
                    // ModbusDataItemName is left unchanged.
                    foreach (IConfigurationElement element in _Configuration.GetSection("dataItemSection").Children)
                    {
                        VariableDefinition def = element as VariableDefinition;
                        if (def != null && Convert.ToInt32(def.Value) == baseAddress)
                        {
                            VariableDefinition modbusDataItem = _Configuration.GetDataItemDefinition("ModbusDataItemName");
                            modbusDataItem.Value = def.Name;
                            break;
                        }
                    }

                }


            }
            catch (Exception err)
            {
                // Any exception, including a failed integer conversion of a definition's value, is
                // logged and swallowed, so the caller sees no error.
                _Log.Exception("Exception Captured", err);
            }
        }
        /// <summary>
        /// Wraps the single item in a collection, forwards it to the collection overload and
        /// returns the first result. Because that overload sets diagnosticInfo to null,
        /// diagnosticInfo here stays null.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode status = StatusCode.Good;
            result = null;
            diagnosticInfo = null;

            ItemValueCollection collection = new ItemValueCollection();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            collection.Add(itemToWrite);
            status = Write(context, collection, out resultCollection, out diagnosticInfoCollection);
            if (resultCollection != null && resultCollection.Count > 0)
            {
                result = resultCollection[0];
            }
            if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > 0)
            {
                diagnosticInfo = diagnosticInfoCollection[0];
            }
            return status;
        }
        /// <summary>
        /// Builds result entries that carry only identifiers, the request from _Tag.Request and
        /// reply slots from _Tag.Reply, then runs ExecuteCommand; the returned code is the only
        /// outcome reported.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(result);
            }
            // Request parameters follow _Tag.Request order, each taking the value of the written
            // item with the same name; one with no such item is sent as 0.
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                ItemValue readItem = null;
                HartParameter p = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    readItem = itemsToWrite[paramTag.Name];
                }
                if (readItem != null)
                {
                    p.Value = readItem.Value;
                }
                _Request.Parameters.Add(p);
            }
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                // Reply slots start empty, in _Tag.Reply order, for ExecuteCommand to fill.
                HartParameter p = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(p);
            }

            // If ExecuteCommand throws, the exception is logged and Bad is returned.
            try
            {
                status = ExecuteCommand(context);
            }
            catch (Exception err)
            {
                _Log.Exception("Exception Captured", err);
                status = StatusCode.Bad;
            }
            return status;
        }
        #endregion
        #endregion
    }
}
