/*
 * Writes a list of values to the device, each over Modbus through the HART data source. For each
 * item it may first set a same-named HartDataSource property by reflection, then finds the item's
 * request tag and configuration definition. When a definition exists, it sends the data type code,
 * starting address and value in one data source write. GetDataTypeValue maps the definition's type
 * text to that code.
 */
namespace SOLRELIO.HART
{
    using System;
    using System.Security.Permissions;
    using System.Reflection;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Writes configured values to the device over Modbus
    /// </summary>
    public class SimpleWriteValueOverModbus : HartCommand
    {
        public SimpleWriteValueOverModbus(ILogger logger)
            : base(logger)
        {
        }

        public SimpleWriteValueOverModbus(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            this._Log = logger;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            diagnosticInfo = null;
            results = new ItemResultCollection();
            StatusCode status = StatusCode.Good;

            foreach (ItemValue item in itemsToWrite)
            {
                // GetProperty without binding flags finds only public properties. An item with no
                // such property skips this step, and a value that does not fit the property's type
                // makes SetValue throw.
                PropertyInfo propertyFound = typeof(HartDataSource).GetProperty(item.Name);
                if (propertyFound != null)
                {
                    propertyFound.SetValue(this._HartDataSource, item.Value, null);
                }

                // A name not found among the request tags gives a null tag, which fails at
                // tag.Name.
                HartParameterTag tag = this._Tag.Request.Find(item.Name);

                VariableDefinition defItem = _Configuration.GetDataItemDefinition(tag.Name);
                ItemResult result;

                // Items without a definition send nothing and take the current status: Good if no
                // write has run yet in this call, or else the last write's status. For example, a
                // failed write for item A is also reported for an undefined item B that follows
                // it.
                if (defItem != null)
                {
                    ItemResultCollection writeResults = new ItemResultCollection();
                    ItemValueCollection modbusItemsToWrite = new ItemValueCollection();
                    diagnosticInfo = new DiagnosticInfoCollection();

                    ItemValue itemVal = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(defItem.DataType));
                    modbusItemsToWrite.Add(itemVal);
                    itemVal = new ItemValue("ModbusOverHartStartingAddress", defItem.Value);
                    modbusItemsToWrite.Add(itemVal);

                    itemVal = new ItemValue("ModbusDataValue", item.Value);
                    modbusItemsToWrite.Add(itemVal);

                    // The returned status and diagnosticInfo are those of the last Modbus write
                    // made.
                    status = _HartDataSource.Write(context, modbusItemsToWrite, out writeResults, out diagnosticInfo);
                }

                result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = status.Code;
                results.Add(result);
            }

            return status;
        }

        private int GetDataTypeValue(string DataType)
        {
            int ModbusDataTypeValue = 2; // Int16
            // Matching ignores case, signed and unsigned widths share a code, and unknown names
            // keep 2.
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    ModbusDataTypeValue = 2;
                    break;
                case "int32":
                case "uint32":
                    ModbusDataTypeValue = 3;
                    break;
                case "float":
                    ModbusDataTypeValue = 4;
                    break;
                case "bool":
                    ModbusDataTypeValue = 1;
                    break;
                default:
                    break;
            }

            return ModbusDataTypeValue;
        }
    }
}
