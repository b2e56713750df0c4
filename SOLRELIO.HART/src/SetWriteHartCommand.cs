/*
 * Writes a set of items by grouping them on a code and sending one HART command per group. An item
 * found among the extended reply tags takes its group code from that tag's Value. An item found
 * only among the reply tags joins the first group created, or group 0 when there is none. For each
 * group, the extended request tags with that code map request parameter names (Group) to item
 * names, and any request values still needed are read through the HART data source. The request
 * parameters are then filled and the command is executed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    ///<summary>写命令,只用于DPI603</summary>
    public class SetWriteHartCommand : HartCommand
    {
        /// <summary>
        /// Parameter name that receives the current group code instead of a written or read value.
        /// </summary>
        private readonly String Index_Code_To_Read = "IndexCodeToRead";

        public SetWriteHartCommand(ILogger logger)
            : base(logger)
        {
        }

        public SetWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
        }

        #region ICommand<ItemValueCollection,ItemResultCollection> 成员

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            int lastCode = -1;
            diagnosticInfo = null;

            foreach (ItemValue item in itemsToWrite)
            {
                // 设置结果集
                ItemResult itemResult = new ItemResult(new ItemIdentifier(item.Name));
                results.Add(itemResult);
            }

            // 将报警指示集合按照参数化设置点编码分组
            Dictionary<int, HartParameterTagCollection> dict = new Dictionary<int, HartParameterTagCollection>();
            HartParameterTagCollection ungroupedParams = new HartParameterTagCollection();

            //优先处理不带设置点的报警指示
            foreach (ItemValue item in itemsToWrite)
            {
                ItemValueResult itemResult = new ItemValueResult();
                itemResult.Name = item.Name;

                // The plain reply tags are searched only when the item is absent from the extended
                // reply.
                HartParameterTag tag = _Tag.ExtendedReply.Find(item.Name);

                if (tag == null)
                {
                    HartParameterTag paramTag = _Tag.Reply.Find(item.Name);
                    if (paramTag != null)
                    {
                        ungroupedParams.Add(paramTag);
                        continue;
                    }
                }

                int key = 0;
                // A null or non-numeric Value leaves key at 0, because TryParse writes 0 on
                // failure, so such items share group 0.
                if (tag.Value != null)
                {
                    Int32.TryParse(tag.Value.ToString(), out key);
                }

                if (!dict.ContainsKey(key))
                {
                    dict[key] = new HartParameterTagCollection();
                    // lastCode records the first group code created and is not changed afterwards;
                    // items with codes 2 then 5 give lastCode 2.
                    if (lastCode == -1) lastCode = key;
                }

                dict[key].Add(tag);
            }

            // With items A (code 2), B (code 5) and C (reply only), the groups become 2: A, C and
            // 5: B; if there were only C, it alone would form group 0.
            if (ungroupedParams.Count > 0)
            {
                if (lastCode == -1)
                {
                    dict[0] = ungroupedParams;
                }
                else
                {
                    foreach (HartParameterTag tag in ungroupedParams)
                    {
                        dict[lastCode].Add(tag);
                    }
                }
            }

            // 更新需要的值
            Dictionary<String, String> reqDict = new Dictionary<string, string>();
            Dictionary<String, String> apDict = new Dictionary<string, string>();
            ItemCollection itemsToRead = new ItemCollection();
            // result keeps the first failing status, or Good when every group succeeds.
            foreach (int errorCode in dict.Keys)
            {
                // isItemPre marks that an extended tag of this group was queued for reading;
                // prefixItem holds the last matching one that was not.
                bool isItemPre = false;
                String prefixItem = string.Empty;

                reqDict.Clear();
                apDict.Clear();
                itemsToRead.Clear();

                // The request parameters are reassigned for every group before values are filled
                // in below.
                _Request.Parameters = GetWriteParameterCollection();

                //构造前导字符
                foreach (HartParameterTag paramTag in _Tag.ExtendedRequest)
                {
                    int epCode = 0;
                    if (paramTag.Value != null)
                    {
                        int.TryParse(paramTag.Value.ToString(), out epCode);
                    }

                    // Only extended request tags whose Value parses to this group's code take
                    // part; a missing or non-numeric Value counts as code 0.
                    if (errorCode != epCode)
                        continue;

                    HartParameterTagCollection collection = dict[errorCode];
                    var paramTags = (from tag in collection where tag.Name == paramTag.Name select tag).FirstOrDefault();

                    if (paramTags == null)
                    {
                        continue;
                    }

                    // Dictionary.Add throws on a repeated key, so the matching extended tags of
                    // one group need distinct Group and Name values.
                    reqDict.Add(paramTag.Group, paramTag.Name);
                    apDict.Add(paramTag.Name, paramTag.Group);

                    // When the group's Contains check does not find this name, the item is queued
                    // for reading and flagged. Otherwise it becomes the prefix item, overwriting
                    // any earlier one.
                    if (!dict[errorCode].Contains(paramTag.Name))
                    {
                        itemsToRead.Add(new Item(paramTag.Name));
                        isItemPre = true;
                        continue;
                    }

                    prefixItem = paramTag.Name;
                }

                //筛选需读项
                foreach (var reqTag in _Tag.Request)
                {
                    // Every request parameter that is not a Group key is read, even one the caller
                    // also writes, though the fill below prefers the written value.
                    if (!reqDict.ContainsKey(reqTag.Name))
                    {
                        itemsToRead.Add(new Item(reqTag.Name));
                    }
                }

                ItemValueResultCollection resultCollection = null;
                DiagnosticInfoCollection diagCollection = null;
                StatusCode code = StatusCode.Good;

                if (itemsToRead.Count > 0)
                {
                    // The prefix item is appended only when a read is already needed and no
                    // extended tag was queued, so it never causes a read by itself.
                    if (!isItemPre && !string.IsNullOrEmpty(prefixItem))
                    {
                        itemsToRead.Add(new Item(prefixItem));
                    }

                    code = _HartDataSource.Read(new OperationContext(), itemsToRead, out resultCollection, out diagCollection);
                }

                // code stays Good when nothing had to be read; resultCollection is then null and
                // the fill below uses written values or 0.
                if (!StatusCode.IsGood(code.Code))
                {
                    if (StatusCode.IsGood(result.Code))
                        result = code;
                    continue;
                }

                // Each parameter is filled in this order. IndexCodeToRead gets the group
                // code. Otherwise it takes the written value, looked up through the
                // Group-to-Name map, then the value read, and else 0. This happens only
                // when the read, if one is needed, is good.
                foreach (HartParameter param in _Request.Parameters)
                {
                    string name = param.Name;
                    if (reqDict.ContainsKey(name))
                    {
                        name = reqDict[name];
                    }

                    if (name == Index_Code_To_Read)
                    {
                        param.Value = errorCode;
                    }
                    else if (itemsToWrite.Contains(name))
                    {
                        param.Value = itemsToWrite[name].Value;
                    }
                    else if (resultCollection != null && resultCollection.Contains(name))
                    {
                        param.Value = resultCollection[name].Value;
                    }
                    else
                    {
                        param.Value = 0;
                    }
                }

                // The command's status replaces result only while no earlier group has failed.
                _Response.Parameters = GetReadParameterCollection();
                StatusCode commandResult = ExecuteCommand(context);
                if (StatusCode.IsGood(result.Code))
                    result = commandResult;
            }
            // Every written item gets the same status, the first failure of any group or Good.
            foreach (ItemResult itemResult in results)
                itemResult.StatusCode = result;
            return result;
        }

        #endregion
    }
}
