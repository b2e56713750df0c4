/*
 * Runs the command and returns each matching response parameter's value. Boolean values become the
 * integers 0 and 1, and all other values pass through.
 */
using System.Linq;
using NLog;
using Logger = NLog.Logger;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;

namespace SOLRELIO.EthernetIP
{
    internal class ModbusRawReadCommand : EthernetIPModbusCommand
    {
        public ModbusRawReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            status = ExecuteCommand();

            //decode each item from registers or coils.
            foreach (var item in itemsToRead)
            {
                Parameter param = (Parameter)_Response.Find(x => x.Name == item.Name);

                if (param != null)
                {
                    ItemValueResult val = new ItemValueResult();
                    val.Name = param.Name;

                    // A null value leaves val.Value unset, but the result is still added with the
                    // command status.
                    if (param.Value != null)
                    {
                        // The match is on text, so a bool false or true, or a string "False" or
                        // "True", becomes 0 or 1. Any other value, including other casings such as
                        // "true", is returned unchanged.
                        if (param.Value.ToString() == "False" || param.Value.ToString() == "True")
                        {
                            if(param.Value.ToString() == "False")
                            {
                                val.Value = 0;
                            }
                            else
                            {
                                val.Value = 1;
                            }
                        }
                        else
                        {
                            val.Value = param.Value;
                        }
                    }
                    // Every result carries the status of the single command execution.
                    val.StatusCode = status;

                    values.Add(val);
                }
            }

            return status;
        }
    }
}
