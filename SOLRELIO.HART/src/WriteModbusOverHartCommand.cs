/*
 * Sends a Modbus-over-HART write as a single HART command: the incoming items are mapped onto the
 * request parameters, the command is executed, and the outcome is reported for each item. The data
 * type and starting address come from the items when they are present, and otherwise from the
 * stored data-item definitions. After a good result, the written values are stored back into those
 * definitions, so a later call can leave them out. The data type, resolved first, decides which
 * value parameter receives the Modbus value.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Writes the Modbus Over Hart parameters using the Hart protocol.
    /// The Modbus parameters are stored in Data Items, not Hart parameters, so the response can not be populated. 
    /// </summary>
    public class WriteModbusOverHartCommand : HartCommand
    {
        public WriteModbusOverHartCommand(ILogger logger) : base(logger) { }

        /// <summary>
        /// The request parameter list set here is the one that Write zeroes and fills before
        /// ExecuteCommand runs.
        /// </summary>
        public WriteModbusOverHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
			_Log = logger;
            _Request.Parameters = GetWriteParameterCollection();
            _Response.Parameters = GetReadParameterCollection();
        }

		private object GetModbusDataValue()
		{
			object value = null;

			HartParameter paramType = null;
			if (_Response.Parameters.Contains("ModbusHartDataType"))
			{
				paramType = _Response.Parameters.Find("ModbusHartDataType");
			}

			if (paramType == null)
				return value;

			if (paramType.Value != null && paramType.Value.ToString() == "1")   // bool
			{
                if (_Response.Parameters.Contains("ModbusCoilValue"))
                {
                    HartParameter hartParam = _Response.Parameters.Find("ModbusCoilValue");
                    value = Convert.ToBoolean(hartParam.Value);
                }
			}
			if (paramType.Value != null && paramType.Value.ToString() == "2")   // uint16
			{
                if (_Response.Parameters.Contains("ModbusUInt16Value"))
                {
                    HartParameter hartParam = _Response.Parameters.Find("ModbusUInt16Value");
                    value = Convert.ToUInt16(hartParam.Value);
                }
			}
			if (paramType.Value != null && paramType.Value.ToString() == "3")   // uint32
			{
				if (_Response.Parameters.Contains("ModbusUInt32Value_HiWord") && _Response.Parameters.Contains("ModbusUInt32Value_LoWord"))
				{
					HartParameter hiWordParam = _Response.Parameters.Find("ModbusUInt32Value_HiWord");
					HartParameter loWordParam = _Response.Parameters.Find("ModbusUInt32Value_LoWord");

					int hiWord = Convert.ToInt32(hiWordParam.Value);
					int loWord = Convert.ToInt32(loWordParam.Value);
					value = ((hiWord << 16) & 0xFFFF0000) | ((loWord) & 0x0000FFFF);
				}
			}
			if (paramType.Value != null && paramType.Value.ToString() == "4")   // float
			{
                if (_Response.Parameters.Contains("ModbusFloatValue"))
                {
                    HartParameter hartParam = _Response.Parameters.Find("ModbusFloatValue");
                    value = Convert.ToSingle(hartParam.Value);
                }
			}
			
			return value;
		}

		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
			out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

			StatusCode commandResult = StatusCode.Good;

			resultCollection = new ItemResultCollection();
			diagnosticInfo = null;

			object modbusDataValue = null;
			// A missing ModbusDataValue is allowed; in that case only the type and address are
			// set, and every value parameter stays at 0.
			if (itemsToWrite.Contains("ModbusDataValue"))
			{
                modbusDataValue = itemsToWrite["ModbusDataValue"].Value;
			}

			// initialize values to 0 so Hart error handling will catch values that aren't initualized.
			foreach (HartParameter tempParam in _Request.Parameters)
			{
				tempParam.Value = 0;
			}

			// set datatype, it is used in both reading and writing
			int dataType = 0;
			// The data type must be resolved before the switch below, because it picks the value
			// parameter; if the request has no ModbusHartDataType parameter, dataType stays 0 and
			// no value is set.
			HartParameter hartParam = _Request.Parameters.Find("ModbusHartDataType");
			if (hartParam != null)
			{
				if (itemsToWrite.Contains("ModbusHartDataType"))
				{
					hartParam.Value = itemsToWrite["ModbusHartDataType"].Value;
				}
				else
				{
					// The item name and the definition name differ, so a missing
					// ModbusHartDataType item falls back to the ModbusOverHartDataType definition.
					VariableDefinition definition = _Configuration.GetDataItemDefinition("ModbusOverHartDataType");
					hartParam.Value = definition.Value;
				}
				dataType = Convert.ToInt16(hartParam.Value);
			}

			hartParam = _Request.Parameters.Find("ModbusStartingAddress");
			if (hartParam != null)
			{
				if (itemsToWrite.Contains("ModbusStartingAddress"))
				{
					hartParam.Value = itemsToWrite["ModbusStartingAddress"].Value;
				}
				else
				{
					// In the same way, the ModbusStartingAddress item falls back to the
					// ModbusOverHartStartingAddress definition.
					VariableDefinition definition = _Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
					hartParam.Value = definition.Value;
				}
			}

			if (modbusDataValue != null)
			{
				switch (dataType.ToString())
				{
					case "1":       //bool
						hartParam = _Request.Parameters.Find("ModbusCoilValue");
						if (hartParam != null)
						{
							// Only "true" in any letter case, or "1", gives true; anything else,
							// such as "yes" or "0", writes false.
							if ((modbusDataValue.ToString().ToLower() == "true") || (modbusDataValue.ToString() == "1"))
							{
								hartParam.Value = true;
							}
							else
							{
								hartParam.Value = false;
							}
						}
						break;
					case "2":       // uint16
						hartParam = _Request.Parameters.Find("ModbusUInt16Value");
						if (hartParam != null)
						{
							if (modbusDataValue != null)
							{
								hartParam.Value = modbusDataValue;
							}
						}
						break;
					case "3":       //uint32
						// Splits the value into two 16-bit words; for example, 305419896
						// (0x12345678) gives a hi word of 0x1234 and a lo word of 0x5678.
						int int32Value = Convert.ToInt32(modbusDataValue);
						HartParameter hiWordParam = _Request.Parameters.Find("ModbusUInt32Value_HiWord");
						hiWordParam.Value = ((int32Value >> 16) & 0xFFFF);
						HartParameter loWordParam = _Request.Parameters.Find("ModbusUInt32Value_LoWord");
						loWordParam.Value = (int32Value & 0xFFFF);
						break;
					case "4":       //float
						hartParam = _Request.Parameters.Find("ModbusFloatValue");
						if (hartParam != null)
						{
							hartParam.Value = modbusDataValue;
						}
						break;
					// Any other type leaves every value parameter at the 0 set above.
					default:
						break;
				}
			}

			commandResult = ExecuteCommand(context);

			foreach (ItemValue parameter in itemsToWrite)
			{
				// Every written item gets the same status, which is the status of the single
				// command.
				ItemResult parameterResult = new ItemResult(new ItemIdentifier(parameter.Name));
				parameterResult.StatusCode = commandResult;
				resultCollection.Add(parameterResult);

				if (StatusCode.IsGood(commandResult))
				{
					// Definitions are updated only on a good result, so a failed command leaves
					// the stored type and address unchanged. The two request names are mapped to
					// their stored definition names, and an item with no definition found (null)
					// is skipped.
					VariableDefinition definition = _Configuration.GetDataItemDefinition(parameter.Name);
					if (parameter.Name == "ModbusHartDataType")
					{
						definition = _Configuration.GetDataItemDefinition("ModbusOverHartDataType");
					}
					else if (parameter.Name == "ModbusStartingAddress")
					{
						definition = _Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
					}
					if (definition != null)
					{
						definition.Value = Convert.ToString(parameter.Value);
					}
				}
			}

			return commandResult;
		}
	}
}
