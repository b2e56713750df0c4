/*
 * Reads device values over HART in groups of three. Each requested name pulls in the three-entry
 * group around it from the command's extended reply definition, and up to four groups are sent per
 * request. For each batch the shared _Request and _Response parameter lists are rebuilt, the
 * request is packed and run on the channel, the thread polls until the query completes, and the
 * reply is unpacked into _Response. Matching reply values are then copied by name into result
 * entries created up front for every requested item.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    public class ProcessVariableHartCommand : HartCommand
    {
        // HART Command ProcessVariables (Command Code 33) can read a maximum of 4 Slots. 
        const int _MAXITEMCMD33CANREAD = 4;
        HartParameterCollection _Extension = new HartParameterCollection();

        #region Constructors
        public ProcessVariableHartCommand(ILogger logger)
            :base(logger)
        {
        _Log = logger;
        }

        public ProcessVariableHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            :base(dataSource, tag, config, channel, logger)
        {
        }

        #endregion

        #region Public
        #region Read

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            HartParameterCollection desiredItems = new HartParameterCollection();

            //Since I want to know what items are beign requested I read the actuall Process Variable tags
            foreach (Item item in itemsToRead)
            {
                // Every requested name gets a result entry first, including names whose group was
                // already collected.
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(result);

                // A name already collected as part of an earlier group is skipped, so that group
                // is not added twice.
                var foundParam = desiredItems.Find(item.Name);
                if (foundParam != null)
                {
                    continue;
                }
                int id = 0;
                id = _Tag.ExtendedReply.FindIndex(paramTag => item.Name == paramTag.Name);
                // Moves the index back to the group start: a remainder of 1 steps back one, and
                // any other remainder steps back two. For example, indexes 4 and 5 both give 3, so
                // entries 3 to 5 are collected.
                id = (id % 3 == 1) ? id - 1 : id - 2;
                for (int i = id; i < id+3; i++)
                {
                    HartParameterTag paramTag = _Tag.ExtendedReply[i];
                    HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    param.Value = paramTag.Value;
                    desiredItems.Add(param);
                }
            }

            int counter = 0;
            while (counter < desiredItems.Count)
            {
                // Reset per batch so that Pack does not resend the previous batch's parameters.
                _Request.Parameters = new HartParameterCollection();
                _Response.Parameters = new HartParameterCollection();
                int itemCounter = 0;
                while (counter < desiredItems.Count
                            &&
                        itemCounter < _MAXITEMCMD33CANREAD)
                {
                    // The request carries only the first entry of each group, while the reply
                    // expects all three; four groups mean four request parameters and twelve reply
                    // parameters.
                    _Request.Parameters.Add(desiredItems[counter]);

                    _Response.Parameters.Add(desiredItems[counter]);
                    _Response.Parameters.Add(desiredItems[counter + 1]);
                    _Response.Parameters.Add(desiredItems[counter + 2]);

                    counter += 3;
                    itemCounter++;
                }
                byte[] requestBytes = Pack();

                ChannelQuery query = new ChannelQuery();
                query.Context = new OperationContext();
                query.Context.Priority = 1;
                query.Data = requestBytes;
                AsyncQueryResult result = _Channel.ExecuteQuery(query) as AsyncQueryResult;
                // Polls every 50 ms on the calling thread until the channel query completes.
                while (!result.IsCompleted)
                {
                    System.Threading.Thread.Sleep(50);
                }
                // status is replaced on each batch, so the returned value reflects only the last
                // one.
                if (result.Response.Data == null
                        ||
                    !Unpack(result.Response.Data))
                {
                    status = StatusCode.Bad;
                }
                else
                    status = StatusCode.Good;

                foreach (HartParameter parameter in _Response.Parameters)
                {
                    if(values.Contains(parameter.Name))
                    {
                        ItemValueResult itemValue = values[parameter.Name];
                        // Each matching item takes its value from the reply and its status from
                        // the channel response's status code.
                        itemValue.Value = parameter.Value;
                        itemValue.StatusCode = result.Response.StatusCode;
                    }
                }
            }
            return status;
        }
        
        #endregion

        #region private functions

        #endregion
        #endregion
    }
}
