/*
 * Writes a HART command whose request can carry both whole parameters and single flags packed into
 * reply group words. Write first merges each flag item into its group: the group's current value
 * is read once from the data source, then each flag sets or clears its bit, and the running value
 * is kept per group name. It then builds the request from the Request tags. Values come from fixed
 * settings, written items, merged group values or, for the rest, one batch read from the data
 * source. It prepares empty reply parameters and runs the command. The single-item Write wraps the
 * collection form.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Common;

namespace SOLRELIO.HART
{
    public class EventStatusWriteHartCommand : HartCommand
    {
        private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";

        public EventStatusWriteHartCommand(ILogger logger) : base(logger)
        {

        }

        public EventStatusWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            // validate arguments.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statusCode = StatusCode.Good;

            resultCollection = new ItemResultCollection();

            // The dictionary is keyed by the Reply tag name of each group. The merged value is
            // used later for the Request tag with the same name, so a group only reaches the
            // request when a Request tag shares its name.
            Dictionary<string, object> extendedReplyData = new Dictionary<string, object>();
            // initialize output parameters.
            diagnosticInfo = null;

            // Initialize the ItemResultCollection for input.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult itemResul = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(itemResul);

                // An item whose name is not an ExtendedReply tag, or whose group has no Reply tag,
                // gets a result but no merge here; it can still be sent as a whole request
                // parameter below.
                HartParameterTag tagExtended = _Tag.ExtendedReply.Find(item.Name);

                if(tagExtended != null)
                {
                    HartParameterTag tagReply = _Tag.Reply.Find(tagExtended.Group);
                    if (tagReply != null)
                    {
                        if (!extendedReplyData.ContainsKey(tagReply.Name))
                        {
                            ItemValueResultCollection values = null;
                            DiagnosticInfoCollection diagnosticInfos = null;
                            ItemCollection temp = new ItemCollection();
                            temp.Add(new Item(tagReply.Name));
                            statusCode = _HartDataSource.Read(context, temp, out values, out diagnosticInfos);
                            // A failed read ends the write with its status, as the read of the
                            // other parameters below does. On a missing value no entry is made, and
                            // the next flag of the same group tries the read again.
                            if (StatusCode.IsGood(statusCode))
                            {
                                if (values.Contains(tagReply.Name))
                                {
                                    // Example: with the group read as 0x0005, a flag at Index 1
                                    // with value 1 stores 0x0007. A later flag at Index 0 with
                                    // value 0 in the same call turns the stored value into 0x0006
                                    // in the branch below.
                                    int bitPos = (1 << tagExtended.Index);
                                    // Any nonzero value sets the bit; only zero clears it.
                                    if(Convert.ToInt16(item.Value) == 0)
                                    {
                                        extendedReplyData.Add(tagReply.Name, Convert.ToInt32(values[tagReply.Name].Value)  & ~bitPos);
                                    }
                                    else
                                    {
                                        extendedReplyData.Add(tagReply.Name, Convert.ToInt32(values[tagReply.Name].Value) | bitPos);
                                    }
                                }
                            }
                            else
                            {
                                diagnosticInfo = diagnosticInfos;
                                return statusCode;
                            }
                        }
                        else
                        {
                            // Later flags of an already read group change the stored value instead
                            // of reading again, so several flags in one write combine.
                            int bitPos = (1 << tagExtended.Index);
                            if (Convert.ToInt16(item.Value) == 0)
                            {
                                extendedReplyData[tagReply.Name] = Convert.ToInt32(extendedReplyData[tagReply.Name]) & ~bitPos;
                            }
                            else
                            {
                                extendedReplyData[tagReply.Name] = Convert.ToInt32(extendedReplyData[tagReply.Name])  | bitPos;
                            }
                        }
                    }
                }

            }

            // Both collections are rebuilt on every call, so nothing from an earlier write is sent
            // again.
            _Request.Parameters = new HartParameterCollection();
            _Response.Parameters = new HartParameterCollection();
            ItemCollection itemsForReading = new ItemCollection();
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                // The transaction command number and any tag with a configured Value are sent with
                // that value; a written item of the same name does not replace it.
                if (paramTag.Name == TRANSACTION_COMMAND_NUMBER_PARAM || paramTag.Value != null)
                {
                    HartParameter hartParameterTransaction = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                    _Request.Parameters.Add(hartParameterTransaction);
                    continue;
                }
                HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                ItemValue itemValue = null;
                // A written item with the request's name takes precedence over a merged group
                // value.
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    itemValue = itemsToWrite[paramTag.Name];
                    hartParameter.Value = itemValue.Value;
                }
                else
                {
                    Item item = new Item(new ItemIdentifier(paramTag.Name));

                    // A name with neither a written item nor a merged group value is queued once
                    // for reading from the data source.
                    if(!extendedReplyData.ContainsKey(paramTag.Name) && !itemsForReading.Contains(item))
                    {
                        itemsForReading.Add(item);
                    }
                    else
                    {
                        hartParameter.Value = extendedReplyData[paramTag.Name];
                    }
                }

                _Request.Parameters.Add(hartParameter);
            }

            if (itemsForReading.Count > 0)
            {
                ItemValueResultCollection values = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                // All missing values come from this one read, and each request parameter whose
                // name is in the answer is overwritten. A failed read returns its status and
                // diagnostics without sending the command.
                statusCode = _HartDataSource.Read(context, itemsForReading, out values, out diagnosticInfos);
                if (StatusCode.IsGood(statusCode))
                {
                    foreach (HartParameter parameter in _Request.Parameters)
                    {
                        if (values.Contains(parameter.Name))
                        {
                            parameter.Value = values[parameter.Name].Value;
                        }
                    }
                }
                else
                {
                    diagnosticInfo = diagnosticInfos;
                    return statusCode;
                }
            }

            // Reply parameters are created without values, one per Reply tag, before the command
            // runs.
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter hartParameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(hartParameter);
            }

            // When the command runs, ExecuteCommand's result is the status returned.
            statusCode = ExecuteCommand(context);

            return statusCode;
        }

        /// <summary>
        /// Wraps the single item in a collection and delegates, returning the inner write's
        /// status together with its first result and diagnostic when present.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection value = new ItemValueCollection();
            value.Add(itemToWrite);
            StatusCode statusCode = StatusCode.Good;
            // If the inner write yields no entries, the caller gets these new, empty objects
            // rather than null.
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection collectionresult = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            statusCode = Write(context, value, out collectionresult, out diagnosticInfoCollection);
            if (collectionresult != null && collectionresult.Count > 0)
            {
                result = collectionresult[0];
            }
            if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > 0)
            {
                diagnosticInfo = diagnosticInfoCollection[0];
            }
            return statusCode;
        }
    }
}
