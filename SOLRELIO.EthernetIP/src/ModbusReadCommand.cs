/*
 * Plain read: runs the command once, then returns the current value of each requested item that
 * names a response parameter, with the command status attached.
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
    public class ModbusReadCommand : EthernetIPModbusCommand
    {
        public ModbusReadCommand(IDataSource dataSource, ModbusCommandDefinition tag, EthernetIPConfiguration config, IChannel channel, Logger logger)
            : base(dataSource, tag, config, channel, logger)
        { }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            // The status is taken as is and not checked, so values are returned even when the
            // command fails. Whatever the parameters hold at that point is copied.
            status = ExecuteCommand();

            //decode each item from registers or coils.
            foreach (var item in itemsToRead)
            {
                // Requested names with no matching parameter are skipped without notice, so the
                // result can hold fewer items than were asked for, or none.
                Parameter param = (Parameter)_Response.Find(x => x.Name == item.Name);

                if (param != null)
                {
                    ItemValueResult val = new ItemValueResult();
                    val.Name = param.Name;
                    val.Value = param.Value;
                    val.StatusCode = status;

                    values.Add(val);
                }
            }

            return status;
        }
    }
}
