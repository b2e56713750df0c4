/*
 * Runs the command, then turns the raw response value of each requested item that matches a
 * response parameter into dotted IPv4 text.
 */
using System.Linq;
using NLog;
using Logger = NLog.Logger;
using System.Net;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;

namespace SOLRELIO.EthernetIP
{
    internal class ModbusIPAddressReadCommand : EthernetIPModbusCommand
    {
        public ModbusIPAddressReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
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

                    if (param.Value == null)
                    {
                        // This ends the whole loop, not just this item, so any later requested
                        // items are left out of the result.
                        break;
                    }

                    byte[] buf = param.Value as byte[];
                    byte[] bufNew = new byte[4] {buf[1],buf[3],buf[5],buf[7] };

                    val.Value = new IPAddress(bufNew).ToString();
                    // Each address carries the status of the single command execution.
                    val.StatusCode = status;

                    values.Add(val);
                }
            }

            return status;
        }
    }
}
