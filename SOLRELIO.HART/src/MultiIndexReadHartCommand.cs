using System;
using System.Collections.Generic;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Network;

namespace SOLRELIO.HART
{
    /// <summary>
    /// This class is used for code reusability and to accomodate the writeup as mentioned in Conxtext CMDataIndex 
    /// handling document.
    /// All the commands of type read +index +index, read + index + direct addresses, read + direct + index and read + direct 
    /// handled by this command handler class.
    /// </summary>
    public class MultiIndexReadHartCommand : HartCommand
    {
        /// <summary>
        /// Maps each reply parameter name to its Group, which names the request parameter that
        /// carries that parameter's index.
        /// </summary>
        Dictionary<string, string> _RequestParamToIndexMap = new Dictionary<string,string>();
        /// <summary>
        /// Extended reply items by name. Each one's Group names a reply parameter and its Value is
        /// the index to request.
        /// </summary>
        Dictionary<string, HartParameterTag> _ExtentedReplyMap = new Dictionary<string, HartParameterTag>();

        /// <summary>
        /// Constructor.Initializes all the required data for execting command
        /// </summary>
        /// <param name="dataSource">The data source to which this hart command belongs.</param>
        /// <param name="tag">The Hart Command Definition(xmlfile) of the command passed from xml file.</param>
        /// <param name="config">The HartConfiguration of this Command.</param>
        /// <param name="channel">The channel</param>
        /// <param name="logger">The logger</param>
        public MultiIndexReadHartCommand(
            IDataSource dataSource, 
            HartCommandDefinition tag, 
            HartConfiguration config, 
            IChannel channel, 
            SOLRELIO.Util.ILogger logger) 
            : base(dataSource, tag, config, channel, logger)
        {
            _Response.Parameters = GetReadParameterCollection();
            foreach (HartParameterTag parameter in tag.Reply)
            {
                if (!String.IsNullOrEmpty(parameter.Group))
                {
                    _RequestParamToIndexMap[parameter.Name] = parameter.Group;
                }
            }
            foreach (HartParameterTag extReplyParam in tag.ExtendedReply)
            {
                _ExtentedReplyMap[extReplyParam.Name] = extReplyParam;
            }
        }

        /// <summary>
        /// Execute a read command from the device.
        /// </summary>
        /// <param name="context"> implementation-specific context for this operation. </param>
        /// <param name="itemsToRead"> List of items to retrieve.</param>
        /// <param name="values">List of values retrieved from the device.</param>
        /// <param name="diagnosticInfo">List of diagnostic information for each failed items.</param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Read(SOLRELIO.Common.OperationContext context, 
            SOLRELIO.Data.ItemCollection itemsToRead, 
            out SOLRELIO.Data.ItemValueResultCollection values,
            out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            SOLRELIO.Util.Guard.ArgumentNotNull(context, "context");
            SOLRELIO.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            
            SOLRELIO.Common.StatusCode result = SOLRELIO.Common.StatusCode.Good;
            values = new SOLRELIO.Data.ItemValueResultCollection();
            diagnosticInfo = null;
            try
            {
                // this dictionary contains all the indexes
                Dictionary<string, Dictionary<int, Dictionary<string, string>>> paramIndexs = new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();
                foreach (SOLRELIO.Data.Item item in itemsToRead)
                {
                    if (_ExtentedReplyMap.ContainsKey(item.Name))
                    {
                        HartParameterTag tag = _ExtentedReplyMap[item.Name];
                        int index = Convert.ToInt32(tag.Value);
                        // An extended item whose Group is not a grouped reply parameter throws
                        // KeyNotFoundException. The catch below then ends the read Bad with no values.
                        string indexKey = _RequestParamToIndexMap[tag.Group];
                        if (!paramIndexs.ContainsKey(indexKey))
                        {
                            paramIndexs[indexKey] = new Dictionary<int, Dictionary<string, string>>();
                        }
                        if (!paramIndexs[indexKey].ContainsKey(index))
                        {
                            paramIndexs[indexKey][index] = new Dictionary<string, string>();
                        }
                        // Two requested items with the same group and index share one slot, and
                        // the later one overwrites the earlier, so only it is answered.
                        paramIndexs[indexKey][index][tag.Group] = tag.Name;
                    }
                }

                // Reply parameters without an index mapping are reported only from the first
                // command. Later passes add only index-mapped values.
                bool includeUnmappedParams = true;
                // One device command is sent per pass, and each pass takes one pending index for
                // every indexed request parameter. For example, indexes {3, 5} on "Idx" cause two
                // commands.
                while (true)
                {
                    Dictionary<string, string> groupToTagNameMap = new Dictionary<string, string>();
                    _Request = new HartCommandRequest();
                    bool indexConsumed = false;

                    foreach (HartParameterTag tag in _Tag.Request)
                    {
                        HartParameter param = null;
                        // A fixed value from the command definition takes priority over any
                        // requested index.
                        if (tag.Value != null)
                        {
                            param = new HartParameter(tag.Name, tag.Length, tag.DataType, tag.Value);
                        }
                        else if (paramIndexs.ContainsKey(tag.Name))
                        {
                            // Dictionary key order is not guaranteed, so the order in which
                            // indexes are sent across passes is unspecified.
                            int index = paramIndexs[tag.Name].Keys.First();
                            indexConsumed = true;
                            param = new HartParameter(tag.Name, tag.Length, tag.DataType, index);

                            foreach (KeyValuePair<string, string> item in paramIndexs[tag.Name][index])
                            {
                                groupToTagNameMap[item.Key] = item.Value;
                            }

                            // Removing the consumed index, and then the emptied parameter, is what
                            // lets the exit test below end the loop.
                            paramIndexs[tag.Name].Remove(index);
                            if (paramIndexs[tag.Name].Count == 0)
                            {
                                paramIndexs.Remove(tag.Name);
                            }
                        }
                        else if(tag.IsCacheable)
                        {
                            param = new HartParameter(tag.Name, tag.Length, tag.DataType);
                            param.Value = _HartDataSource.GetIndexItemValue(tag.Name);
                        }
                        else if (tag != null && tag.UseModbusOverHart==true)
                        {
                            // A failure in the two writes or the read is returned without sending
                            // the command. If no data item definition exists, the parameter is sent as 0.
                            param = new HartParameter(tag.Name, tag.Length, tag.DataType,0);
                            SOLRELIO.Common.StatusCode resultTemp = StatusCode.Good;
                            VariableDefinition def = _Configuration.GetDataItemDefinition(tag.Name);
                            if (def != null)
                            {
                                SOLRELIO.Data.ItemResult modbusResult = null;
                                SOLRELIO.Common.DiagnosticInfo writeDiagnostic = new DiagnosticInfo(0);
                                resultTemp = ((DataSource)this._HartDataSource).Write(
                                    context, 
                                    new SOLRELIO.Data.ItemValue("ModbusOverHartDataType", GetDataTypeValue(def.DataType)), 
                                    out modbusResult, 
                                    out writeDiagnostic);
                                if (StatusCode.IsGood(resultTemp))
                                    resultTemp = ((DataSource)this._HartDataSource).Write(
                                        context, 
                                        new SOLRELIO.Data.ItemValue("ModbusOverHartStartingAddress", def.Value), 
                                        out modbusResult, 
                                        out writeDiagnostic);
                                SOLRELIO.Data.ItemValueResult resultModbus = null;
                                SOLRELIO.Common.DiagnosticInfo readDiagnostic = null;
                                if (StatusCode.IsGood(resultTemp))
                                    resultTemp = ((DataSource)this._HartDataSource).Read(context, new SOLRELIO.Data.Item("ModbusDataValue"), out resultModbus, out readDiagnostic);
                                if (!StatusCode.IsGood(resultTemp) || resultModbus == null)
                                    return resultTemp;
                                param.Value = Convert.ToInt16(resultModbus.Value);
                            }
                        }
                        else
                        {
                            // Request parameters with no fixed, indexed, cached or Modbus source
                            // are sent as 0.
                            param = new HartParameter(tag.Name, tag.Length, tag.DataType, 0);
                        }
                        _Request.Parameters.Add(param);
                    }
                    
                    // The first failed pass's status is kept as the read's status. A failed pass
                    // reports nothing, and the loop still continues.
                    SOLRELIO.Common.StatusCode passResult = ExecuteCommand(context);
                    if (StatusCode.IsGood(result))
                        result = passResult;
                    if (StatusCode.IsGood(passResult))
                    {
                        foreach (HartParameter paramT in _Response.Parameters)
                        {
                            HartParameterTag tag = _Tag.Reply.Find(paramT.Name);
                            SOLRELIO.Data.ItemValueResult itemValue = null;
                            // A grouped reply value is reported under the requested item name that
                            // its index mapped to in this pass.
                            if (!String.IsNullOrEmpty(tag.Group) && groupToTagNameMap.ContainsKey(paramT.Name))
                            {
                                itemValue = new SOLRELIO.Data.ItemValueResult();
                                itemValue.Name = groupToTagNameMap[paramT.Name];
                                itemValue.Value = paramT.Value;
                                itemValue.StatusCode = passResult;
                            }
                            else if(includeUnmappedParams)
                            {
                                itemValue = new SOLRELIO.Data.ItemValueResult();
                                itemValue.Name = paramT.Name;
                                itemValue.Value = paramT.Value;
                                itemValue.StatusCode = passResult;                            
                            }

                            // Only requested names are returned, and the first value found for a
                            // name is kept.
                            if (itemValue != null && itemsToRead.Contains(itemValue.Name) && !values.Contains(itemValue.Name))
                            {
                                values.Add(itemValue);
                            }
                        }                    
                    }
                    
                    includeUnmappedParams = false;

                    // this is the exit test
                    if (paramIndexs.Count == 0 || !indexConsumed)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. values keeps whatever was gathered, and
                // the read is reported BadUnexpectedError.
                _Log.Exception("Exception while reading data", ex);
                result = SOLRELIO.Common.StatusCode.BadUnexpectedError;
            }
            return result;
        }

        /// <summary>
        /// Get the data type from data type string in xml file. The return value will be used to write to the device.
        /// </summary>
        /// <param name="DataType">The data type string</param>
        /// <returns>The integer value that indicates the data type.</returns>
        private int GetDataTypeValue(string DataType)
        {
            // Matching ignores case. Types not listed, such as "byte" or "string", get 2, the same
            // code as the 16-bit types.
            int dataTypeValue = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    dataTypeValue = 2;
                    break;
                case "int32":
                case "uint32":
                    dataTypeValue = 3;
                    break;
                case "float":
                    dataTypeValue = 4;
                    break;
                case "bool":
                    dataTypeValue = 1;
                    break;
            }
            return dataTypeValue;
        }

        /// <summary>
        /// This is not being used.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemsToWrite"></param>
        /// <param name="results"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, 
            SOLRELIO.Data.ItemValueCollection itemsToWrite, 
            out SOLRELIO.Data.ItemResultCollection results, 
            out SOLRELIO.Common.DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This is not being used.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public override SOLRELIO.Common.StatusCode Write(SOLRELIO.Common.OperationContext context, SOLRELIO.Data.ItemValue itemToWrite, out SOLRELIO.Data.ItemResult result, out SOLRELIO.Common.DiagnosticInfo diagnosticInfo)
        {
            throw new NotImplementedException();
        }
    }
}
