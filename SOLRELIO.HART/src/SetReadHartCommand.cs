/*
 * Reads reply items from a HART command that takes an index code in its request, grouping the
 * requested items so each distinct index is sent once. Extended-reply items carry their own index,
 * taken from the tag's configured value or the data source's index cache. Plain reply items join
 * the first index group seen, or group 0 when there is none. For each group the request holds one
 * parameter shaped by the IndexCodeToRead reply tag and set to the index. After ExecuteCommand,
 * the group's items are filled from the response parameter named by their Group, or by their own
 * name when Group is empty.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;

namespace SOLRELIO.HART
{
    public class SetReadHartCommand: HartCommand
    {
        /// <summary>
        /// Name of the reply tag whose name, length and data type define the index parameter placed
        /// in every request.
        /// </summary>
        readonly string Index_Code_To_Read = "IndexCodeToRead";
        #region Public Constructor

        public SetReadHartCommand(ILogger logger):
            base(logger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetReadHartCommand"/> class.
        /// </summary>
        /// <param name="dataSource">Supporting data source.</param>
        /// <param name="tag">Tag defintion associated with this DCI command definition instance.</param>
        /// <param name="config">The supporting DCI configuration.</param>
        /// <param name="channel">The supporting channel</param>
        /// <param name="logger">Supporting logging mechanism</param>
        public SetReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }
        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,
                                        out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;
            Int32 defaultIndex = -1;
            HartParameterTagCollection unsupportedTags = new HartParameterTagCollection();
            // Any exception stops the remaining groups and is logged, and Bad is returned. Values
            // filled in up to that point are still returned.
            try
            {
                Dictionary<Int32, HartParameterTagCollection> indexTagGroups = new Dictionary<Int32, HartParameterTagCollection>();
                foreach (Item item in itemsToRead)
                {
                    // A placeholder result is added for every requested item up front, so values
                    // follows input order and has entries even for items that no response fills.
                    ItemValueResult itemValueResult = new ItemValueResult();
                    itemValueResult.Name = item.Name;
                    values.Add(itemValueResult);
                    HartParameterTag parameter = _Tag.ExtendedReply.Find(item.Name);
                    if (parameter != null)
                    {
                        // Int32.TryParse leaves indexValue at 0 when the configured value is not a
                        // number, and a tag with no value that is not cacheable also lands in
                        // index 0.
                        int indexValue = 0;
                        if (parameter.Value != null)
                        {
                            Int32.TryParse(parameter.Value.ToString(), out indexValue);
                        }
                        else if (parameter.IsCacheable)
                        {
                            indexValue = Convert.ToInt32(_HartDataSource.GetIndexItemValue(parameter.Name));
                        }
                        if (!indexTagGroups.ContainsKey(indexValue))
                        {
                            HartParameterTagCollection hpt = new HartParameterTagCollection();
                            hpt.Add(parameter);
                            indexTagGroups[indexValue] = hpt;
                            // The first index that opens a group becomes the default; -1 means no
                            // extended item has been seen yet.
                            if (defaultIndex == -1)
                                defaultIndex = indexValue;
                        }
                        else
                        {
                            indexTagGroups[indexValue].Add(parameter);
                        }
                    }
                    else if((parameter = _Tag.Reply.Find(item.Name)) != null)
                    {
                        // Reply tags that are not extended carry no index of their own, so they
                        // are collected here and attached to a group after the loop.
                        unsupportedTags.Add(parameter);
                    }

                }
                // Example: items A and B at index 5, C at index 7 and reply-only D give groups {5:
                // A, B, D} and {7: C}, so two commands are sent.
                if (unsupportedTags.Count > 0)
                {
                    if (defaultIndex == -1)
                    {
                        indexTagGroups[0] = unsupportedTags;
                    }
                    else
                    {
                        foreach (HartParameterTag unsupportedTag in unsupportedTags)
                        {
                            indexTagGroups[defaultIndex].Add(unsupportedTag);
                        }
                    }
                }
                foreach (int index in indexTagGroups.Keys)
                {
                    
                    _Request.Parameters = new HartParameterCollection();
                    // The reply definition must contain IndexCodeToRead; otherwise indexCodeToRead
                    // is null, the next line throws, and the catch returns Bad.
                    HartParameterTag indexCodeToRead = _Tag.Reply.Find(Index_Code_To_Read);
                    HartParameter indexCodeToReadParameter = new HartParameter(indexCodeToRead.Name, indexCodeToRead.Length, indexCodeToRead.DataType);
                    indexCodeToReadParameter.Value =index;
                    _Request.Parameters.Add(indexCodeToReadParameter);
                    _Response.Parameters = GetReadParameterCollection();
                    // The items of each group receive the status of their own group's command,
                    // even though result is overwritten by later groups.
                    result = ExecuteCommand(context);
                    foreach (HartParameterTag hpt in indexTagGroups[index])
                    {
                        String groupName = hpt.Group;
                        if (String.IsNullOrEmpty(groupName))
                            groupName = hpt.Name;
                        HartParameter parameter = _Response.Parameters.Find(groupName);
                        if (parameter != null)
                        {
                            // Only the placeholder entry with the tag's name is updated; response
                            // parameters that match no requested name are ignored.
                            if (values.Contains(hpt.Name))
                            {
                                values[hpt.Name].Value = parameter.Value;
                                values[hpt.Name].StatusCode = result;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _Log.Exception("Exception while reading data", e);
                result = StatusCode.Bad;
            }
            // This is the status of the last command executed, Good if none ran, or Bad after an
            // exception.
            return result;
        }
        #endregion

    }
}
