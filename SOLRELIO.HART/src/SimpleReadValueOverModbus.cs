/*
 * Reads a list of configured values over Modbus through the HART data source, one value at a time.
 * For each requested item, the name is looked up in the command's request tags, and that tag's
 * configuration definition gives a data type and a starting address. These are written as a
 * selection before ModbusDataValue is read. GetDataTypeValue turns the definition's type text into
 * the numeric code sent in that selection.
 */
namespace SOLRELIO.HART
{
    using System;
    using System.Security.Permissions;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// Reads configured values over Modbus and adds
    /// them to the output item collection
    /// </summary>
    public class SimpleReadValueOverModbus : HartCommand
    {
        public SimpleReadValueOverModbus(ILogger logger)
            : base(logger)
        {
        }

        public SimpleReadValueOverModbus(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel,
            ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// One type/address write and one ModbusDataValue read per item, in input order. Each
        /// result carries its own read status, or the write status when that write fails and the
        /// read is skipped, but the returned code is the last item's status only.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = null;
            diagnosticInfo = null;
            values = new ItemValueResultCollection();

            foreach (Item item in itemsToRead)
            {
                // Each item name must match a request tag, and that tag must have a data item
                // definition; neither lookup result is checked before use.
                HartParameterTag tag = this._Tag.Request.Find(item.Name);
                VariableDefinition defItem = _Configuration.GetDataItemDefinition(tag.Name);
                ItemValueCollection itemsToWrite = new ItemValueCollection();

                ItemValue itemVal = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(defItem.DataType));
                itemsToWrite.Add(itemVal);
                // The definition's Value field is what is sent as the starting address.
                itemVal = new ItemValue("ModbusOverHartStartingAddress", defItem.Value);
                itemsToWrite.Add(itemVal);

                ItemResultCollection results = new ItemResultCollection();
                // Each write's diagnostics replace the previous item's, so the caller gets those
                // of the last write.
                status = _HartDataSource.Write(context, itemsToWrite, out results, out diagnosticInfo);

                ItemValueResult itemValue = new ItemValueResult();
                DiagnosticInfo diagInfo = new DiagnosticInfo();
                status = StatusCode.IsError(status) ? status : _HartDataSource.Read(context, new Item("ModbusDataValue"), out itemValue, out diagInfo);

                // Results are named after the tag rather than the requested item, and they are
                // added in input order.
                ItemValueResult resultItem = new ItemValueResult(tag.Name);

                resultItem.Value = itemValue.Value;
                resultItem.StatusCode = status;
                values.Add(resultItem);
            }

            return status;
        }

        private int GetDataTypeValue(string DataType)
        {
            int ModbusDataTypeValue = 2; // Int16
            // Matching ignores case, and signed and unsigned types share a code: "UInt32" gives 3,
            // and an unlisted name such as "double" keeps the default 2. A null DataType throws at
            // ToLower.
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
