using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SOLRELIO.HART;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Performs the common write operations for most standard Hart commands.  A standard Hart command has only one read
    /// command and does simple writes.  A simple write is one used by most Hart commands where you read in the data,
    /// update some values, and write back the data.  Hart commands that have more then one read command, do not
    /// update the data like the DTM or have special requirements would not use this implementation.
    /// </summary>
    public class SimpleWriteHartCommand : HartCommand
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLRELIO.DTM5700BL.SimpleWriteHartCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The <see cref="SOLRELIO.Network.IDataSource"/> for this View.</param>
        /// <param name="tag">The <see cref="SOLRELIO.HART.HartCommandDefinition"/> for this command.</param>
        /// <param name="config">The <see cref="SOLRELIO.HART.HartConfiguration"/> for this command.</param>
        /// <param name="channel">The <see cref="SOLRELIO.Network.IChannel"/> to execute the Hart command on.</param>
        /// <param name="logger">The <see cref="SOLRELIO.Util.ILogger"/> to log information to.</param>
        public SimpleWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the specified item.  Calls Write(OperationContext, ItemValueCollection, out ItemResultCollection, out DiagnosticInfoCollection).
        /// </summary>
        /// <param name="context">The <see cref="SOLRELIO.Common.OperationContext"/> for this call.</param>
        /// <param name="itemToWrite">The item to write.</param>
        /// <param name="result">The result of the write.</param>
        /// <param name="diagnosticInfo">The diagnostic information.</param>
        /// <returns>See <see cref="SOLRELIO.Common.StatusCode"/> class the for values.</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            result = null;
            diagnosticInfo = null;

            // Single-item form: the item is wrapped in a collection so the collection overload
            // does the work, and only its first result and diagnostic are returned.
            ItemValueCollection writeItemCollection = new ItemValueCollection();
            ItemResultCollection resultItemCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticCollection = new DiagnosticInfoCollection();
            writeItemCollection.Add(itemToWrite);

            StatusCode returnStatus = Write(context, writeItemCollection, out resultItemCollection, out diagnosticCollection);

            if (resultItemCollection != null && resultItemCollection.Count > 0)
            {
                result = resultItemCollection[0];
            }

            // Overrides of the collection Write may hand back a null diagnostic collection, so
            // both outputs are checked before indexing.
            if (diagnosticCollection != null && diagnosticCollection.Count > 0)
            {
                diagnosticInfo = diagnosticCollection[0];
            }

            return returnStatus;
        }

        /// <summary>
        /// Writes the items.  The $HART$_xxxx_Write.xml file defines what items are written.
        /// </summary>
        /// <param name="context">The <see cref="SOLRELIO.Common.OperationContext"/> for this call.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results of the write.</param>
        /// <param name="diagnosticInfo">The diagnostic information.</param>
        /// <returns>See <see cref="SOLRELIO.Common.StatusCode"/> class the for values.</returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            // Stays Good when nothing has to be read from the device; otherwise it is replaced by
            // the read status and then by the command status.
            StatusCode returnStatus = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            //Build a list of parameters that need to be uploaded to the device.
            Dictionary<string, object> indexes = null;

            // Non-cacheable parameters with no supplied value are collected here and read from the
            // device in one call.
            ItemCollection valuesToRead = new ItemCollection();

            //Build set of parameters to send to the meter.
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                //Check if value was passed in.
                object value = null;
                HartParameter param = null;
                // Value sources, in order: an item named after the parameter, an item named by the
                // first extended tag whose Group is this parameter, the tag's own Value, the index
                // cache for cacheable tags, and last a device read.
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    value = itemsToWrite[paramTag.Name].Value;
                    param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                    //Store items to cache if marked to cache.
                    if (paramTag.IsCacheable && value != null)
                    {
                        // Created only when something is cacheable; null later means there is
                        // nothing to store in the cache.
                        if (indexes == null)
                        {
                            indexes = new Dictionary<string, object>();
                        }
                        // Dictionary.Add throws if two request tags share a name that reaches this
                        // point.
                        indexes.Add(paramTag.Name, value);
                    }
                }
                else
                {
                    //Read from Extended tag group to determine if this is a extended field.
                    HartParameterTag extendedTag = _Tag.ExtendedRequest.Find(delegate(HartParameterTag compareItem) { return compareItem.Group == paramTag.Name; });

                    //Check to see if item is found in the extended list.
                    if (extendedTag != null && itemsToWrite.Contains(extendedTag.Name))
                    {
                        value = itemsToWrite[extendedTag.Name].Value;
                        // The value comes from the extended item, but name, length and data type
                        // are those of the request tag.
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    }
                    else if (paramTag.Value != null)
                    {
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                    }
                    else
                    {
                        if (paramTag.IsCacheable)
                        {
                            //This gets the non command specific indexes.
                            value = _HartDataSource.GetIndexItemValue(paramTag.Name);
                            // Cacheable values come from the data source's index cache, not the
                            // device; a null value leaves the parameter unset.
                            param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                        }
                        else
                        {
                            // Added without a value; it is filled by name after the batch read
                            // below.
                            param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                            Item itemToRead = new Item(new ItemIdentifier(paramTag.Name));
                            valuesToRead.Add(itemToRead);
                        }
                    }
                }

                // A null value never overwrites, so a parameter built with the tag's Value keeps
                // it.
                if(value != null)
                {
                    param.Value = value;
                }
                _Request.Parameters.Add(param);
            }

            //Preload all non cached values into local cache  
            if (valuesToRead.Count > 0)
            {
                ItemValueResultCollection valueResults;
                DiagnosticInfoCollection diagInfo = null;

                returnStatus = _HartDataSource.Read(context, valuesToRead, out valueResults, out diagInfo);

                if (StatusCode.IsGood(returnStatus))
                {
                    // Values are copied by parameter name, and only when the whole read reported
                    // Good.
                    foreach (HartParameter param in _Request.Parameters)
                    {
                        if(valueResults.Contains(param.Name))
                        {                          
                            param.Value = valueResults[param.Name].Value;
                        }                        
                    }
                }
            }
                       
            //Build tag used to return read indexes.  Used to cache non-command specific indexes like Lower and Upper range.    
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                // Reply parameters are laid out empty, in _Tag.Reply order, before the command
                // runs.
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);              
                _Response.Parameters.Add(param);
            }

            // The command status replaces a good read status and is what every result reports; a
            // failed read is reported without sending the command.
            if (StatusCode.IsGood(returnStatus))
            {
                returnStatus = ExecuteCommand(context);
            }

            //Handle the caching of data.
            if (indexes != null && StatusCode.IsGood(returnStatus.Code))
            {
                foreach (string key in indexes.Keys)
                {
                    // The cache is updated only after the command succeeds, so a failed write
                    // leaves cached indexes as they were.
                    _HartDataSource.SetIndexItemValue(key, indexes[key]);
                }
            }
            
            // Items that match no request tag are still given a result with the same status.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = returnStatus;
                resultCollection.Add(result);
            }            

            return returnStatus;
        }
        #endregion
    }
}
