/*
 * Writes items by folding bit-sized members into their group words and then sending the request
 * frame. For the first bit of a group in a call, Write reads the group's current word through the
 * data source, sets or clears the bit, and caches the word in a dictionary. Later bits of the same
 * group update the cached word. A second pass gives every request parameter a value in this order:
 * the written item, the cached word, or a queued read-back. It also removes grouped members from
 * _Request. ExecuteCommand then packs _Request, and its status is returned. The single-item Write
 * wraps the collection form.
 */
using System;
using System.Collections.Generic;

using SOLRELIO.Core;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{    
    public class BitIndexWriteCommand : EthernetIPCommand
    {
        /// <summary>
        /// A second request collection from configuration. Grouped members are removed only from
        /// _Request, so this one still holds every member's Group and Position for later writes.
        /// </summary>
        RequestParameterCollection requestParam;

        public BitIndexWriteCommand(
            IDataSource dataSource,
            EthernetIPCommandDefinition tag,
            EthernetIPConfiguration config,
            IChannel channel,
            Logger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Request = GetRequestParameterCollection();
            requestParam = GetRequestParameterCollection();
        }

        public override StatusCode Read(
           OperationContext context,
           ItemCollection itemsToRead,
           out ItemValueResultCollection values,
           out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotSupportedException();
        }

        public override StatusCode Write(
            OperationContext context,
            ItemValueCollection itemsToWrite,
            out ItemResultCollection resultCollection,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode statusCode = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            // Maps a group parameter's name to its word with this call's bits applied. Each group
            // is read through the data source at most once per call.
            Dictionary<string, object> hash = new Dictionary<string, object>();
            diagnosticInfo = null;
            
            foreach (ItemValue item in itemsToWrite)
            {
                IParameter param = null;
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(result);

                // The item's request definition supplies the Group and Position that locate its
                // bit.
                IParameter reqparam = requestParam.Find(delegate(IParameter x)
                {
                    return x.Name == item.Name;
                });

                if (reqparam.Group != null)
                {
                    param = requestParam.Find(delegate(IParameter x)
                    {
                        return x.Name == reqparam.Group;
                    }) as Parameter;

                    if (param != null)
                    {
                        // This is the first bit of this group in the call, so the current word is
                        // read first; bits that are not being written keep their values.
                        if (!hash.ContainsKey(param.Name))
                        {
                            ItemValueResultCollection out_vals = null;
                            DiagnosticInfoCollection out_diag = null;
                            ItemCollection action_items = new ItemCollection();

                            action_items.Add(new Item(param.Name));

                            // This status is overwritten by the final ExecuteCommand result. A
                            // failed read therefore only leaves the group out of the cache; it
                            // does not fail the call.
                            statusCode = _EthernetIPDataSource.Read(context,
                                                                    action_items, 
                                                                    out out_vals, 
                                                                    out out_diag);

                            if (StatusCode.IsGood(statusCode) && out_vals.Contains(param.Name))
                            {
                                // For example, with a current word of 0x05 and Position 1 the mask
                                // is 2: a nonzero value gives 0x05 | 2 = 0x07, and zero gives 0x05
                                // & ~2 = 0x05.
                                int mask = 1 << reqparam.Position;

                                // Any nonzero value sets the bit. Convert.ToInt16 also turns true
                                // into 1 and false into 0.
                                if (Convert.ToInt16(item.Value) == 0)
                                {
                                    hash.Add(param.Name, Convert.ToInt32(out_vals[param.Name].Value) & (~mask));
                                }
                                else
                                {
                                    hash.Add(param.Name, Convert.ToInt32(out_vals[param.Name].Value) | mask);
                                }

                            }
                        }
                        else
                        {
                            // Later bits of the same group change the cached word, so setting
                            // Positions 0 and 3 on a word read as 0x00 caches 0x09.
                            int mask = 1 << reqparam.Position;

                            if (Convert.ToInt16(item.Value) == 0)
                            {
                                hash[param.Name] = (Convert.ToInt32(hash[param.Name]) & (~mask));
                            }
                            else
                            {
                                hash[param.Name] = (Convert.ToInt32(hash[param.Name]) | mask);
                            }
                        }
                    }
                }
            }

            ItemCollection items = new ItemCollection();

            // Gives each request parameter a value: from itemsToWrite first, then from the cached
            // group word, otherwise it is queued for a single read-back.
            foreach (IParameter param in requestParam)
            {                
                ItemValue itemValue = null;

                // Find returns the first parameter with this name, which is param itself unless
                // names repeat.
                IParameter parameter = requestParam.Find(delegate(IParameter x)
                {
                    return x.Name == param.Name;
                });

                if (itemsToWrite.Contains(param.Name))
                {                    
                    itemValue = itemsToWrite[param.Name];
                    parameter.Value = itemValue.Value;
                }
                else
                {
                    Item item = new Item(new ItemIdentifier(param.Name));

                    // A parameter that is neither written nor cached is queued once, so its
                    // current value can be read back and sent again in the frame.
                    if (!hash.ContainsKey(param.Name) && !items.Contains(item))
                    {
                        items.Add(item);
                    }
                    else
                    {
                        // A cached group word takes the value built in the first pass.
                        parameter.Value = hash[param.Name];
                    }
                }

                // Grouped members are removed from _Request because their bits already live in the
                // group word, and Pack adds every remaining _Request parameter's Length to the
                // frame.
                if (param.Group != null)
                {
                    _Request.Remove(param);
                }
            }

            // The read-back runs only when something was queued. If it fails, those parameters
            // keep their earlier values and the command still executes.
            if (items.Count > 0)
            {
                ItemValueResultCollection out_vals = null;
                DiagnosticInfoCollection out_diag = null;
                if (StatusCode.IsGood(_EthernetIPDataSource.Read(context, items, out out_vals, out out_diag)))
                {
                    foreach (IParameter param in _Request)
                    {
                        if (out_vals.Contains(param.Name))
                        {
                            // Read-back values go onto the matching parameters in _Request, the
                            // collection Pack uses.
                            param.Value = out_vals[param.Name].Value;
                        }
                    }
                }
            }

            // The frame is built from _Request, and the exchange's status is what the caller gets.
            return ExecuteCommand();
        }
   
        /// <summary>
        /// Wraps the item in a one-element collection and returns the status and result reported
        /// by the collection write.
        /// </summary>
        public override StatusCode Write(
            OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();
            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            // Only the result is taken from the collection call. The diagnosticInfo returned stays
            // the empty DiagnosticInfo created above.
            statusCode = Write(context, itemsToWrite, out resultCollection, out diagnosticInfoCollection);
            // The collection write adds one result per item, so the single item's result is the
            // first.
            result = resultCollection[0];

            return statusCode;
        }
    }    
}
