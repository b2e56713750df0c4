/*
 * Reads named items out of a single command reply, treating some of them as bit fields. Read
 * creates one result per requested item and runs one exchange through ExecuteCommand, which fills
 * the response parameters. It then resolves each result by name. A parameter with a Group takes
 * one bit of its group parameter's value, at its Position: a Bool type becomes true or false, and
 * any other type keeps the isolated bit at its place value. Ungrouped parameters are copied as
 * they are. Both write forms throw NotSupportedException.
 */
using System;

using NLog;
using Logger = NLog.Logger;

using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.EthernetIP
{
    public class BitIndexReadCommand : EthernetIPCommand
    {
        public BitIndexReadCommand(
            IDataSource dataSource,
            EthernetIPCommandDefinition tag,
            EthernetIPConfiguration config,
            IChannel channel,
            Logger logger )
            : base(dataSource, tag, config, channel, logger )
        {
            // The response collection is loaded from configuration once per instance. Unpack
            // writes into these parameters and Read reads them back, so their values persist
            // between calls.
            _Response = GetResponseParameterCollection();
        }

        public override StatusCode Read(
           OperationContext context,
           ItemCollection itemsToRead,
           out ItemValueResultCollection values,
           out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            foreach (Item item in itemsToRead)
            {
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(result);
            }

            // One exchange serves every requested item, and its status is stamped on each result.
            // A failed exchange does not run Unpack, so results then carry whatever the response
            // parameters last held, together with the failure status.
            statusCode = ExecuteCommand();

            foreach (ItemValueResult result in values)
            {
                if (itemsToRead.Contains(result.Name))
                {
                    IParameter param = _Response.Find(delegate(IParameter x)
                    {
                        return x.Name == result.Name;
                    });

                    if (param.Group != null)
                    {
                        // The group parameter holds the whole word. Unpack fills only ungrouped
                        // parameters, so grouped members get their values only here.
                        long group = Convert.ToInt32((_Response.Find(delegate(IParameter x)
                        {
                            return x.Name == param.Group;
                        }) as Parameter).Value);

                        // Keeps the low 32 bits of the sign-extended group value, so an Int32 of
                        // -1 becomes 0xFFFFFFFF before the bit is isolated.
                        group = 4294967295 & group;
                        // For example, a group value of 0x0A with Position 1 gives 0x0A & 2 = 2,
                        // and with Position 2 gives 0x0A & 4 = 0.
                        group = group & (1 << param.Position);

                        if (param.DataType == "Bool")
                        {
                            // Any set bit maps to true, so in the example above Position 1 reads
                            // true and Position 2 reads false.
                            param.Value = (group != 0) ? true : false;
                            result.Value = param.Value;
                            result.StatusCode = statusCode;
                        }
                        else
                        {
                            // Non-Bool members keep the bit at its place value, so a set bit at
                            // Position 2 reads as 4, not 1.
                            param.Value = group;
                            result.Value = param.Value;
                            result.StatusCode = statusCode;
                        }
                    }
                    else
                    {
                        result.Value = param.Value;
                        result.StatusCode = statusCode;
                    }
                }
            }            

            return statusCode;
        }


        public override StatusCode Write(
            OperationContext context,
            ItemValueCollection itemsToWrite,
            out ItemResultCollection results,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            // Only reading is served by this command.
            throw new NotSupportedException();
        }

        public override StatusCode Write(
            OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException();
        }
    }
}
