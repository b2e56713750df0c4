/*
 * Reads alarm-log items from a HART device. Requested items are grouped by the index stored in
 * their extended-reply tag, and one device request is sent per group. The request's single
 * parameter takes its shape from the first request tag and its value from the group index. After a
 * good reply, each item is decoded from the reply parameter named by its Group: Bool items are
 * read as one bit, and the bit at ACKNOWLEDGE_INDEX is inverted. Both write forms throw.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Common;
 
namespace SOLRELIO.HART
{
    public class AlarmLogHartCommand : HartCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">logger</param>
        public AlarmLogHartCommand(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataSource">IDataSource</param>
        /// <param name="tag">HartCommandDefinition</param>
        /// <param name="logger">ILogger</param>
        public AlarmLogHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            // The reply layout is built once from the Reply tags and reused for every group
            // request, so each Unpack refills the same parameter objects.
            _Response.Parameters = GetReadParameterCollection();

            // Extended request parameters copy the tag's configured Value. Extended reply
            // parameters take only name, length and type.
            _extendedReplyParameter = new HartParameterCollection();
            _extendedRequestParameter = new HartParameterCollection();
            foreach (HartParameterTag param in _Tag.ExtendedReply)
            {
                HartParameter hartParam = new HartParameter(param.Name, param.Length, param.DataType);
                _extendedReplyParameter.Add(hartParam);
            }
            foreach (HartParameterTag param in _Tag.ExtendedRequest)
            {
                HartParameter hartParam = new HartParameter(param.Name, param.Length, param.DataType);
                hartParam.Value = param.Value;
                _extendedRequestParameter.Add(hartParam);
            }
        }
        private HartParameterCollection _extendedReplyParameter;
        private HartParameterCollection _extendedRequestParameter;


        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "OperationContext");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "ItemCollection");

            StatusCode returnValue = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            Dictionary<int, HartParameterTagCollection> groupCollection = new Dictionary<int, HartParameterTagCollection>();
            bool groupFailed = false;

            foreach (Item item in itemsToRead)
            {
                // Every requested item gets a result slot and an empty diagnostic, even when no
                // extended reply tag matches it. Unmatched items keep no value.
                values.Add(new ItemValueResult(new ItemIdentifier(item.Name)));
                diagnosticInfo.Add(new DiagnosticInfo());

                HartParameterTag param = _Tag.ExtendedReply.Find(item.Name);
                if (param != null)
                {
                    // The extended reply tag's Value is the group index sent to the device, so
                    // items with the same index share one transaction. For example, items A and B
                    // with Value "2" and item C with "5" produce two requests: index 2, then index
                    // 5.
                    int index = Convert.ToInt32(param.Value);
                    if (groupCollection.ContainsKey(index) == false)
                    {
                        groupCollection[index] = new HartParameterTagCollection();
                    }
                    groupCollection[index].Add(param);
                }
            }

            foreach(KeyValuePair<int,HartParameterTagCollection> kvp in groupCollection)
            {
                // This needs at least one Request tag. The request list is replaced on each pass
                // so the previous group's index is not sent again.
                HartParameterTag param = _Tag.Request[0];
                _Request.Parameters = new HartParameterCollection();
                _Request.Parameters.Add(new HartParameter(param.Name, param.Length, param.DataType, kvp.Key));
                // returnValue keeps the status of the first group that fails, or otherwise the
                // status of the last group executed.
                StatusCode groupStatus = ExecuteCommand(context);
                if (!groupFailed)
                {
                    returnValue = groupStatus;
                }
                if (!StatusCode.IsGood(groupStatus))
                {
                    groupFailed = true;
                }

                // A failed group leaves its items without values, but later groups still run.
                if (StatusCode.IsGood(groupStatus))
                {
                    foreach (HartParameterTag item in kvp.Value)
                    {
                        // Group names the reply parameter that holds this item's packed field.
                        HartParameter responseParam = _Response.Parameters.Find(item.Group);

                        int val = Convert.ToInt32(responseParam.Value);

                        //get individual bit value
                        if (item.DataType == "Bool")
                        {
                            // The value is masked to its low 16 bits and then to bit Index. For
                            // example, with a reply value of 0x0006, Index 2 gives 0x0004, which
                            // is true. Index 1 (the acknowledge bit) gives 0x0002, which is
                            // reported as false, because a set acknowledge bit reads false.
                            val &= 65535;
                            val &= 1 << item.Index;
                            if (item.Index == ACKNOWLEDGE_INDEX)
                            {
                                values[item.Name].Value = !(val > 0);
                            }
                            else
                            {
                                values[item.Name].Value = !(val == 0);
                            }
                        }
                        else
                        {
                            // Non-Bool items get the whole integer value of the group parameter,
                            // with no masking.
                            values[item.Name].Value = val;
                        }
                    }
                }

            }
            // If no requested item matched an extended reply tag, no group runs and the result
            // stays Bad.
            return returnValue;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Unlike the base class, which returns BadNotSupported, this command throws on writes.
            throw new NotSupportedException();
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This is the bit position whose value is reported inverted in Read.
        /// </summary>
        private int ACKNOWLEDGE_INDEX = 1;
    }
}
