/*
 * Writes items through HART commands that address sub-values by an index code, sending one command
 * for each index code among the written items. Items are first grouped by the index code in their
 * extended reply tag's Value, and items known only in the plain reply join the first group. For
 * each group the request parameters are rebuilt, values not being written are read from the data
 * source, the parameters are filled and ExecuteCommand runs. A failing read skips that group's
 * command, and the first failing status becomes the status of every written item.
 */
namespace SOLRELIO.HART
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;


    public class SetWriteHartCommand : HartCommand
    {
        /// <summary>
        /// Name of the request parameter that receives the group's index code instead of a written
        /// or read value.
        /// </summary>
        private readonly string Index_Code_To_Read = "IndexCodeToRead";
        public SetWriteHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public SetWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            this._Log = logger;
        }

        /// <summary>
        /// No argument guards run here, and diagnosticInfo is always returned as null. Items found
        /// in neither ExtendedReply nor Reply still get a result entry but join no group.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {

            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();

            // -1 means no indexed item has been seen yet; otherwise this holds the index code of
            // the first extended reply item.
            int firstIndexCode = -1;
            diagnosticInfo = null;

            foreach (ItemValue value in itemsToWrite)
            {
                ItemResult res = new ItemResult(new ItemIdentifier(value.Name));
                results.Add(res);
            }

            Dictionary<int, HartParameterTagCollection> tagsWithIndex = new Dictionary<int, HartParameterTagCollection>();
            HartParameterTagCollection tagsNotAsocWithIndex = new HartParameterTagCollection();
            ItemValueResult itemValue;
            foreach (ItemValue item in itemsToWrite)
            {
                itemValue = new ItemValueResult();
                itemValue.Name = item.Name;

                var tag = _Tag.ExtendedReply.Find(item.Name);

                if (tag == null)
                {
                    var tag2 = _Tag.Reply.Find(item.Name);
                    if (tag2 != null)
                    {
                        tagsNotAsocWithIndex.Add(tag2);
                    }
                    continue;
                }

                // A null or non-numeric tag Value leaves the index code at 0, so all such items
                // share group 0.
                int IndexCode = 0;
                if (tag.Value != null)
                {
                    int.TryParse(tag.Value.ToString(), out IndexCode);
                }
                if (!tagsWithIndex.ContainsKey(IndexCode))
                {
                    tagsWithIndex[IndexCode] = new HartParameterTagCollection();

                    if (firstIndexCode == -1)
                        firstIndexCode = IndexCode;
                }
                tagsWithIndex[IndexCode].Add(tag);
            }

            // Plain reply items join the first indexed group. For example, if item A has extended
            // reply Value "3" and item B is only in Reply, group 3 holds both A and B. With no
            // indexed items, the plain reply items form group 0 on their own.
            if (tagsNotAsocWithIndex.Count > 0)
            {
                if (firstIndexCode == -1)
                {
                    tagsWithIndex[0] = tagsNotAsocWithIndex;
                }
                else
                {
                    foreach (HartParameterTag tag in tagsNotAsocWithIndex)
                    {
                        tagsWithIndex[firstIndexCode].Add(tag);
                    }
                }
            }

            Dictionary<string, string> PrecachedNames = new Dictionary<string, string>();
            Dictionary<string, string> PrecachedNamesToRead = new Dictionary<string, string>();

            ItemCollection itemsToRead = new ItemCollection();
            // Each index code gets its own command. The first failing status is returned, or
            // Good when every command succeeds.
            foreach (var IndexCodeToRead in tagsWithIndex.Keys)
            {
                bool needSetIndexFirst = false;
                string groupName = string.Empty;

                PrecachedNames.Clear();
                PrecachedNamesToRead.Clear();
                itemsToRead.Clear();
                // Each group's request starts again from GetWriteParameterCollection. The name
                // maps and the read list are cleared just above, so nothing from the previous
                // group is used.
                _Request.Parameters = this.GetWriteParameterCollection();

                foreach (HartParameterTag paramTag in _Tag.ExtendedRequest)
                {
                    // Only extended request tags whose Value parses to this group's index code,
                    // and whose name is among the group's tags, are mapped. The same rule applies
                    // as above: a null or non-numeric Value counts as 0.
                    int paramTagIndexCode = 0;
                    if (paramTag.Value != null)
                    {
                        int.TryParse(paramTag.Value.ToString(), out paramTagIndexCode);
                    }
                    if (IndexCodeToRead == paramTagIndexCode)
                    {
                        var tags = tagsWithIndex[IndexCodeToRead];
                        var tag = tags.Where(p => p.Name == paramTag.Name).FirstOrDefault();
                        if (tag == null)
                        {
                            continue;
                        }

                        // PrecachedNames maps a request parameter (the tag's Group) to the written
                        // tag name used to fill it. Dictionary.Add throws an ArgumentException if
                        // two matching tags share a Group, or share a Name in the second map.
                        PrecachedNames.Add(paramTag.Group, paramTag.Name);
                        PrecachedNamesToRead.Add(paramTag.Name, paramTag.Group);


                        // When the group collection's Contains reports the name absent, the value
                        // is read from the device and needSetIndexFirst is set. Otherwise the name
                        // is kept as groupName.
                        if (!tagsWithIndex[IndexCodeToRead].Contains(paramTag.Name))
                        {
                            // read from the device
                            itemsToRead.Add(new Item(paramTag.Name));
                            needSetIndexFirst = true;

                        }
                        else
                        {
                            groupName = paramTag.Name;
                        }
                    }
                }

                // Request parameters without a mapping are read from the data source, so the
                // command is sent with their current values.
                foreach (HartParameterTag paramTag in _Tag.Request)
                {
                    if (!PrecachedNames.ContainsKey(paramTag.Name))
                    {
                        itemsToRead.Add(new Item(paramTag.Name));
                    }
                }

                ItemValueResultCollection valueCollection = null;
                StatusCode readResult = StatusCode.Good;
                if (itemsToRead.Count > 0)
                {
                    DiagnosticInfoCollection diagnosticInfoCollection = null;

                    // The group name is added to the read only when no mapped value is being read.
                    if (!needSetIndexFirst && !string.IsNullOrEmpty(groupName))
                        itemsToRead.Add(new Item(groupName));

                    // This read uses a new OperationContext, not the caller's context.
                    readResult = _HartDataSource.Read(new OperationContext(), itemsToRead, out valueCollection, out diagnosticInfoCollection);
                }

                // Each parameter is filled in this order: the current index for
                // IndexCodeToRead, then the written value, then the read value, then 0. A
                // group parameter looks up its mapped tag, so if "G" maps to "S5", parameter
                // "G" takes the written value of "S5". If the read fails, the command for this
                // group is not sent.
                if (!StatusCode.IsGood(readResult.Code))
                {
                    // Only the first failure is kept; later groups still run but cannot change the
                    // status.
                    if (StatusCode.IsGood(result.Code))
                        result = readResult;
                    continue;
                }

                foreach (HartParameter parameter in _Request.Parameters)
                {
                    string name = parameter.Name;
                    if (PrecachedNames.ContainsKey(name))
                        name = PrecachedNames[name];

                    if (name == Index_Code_To_Read)
                    {
                        // For group 3, this parameter is set to 3.
                        parameter.Value = IndexCodeToRead;
                    }
                    else if (itemsToWrite.Contains(name))
                    {
                        parameter.Value = itemsToWrite[name].Value;
                    }
                    else if (valueCollection != null && valueCollection.Contains(name))
                    {
                        parameter.Value = valueCollection[name].Value;
                    }
                    else
                    {
                        parameter.Value = 0;
                    }
                }

                // The response collection is rebuilt before each command.
                _Response.Parameters = this.GetReadParameterCollection();

                StatusCode commandResult = ExecuteCommand(context);
                // As with reads, a command status is kept only while no earlier failure has been
                // recorded.
                if (StatusCode.IsGood(result.Code))
                    result = commandResult;
            }

            // Every written item gets the same status, the first failure of any group or Good.
            foreach (ItemResult res in results)
                res.StatusCode = result;
            return result;
        }
    }
}
