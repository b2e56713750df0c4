/*
 * Reads items from a HART command whose single request parameter is an index chosen before
 * sending. The index value comes from a same-named HartDataSource property, a Modbus-over-HART
 * read, the data source's index cache, a device code read or a configuration value. After
 * ExecuteCommand sends the request, each requested item is filled from the response parameter of
 * its name, or from the response parameter named by its extended-reply tag's Group.
 * GetDataTypeValue maps configured data type names to the numeric codes the Modbus path writes.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.HART
{
    public class SetIndexReadHartCommand: HartCommand
    {
       

        #region Public Constructor
      

        public SetIndexReadHartCommand(ILogger logger) :
            base(logger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetIndexReadHartCommand"/> class.
        /// </summary>
        /// <param name="dataSource">Supporting data source.</param>
        /// <param name="tag">Tag defintion associated with this DCI command definition instance.</param>
        /// <param name="config">The supporting DCI configuration.</param>
        /// <param name="channel">The supporting channel</param>
        /// <param name="logger">Supporting logging mechanism</param>
        public SetIndexReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode result = StatusCode.Good;
            //normally only 1 request parameter
            HartParameterTag htp = _Tag.Request[0];
            // The parameter copies name, length and data type from the first request tag; any
            // further request tags are not sent.
            HartParameter parameter = new HartParameter(htp.Name, htp.Length, htp.DataType);
            System.Reflection.PropertyInfo pi = typeof(HartDataSource).GetProperty(htp.Name);
            // When HartDataSource has a property named like the request tag, its current value is
            // used as is, and none of the lookups in the else branch run, including the cache.
            if (pi != null)
            {
                parameter.Value = pi.GetValue(_HartDataSource, null);
                
            }
            else
            {
                
                HartParameterTag htpRequest = _Tag.Request.Find(parameter.Name);
                // The Modbus path runs only for a request tag flagged UseModbusOverHart that also
                // has a configuration definition; the definition's Value is written as the
                // starting address.
                if (htpRequest != null && htpRequest.UseModbusOverHart) 
                {
                    StatusCode sc = StatusCode.Good;
                    VariableDefinition variableDefinition = this._Configuration.GetDataItemDefinition(htpRequest.Name); 
                    if (variableDefinition != null)
                    {
                        ItemResult writeResult = null;
                        DiagnosticInfo writeDiagnosticInfo = new DiagnosticInfo(0);
                        // The data type and starting address are written before ModbusDataValue is
                        // read. A failed write or read is returned without sending the command.
                        sc = this._HartDataSource.Write(context, new ItemValue("ModbusOverHartDataType", GetDataTypeValue(variableDefinition.DataType)), out writeResult, out writeDiagnosticInfo);
                        if (StatusCode.IsGood(sc))
                        {
                            sc = this._HartDataSource.Write(context, new ItemValue("ModbusOverHartStartingAddress", variableDefinition.Value), out writeResult, out writeDiagnosticInfo);
                        }

                        ItemValueResult ivr = null;
                        DiagnosticInfo di;
                        if (StatusCode.IsGood(sc))
                        {
                            sc = this._HartDataSource.Read(context, new Item("ModbusDataValue"), out ivr, out di);
                        }
                        // An early return here skips ExecuteCommand, so values comes back empty
                        // with the failing status; a Good status that brings back no result also
                        // ends here.
                        if (!StatusCode.IsGood(sc) || ivr == null)
                        {
                            return sc;
                        }
                        // The Modbus value is narrowed to a 16-bit signed integer, and
                        // Convert.ToInt16 throws for values outside -32768 to 32767.
                        parameter.Value = Convert.ToInt16(ivr.Value);
                    }
                }

                // This check runs after the Modbus branch, so for a cacheable tag the cached index
                // value replaces any value just read over Modbus.
                if (htpRequest != null && htpRequest.IsCacheable)
                {
                    parameter.Value =  _HartDataSource.GetIndexItemValue(htpRequest.Name);
                }
                else if (parameter.Name == "PVCode_C54" || parameter.Name == "SVCode_C54" || parameter.Name == "TVCode_C54" || parameter.Name == "FVCode")
                {
                    // Three of the four names map to a device item without the _C54 suffix, so
                    // SVCode_C54 reads SVCode, while FVCode is read under its own name. A failed
                    // read returns before the command is sent.
                    ItemValueResult codeResult = null;
                    DiagnosticInfo codeDiagnostic;
                    StatusCode codeStatus = StatusCode.Good;
                    if (parameter.Name == "PVCode_C54")
                    {
                        codeStatus = this._HartDataSource.Read(context, new Item("PVCode"), out codeResult, out codeDiagnostic);
                    }
                    else if (parameter.Name == "SVCode_C54")
                    {
                        codeStatus = this._HartDataSource.Read(context, new Item("SVCode"), out codeResult, out codeDiagnostic);
                    }
                    else if (parameter.Name == "TVCode_C54")
                    {
                        codeStatus = this._HartDataSource.Read(context, new Item("TVCode"), out codeResult, out codeDiagnostic);
                    }
                    else if (parameter.Name == "FVCode")
                    {
                        codeStatus = this._HartDataSource.Read(context, new Item(parameter.Name), out codeResult, out codeDiagnostic);
                    }
                    if (!StatusCode.IsGood(codeStatus) || codeResult == null)
                    {
                        return codeStatus;
                    }
                    parameter.Value = codeResult.Value;
                }
                else if (parameter.Name == "PVTransmitterCode" || parameter.Name == "ProcessVariableCode")
                {
                    // These two names take their index straight from the configuration
                    // definition's stored Value, with no device traffic.
                    VariableDefinition variableDefinition = this._Configuration.GetDataItemDefinition(parameter.Name);
                    parameter.Value = variableDefinition.Value;
                }
                
            }
            // The request is rebuilt to hold only the chosen parameter, and the response
            // parameters are reset from the read definition before ExecuteCommand fills them.
            _Request.Parameters = new HartParameterCollection();
            _Request.Parameters.Add(parameter);
            _Response.Parameters = GetReadParameterCollection();
            // ExecuteCommand's status is copied onto every returned item and is also the method's
            // return value.
            result = ExecuteCommand(context);
           
            // Items matched neither directly nor through an extended-reply Group are left out, so
            // values can hold fewer entries than itemsToRead.
            foreach(Item item in itemsToRead)      
            {
                ItemValueResult ivr = new ItemValueResult();
                ivr.Name = item.Name;
                HartParameter htReply = _Response.Parameters.Find(item.Name);
                if (htReply != null)
                {
                    ivr.Value = htReply.Value;
                    ivr.StatusCode = result;
                    values.Add(ivr);
                }
                else  //Look in the collection of extended parameters.
                {
                    HartParameterTag htpReply = _Tag.ExtendedReply.Find(item.Name);
                    if (htpReply != null)
                    {
                        // Several extended-reply items can share one Group, and each of them then
                        // receives the whole value of that one response parameter.
                        HartParameter hpReply = _Response.Parameters.Find(htpReply.Group);
                        if (hpReply != null)
                        {
                            ItemValueResult ivrReply = new ItemValueResult();
                            ivrReply.Name = item.Name;
                            ivrReply.Value = hpReply.Value;
                            ivrReply.StatusCode = result;
                            values.Add(ivrReply);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Same mapping as SetIndexHartCommand.GetDataTypeValue: it ignores case and gives 1 for
        /// bool, 2 for int16, uint16 and unknown names, 3 for int32 and uint32, and 4 for float.
        /// </summary>
        private Int32 GetDataTypeValue(string DataType)
        {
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
