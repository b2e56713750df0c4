/*
 * Reads grouped device values over HART. Each requested name pulls in its whole group of five
 * entries from the command's extended reply definition, and groups are sent in batches of at most
 * four per request. For each batch the shared _Request and _Response parameter lists are rebuilt,
 * the request is packed and run on the channel, the thread polls until the query completes, and
 * the reply is unpacked into _Response. Reply values are then copied by name into result entries
 * created up front. One-byte values at every fifth reply position are reduced to their top two
 * bits.
 */
using System;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    public class PVStatusHartCommand : HartCommand
    {
        // HART Command ProcessVariables (Command Code 33) can read a maximum of 4 Slots. 
        const int _MAXITEMCMD33CANREAD = 4;
        HartParameterCollection _Extension = new HartParameterCollection();

        #region Constructors
        public PVStatusHartCommand(ILogger logger)
            : base(logger)
        {
        _Log = logger;
        }

        public PVStatusHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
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
                // A result entry is added for every requested name before any lookup, so each name
                // has an entry even when its group was already collected.
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(result);

                // A name already collected as a member of an earlier group is skipped, so the same
                // group of five is not added twice.
                var foundParam = desiredItems.Find(item.Name);
                if (foundParam != null)
                {
                    continue;
                }
                int id = 0;
                id = _Tag.ExtendedReply.FindIndex(paramTag => item.Name == paramTag.Name);
                // Rounds the index down to the start of its group of five; for example, index 7
                // gives start 5, and entries 5 to 9 are collected.
                int start_address = (id / 5) * 5;
                for (int i = start_address; i < start_address+5; i++)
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
                // Fresh lists per batch, so that parameters of the previous batch are not packed
                // or matched again.
                _Request.Parameters = new HartParameterCollection();
                _Response.Parameters = new HartParameterCollection();
                int itemCounter = 0;
                //Add Device Status at position 0
                HartParameterTag paramTag = new HartParameterTag();
                paramTag.Name = "DevStatus";
                paramTag.DataType = "Byte";
                paramTag.Length = 1;
                // DevStatus takes reply position 0, so group k of this batch occupies reply
                // positions 5k+1 to 5k+5.
                HartParameter param = new HartParameter(paramTag);
                _Response.Parameters.Add(param);
                while (counter < desiredItems.Count
                            &&
                        itemCounter < _MAXITEMCMD33CANREAD)
                {
                    // Only the first entry of each group goes into the request, while all five are
                    // expected in the reply; a batch of four groups sends 4 parameters and expects
                    // 21 including DevStatus.
                    _Request.Parameters.Add(desiredItems[counter]);
                    _Response.Parameters.Add(desiredItems[counter]);
                    _Response.Parameters.Add(desiredItems[counter + 1]);
                    _Response.Parameters.Add(desiredItems[counter + 2]);
                    _Response.Parameters.Add(desiredItems[counter + 3]);
                    _Response.Parameters.Add(desiredItems[counter + 4]);
                    
                    counter += 5;
                    itemCounter++;
                }
                byte[] requestBytes = Pack();

                ChannelQuery query = new ChannelQuery();
                query.Context = new OperationContext();
                query.Context.Priority = 1;
                query.Data = requestBytes;
                AsyncQueryResult result = _Channel.ExecuteQuery(query) as AsyncQueryResult;
                // Blocks the calling thread, polling every 50 ms, until the channel marks the
                // query completed.
                while (!result.IsCompleted)
                {
                    System.Threading.Thread.Sleep(50);
                }
                // status is overwritten on each batch, so the returned code reflects only the last
                // batch sent.
                if (result.Response.Data == null
                        ||
                    !Unpack(result.Response.Data))
                {
                    status = StatusCode.Bad;
                }
                else
                    status = StatusCode.Good;

                // cnt is the position in _Response.Parameters, with DevStatus counted at 0.
                int cnt = 0;
                foreach (HartParameter parameter in _Response.Parameters)
                {
                    // Only requested names receive values; other group members and DevStatus are
                    // not reported unless they were requested.
                    if (values.Contains(parameter.Name))
                    {
                        ItemValueResult itemValue = values[parameter.Name];
                        // At positions 0, 5, 10 and so on, a one-byte value keeps only bits 6 and
                        // 7: 0xC5 (197) masked with 192 gives 192, and shifting right by 6 gives
                        // 3, so the result is always 0 to 3.
                        if (cnt % 5 == 0 && _Response.Parameters[cnt].Length == 1)
                        {
                            int tempint = Convert.ToInt32(parameter.Value);
                            tempint = (192 & tempint);
                            tempint = tempint >> 6;
                            itemValue.Value = tempint;
                            // Each item takes the status code of the channel response, not the
                            // local status derived from Unpack.
                            itemValue.StatusCode = result.Response.StatusCode;
                        }
                        else
                        {
                            itemValue.Value = parameter.Value;
                            itemValue.StatusCode = result.Response.StatusCode;
                        }
                           
                    }
                    cnt++;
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
