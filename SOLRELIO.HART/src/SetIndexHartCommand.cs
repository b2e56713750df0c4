/*
 * Handles writes of index-style items. Each written value goes three possible ways: into a
 * same-named public property of HartDataSource when one exists, to the device as a
 * Modbus-over-HART write when it names a request tag that has a configuration definition, and into
 * the data source's index cache when its tag is cacheable. The Modbus path sends three items in
 * one data-source write: a numeric data type code from GetDataTypeValue, the starting address held
 * in the definition's Value, and the value itself. Every input item gets one result entry.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.HART
{
    public class SetIndexHartCommand: HartCommand
    {

        #region Public Constructor
        public SetIndexHartCommand(ILogger logger) :
            base(logger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetIndexHartCommand"/> class.
        /// </summary>
        /// <param name="dataSource">Supporting data source.</param>
        /// <param name="tag">Tag defintion associated with this DCI command definition instance.</param>
        /// <param name="config">The supporting DCI configuration.</param>
        /// <param name="channel">The supporting channel</param>
        /// <param name="logger">Supporting logging mechanism</param>
        public SetIndexHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
          
        }


        /// <summary>
        /// Writes the specified items.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="results"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            results = new ItemResultCollection();
            diagnosticInfo = null;
            StatusCode result = StatusCode.Good;
            foreach (ItemValue item in itemsToWrite)
            {
                // Type.GetProperty with only a name matches a public property case-sensitively and
                // returns null when there is none, so names that are not HartDataSource properties
                // skip this step.
                System.Reflection.PropertyInfo pi = typeof(HartDataSource).GetProperty(item.Name);
                if (pi != null)
                {
                    // SetValue does not convert types, so item.Value must already be assignable to
                    // the property's type or reflection throws.
                    pi.SetValue(_HartDataSource, item.Value, null);
                }
                // Request tags are checked first, and only a match there leads to the Modbus
                // write; a tag found only in Reply is used just for the cache check below.
                HartParameterTag tag = _Tag.Request.Find(item.Name);
                if (tag == null)
                {
                    tag = _Tag.Reply.Find(item.Name);
                }
                else
                {
                    // Looks like we may have found a match so we need to send this information as a 
                    // modbus over hart.
                    VariableDefinition variableDefinition = this._Configuration.GetDataItemDefinition(tag.Name); 
                    if (variableDefinition != null)
                    {
                        ItemResultCollection resultCollection = new ItemResultCollection();
                        ItemValueCollection itemValueCollection = new ItemValueCollection();
                        diagnosticInfo = new DiagnosticInfoCollection();
                        ItemValue itemValueResult = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(variableDefinition.DataType));
                        itemValueCollection.Add(itemValueResult);
                        itemValueResult = new ItemValue("ModbusOverHartStartingAddress", variableDefinition.Value);
                        itemValueCollection.Add(itemValueResult);
                        itemValueResult = new ItemValue("ModbusDataValue" , item.Value);
                        itemValueCollection.Add(itemValueResult);
                        // The data-source write uses a new context with Priority 1 instead of the
                        // caller's context, and its status replaces result.
                        result = _HartDataSource.Write(new OperationContext() { Priority = 1 }, itemValueCollection, out resultCollection, out diagnosticInfo);

                    }
                }
                // The raw item.Value is cached under the item name, which is where the cacheable
                // branches of SetIndexReadHartCommand and SetReadHartCommand later read it back.
                if (tag != null && tag.IsCacheable)
                {
                    _HartDataSource.SetIndexItemValue(item.Name, item.Value);
                }

                ItemResult ivResult = new ItemResult(new ItemIdentifier(item.Name));
                // result is not reset per item, so an item with no Modbus write reports the status
                // of the last earlier write, or Good if none ran; the method also returns that
                // last status.
                ivResult.StatusCode = (StatusCode)result.Code;
                results.Add(ivResult);
            }
           return result;
        }
        /// <summary>
        /// converts the DCILib Data type value to the corresponding 5700 modbus data type.
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns></returns>
        private Int32 GetDataTypeValue(string DataType)
        {
            // Unlisted type names fall back to 2, the same code as the 16-bit types. The match
            // ignores case, so "UInt32" lowers to "uint32" and yields 3. A null DataType throws
            // from ToLower.
            Int32 result = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    result = 2;
                    break;
                case "int32":
                case "uint32":
                    result = 3;
                    break;
                case "float":
                    result = 4;
                    break;
                case "bool":
                    result = 1;
                    break;
            }
            return result;
        }
        #endregion
    }
}
