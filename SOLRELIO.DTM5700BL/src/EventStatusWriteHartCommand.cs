/*
 * Writes event bits by setting or clearing them inside their group parameters, then sends one HART
 * write request. For each item that names an ExtendedReply tag, the group's current value is read
 * once through the data source and cached. Further items in the same group change the cached
 * value, so several bits combine. The request is then built from fixed definition values, written
 * items and cached groups. Any remaining parameters are fetched in one bulk read before
 * ExecuteCommand runs.
 */
using System;
using SOLRELIO.HART;
using SOLRELIO.Util;
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700BL
{
    public class EventStatusWriteHartCommand : SOLRELIO.HART.HartCommand
    {
        /// <summary>
        /// A request parameter with this name is always sent with its definition value and is never
        /// read or written.
        /// </summary>
        private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";

        #region Constructor

        public EventStatusWriteHartCommand(SOLRELIO.Network.IDataSource dataSource, SOLRELIO.HART.HartCommandDefinition tag, SOLRELIO.HART.HartConfiguration config, SOLRELIO.Network.IChannel channel, SOLRELIO.Util.ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        #endregion
        #region IHartDevice Members

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection,out  DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            // Maps each group parameter name to its 32-bit value with all event bits from this
            // call applied.
            Dictionary<string, Object> valueDictionairy = new Dictionary<string, Object>();
            diagnosticInfo = null;

            foreach (ItemValue item in itemsToWrite)
            {
                // Every item gets a result, including items that are not event tags. Its status is
                // set from whatever result holds when that item finishes, which may come from an
                // earlier item's read.
                ItemResult r = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(r);

                //search the corresponding ItemTag
                HartParameterTag eventTag = this._Tag.ExtendedReply.Find(item.Name);
                if (eventTag != null)
                {
                    //search the group parameter
                    HartParameterTag group = this._Tag.Reply.Find(eventTag.Group);
                    if (group != null)
                    {
                        //Check if value for Group-Parameter isn't already calculated
                        if (!valueDictionairy.ContainsKey(group.Name))
                        {
                            ItemValueResultCollection toReadResult = null;
                            DiagnosticInfoCollection toReadDiag = null;

                            // group parameter must be read
                            ItemCollection itemToRead = new ItemCollection();
                            itemToRead.Add(new Item(group.Name));
                            // The read's status is kept in result, so a good read becomes the
                            // status of this item and of later items.
                            result = _HartDataSource.Read(context, itemToRead, out toReadResult, out toReadDiag);

                            // A failed read ends the write with its status, as the bulk read below
                            // does. If the read misses the group, nothing is cached.
                            if (StatusCode.IsGood(result) == true &&
                                toReadResult.Contains(group.Name) == true)
                            {
                                //value for group parameter can be calculated 
                                Int32 mask = 1 << eventTag.Index;

                                // Any value that converts to a nonzero Int16 sets the bit, and 0
                                // clears it.
                                if (Convert.ToInt16(item.Value) == 0)
                                {
                                    //clear bit for event
                                    valueDictionairy.Add(group.Name,(Convert.ToInt32(toReadResult[group.Name].Value) & (~mask)) );
                                }
                                else
                                {
                                    //set bit for event
                                    valueDictionairy.Add(group.Name, (Convert.ToInt32(toReadResult[group.Name].Value) | mask));
                                }
                            }
                            else if (!StatusCode.IsGood(result))
                            {
                                r.StatusCode = result;
                                diagnosticInfo = toReadDiag;
                                // Returning here leaves resultCollection holding only the items
                                // handled so far, with this item marked with the failed status.
                                return result;
                            }
                        }
                        //Value for Group-Parameter allready calculated or read and sored in ValueDictionary
                        else
                        {
                            // This is the same bit arithmetic as above, but applied to the cached
                            // value, so earlier items' bits in the same group are kept.
                            Int32 mask = 1 << eventTag.Index;

                            if (Convert.ToInt16(item.Value) == 0)
                            {
                                //clear bit for event
                                valueDictionairy[group.Name] = (Convert.ToInt32(valueDictionairy[group.Name]) & (~mask));
                            }
                            else
                            {
                                //set bit for event
                                valueDictionairy[group.Name] = (Convert.ToInt32(valueDictionairy[group.Name]) | mask);
                            }
                        }
                    }
                }
                r.StatusCode = result;
            }

            // Both collections are replaced, so nothing from a previous call is sent or reused.
            this._Request.Parameters = new HartParameterCollection();
            this._Response.Parameters = new HartParameterCollection();

            //creat itemsToRead for Parameters which are not in itemsToWrite an not in valuedictionary
            ItemCollection readItemCollection = new ItemCollection();

            foreach (HartParameterTag reqParam in this._Tag.Request)
            {
                // Parameters with a fixed definition value are sent with it as is and skip the
                // written, cached and read lookups below.
                if(reqParam.Name == TRANSACTION_COMMAND_NUMBER_PARAM || 
                    reqParam.Value != null)
                {
                    HartParameter param = new HartParameter(reqParam.Name, reqParam.Length, reqParam.DataType, reqParam.Value);
                    this._Request.Parameters.Add(param);
                        continue;
                }
                HartParameter requestParam = new HartParameter(reqParam.Name, reqParam.Length, reqParam.DataType);
                ItemValue currentValue = null;
                // A request parameter named directly in itemsToWrite takes the written value
                // rather than a cached or read one.
                if (itemsToWrite.Contains(reqParam.Name))
                {
                    currentValue = itemsToWrite[reqParam.Name];
                    requestParam.Value = currentValue.Value;
                }
                else
                {
                    Item readItem = new Item(new ItemIdentifier(reqParam.Name));
                    if (valueDictionairy.ContainsKey(reqParam.Name) == false &&
                        readItemCollection.Contains(readItem) == false)
                    {
                        //Paramter has to be read 
                        readItemCollection.Add(readItem);
                    }
                    else
                    {
                        // A group parameter changed above is sent with its cached value, including
                        // all combined event bits.
                        requestParam.Value = valueDictionairy[reqParam.Name];
                    }
                }
                this._Request.Parameters.Add(requestParam);
            }

            if (readItemCollection.Count > 0)
            {
                ItemValueResultCollection readResult = null;
                DiagnosticInfoCollection diagnosticCollection = null;

                // All missing parameters are read in one call. The values are then copied by name
                // onto the request parameters left without a value.
                result = _HartDataSource.Read(context, readItemCollection, out readResult, out diagnosticCollection);

                // If this bulk read fails, the command is not sent and the failed status is returned.
                if (StatusCode.IsGood(result))
                {
                    foreach (HartParameter param in this._Request.Parameters)
                    {
                        if (readResult.Contains(param.Name))
                        {
                            param.Value = readResult[param.Name].Value;
                        }
                    }
                }
                else
                {
                    // A failed bulk read returns before ExecuteCommand, so nothing is written to
                    // the device.
                    return result;
                }
            }
            // Reply parameters are created from the definition without values, for ExecuteCommand
            // to fill.
            foreach (HartParameterTag resParam in this._Tag.Reply)
            {
                HartParameter param = new HartParameter(resParam.Name, resParam.Length, resParam.DataType);
                this._Response.Parameters.Add(param);
            }

            // The returned status is that of ExecuteCommand alone. The per-item results keep the
            // statuses assigned in the first loop.
            result = this.ExecuteCommand(context);

            return result;
        }

        /// <summary>
        /// The status and item result of the collection write are returned.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // The single item is wrapped in a collection so the collection overload does all the
            // work.
            var itemValues = new ItemValueCollection {itemToWrite};
            StatusCode returnCode = StatusCode.Good;
            result = new ItemResult();
            // diagnosticInfo stays this new empty instance, because the diagnostics from the
            // collection write are not copied into it.
            diagnosticInfo = new DiagnosticInfo();

            var resultValues = new ItemResultCollection();
            var diagnosticInfos = new DiagnosticInfoCollection();

            returnCode = Write(context,itemValues, out resultValues, out diagnosticInfos);
            // Only the first item result is taken. The collection write adds it before any early
            // return, so it is always this item's result.
            foreach (ItemResult itemResult in resultValues)
            {
                result = itemResult;
                break;
            }
            
            return returnCode;
        }

        #endregion
    }
}
