/*
 * Derives one text device state from an alert-summary bit field instead of from this command's own
 * response bytes. It reads the item named "NE107AlertSummary" through the shared data source.
 * Then, for each requested item that matches a response parameter, it ranks the set bits and emits
 * one label. Items with no matching parameter get no result, and nothing is produced when the
 * summary read returns no result.
 */
using System;
using NLog;
using Logger = NLog.Logger;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;

namespace SOLRELIO.EthernetIP
{
    public class DeviceStatusReadCommand : EthernetIPModbusCommand
    {
        public DeviceStatusReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            ItemValueResult alertSummaryResult = null;
            DiagnosticInfo alertSummaryDiagnosticInfo = null;
            diagnosticInfo = null;

            // The status this call returns becomes every output value's StatusCode and is also the
            // method's return value.
            status = _EthernetIPDataSource.Read(context, new Item("NE107AlertSummary"), out alertSummaryResult, out alertSummaryDiagnosticInfo); //get alert summary value

            if (alertSummaryResult != null)
            {       
                foreach (var item in itemsToRead)
                {
                    Parameter param = (Parameter)_Response.Find(x => x.Name == item.Name);

                    if (param != null)
                    {
                        ItemValueResult val = new ItemValueResult();
                        val.Name = param.Name;

                        // The conversion runs inside the loop, so every matching item decodes the
                        // same summary value.
                        int alertSum = Convert.ToInt16(alertSummaryResult.Value);

                        // The checks run in priority order and the first match wins. For example,
                        // a summary of 12 (bits 2 and 3 set) yields "FunctionCheck". A summary of
                        // 0, or one using only bits above 4 (such as 32), yields "Good".
                        if( ((alertSum & 1) == 1) || ((alertSum & 2) == 2) || ((alertSum & 3) == 3) ) //Equipment/Sensor Failure
                        {
                            val.Value = "Failed";
                        }
                        else if ((alertSum & 4) == 4) //Function Check
                        {
                            val.Value = "FunctionCheck";
                        }
                        else if ((alertSum & 8) == 8) //Out of Specification
                        {
                            val.Value = "OutofSpecification";
                        }
                        else if ((alertSum & 16) == 16) //Maintenance
                        {
                            val.Value = "Maintanance";
                        }
                        else
                        {
                            val.Value = "Good";
                        }

                        val.StatusCode = status;

                        values.Add(val);
                    }
                }
            }

            return status;
        }
    }
}
