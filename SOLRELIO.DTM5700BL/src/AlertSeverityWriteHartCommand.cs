namespace SOLRELIO.DTM5700BL
{
    using System;
    using System.Collections.Generic;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.HART;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// This class is responsible for processing commands that write to alert settings
    /// </summary>
    public class AlertSeverityWriteHartCommand : HartCommand
    {
        /// <summary>
        /// Write <see cref="HartParameter" /> Collection based on HartParameterTag Collection
        /// </summary>
        /// <param name="dataSource">Associated IDataSource</param>
        /// <param name="tag">Associated HartCommand Definition</param>
        /// <param name="config">Associated HartConfiguration</param>
        /// <param name="channel">Associated Channel</param>
        /// <param name="logger">Associated Logger</param>
        public AlertSeverityWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        #region Methods

        /// <summary>
        /// This method writes item values.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="resultCollection">Returns value of type ItemResultCollection.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>
        /// Returns value of type Status Code.
        /// </returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            resultCollection = new ItemResultCollection();
            Dictionary<string, object> paramTagValues = new Dictionary<string, object>();
            diagnosticInfo = null;
            // Each item names an extended reply tag. Its Group names the shared reply parameter, a
            // byte holding two severities, and its Value selects the nibble: 0 for the low four
            // bits, anything else for the high four.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                resultCollection.Add(result);
                HartParameterTag extTag = _Tag.ExtendedReply.Find(item.Name);

                if (extTag != null)
                {
                    HartParameterTag paramTag = _Tag.Reply.Find(extTag.Group);
                    if (paramTag != null)
                    {
                        // The first item for a shared parameter reads the current byte from the
                        // device, so the nibble not being written keeps its value. Later items in
                        // the same call start from the dictionary instead, so two severities in
                        // one byte are both kept. If the read fails, the write stops and returns its
                        // status.
                        if (!paramTagValues.ContainsKey(paramTag.Name))
                        {
                            // Read current value of common HART parameter from device
                            ItemValueResultCollection resultValues = null;
                            DiagnosticInfoCollection readDiagnosticInfo = null;
                            ItemCollection itemsToRead = new ItemCollection();
                            itemsToRead.Add(new Item(paramTag.Name));
                            status = _HartDataSource.Read(context, itemsToRead, out resultValues, out readDiagnosticInfo);
                            if (!StatusCode.IsGood(status))
                            {
                                return status;
                            }

                            if (resultValues.Contains(paramTag.Name))
                            {
                                // Update common HART parameter based on value of index
                                int curVal = 0;
                                int newVal = 0;
                                // Example: stored 0x5A and value 3. Index 0 gives (0x5A & 0xF0) |
                                // 3 = 0x53. Index 1 gives (0x5A & 0x0F) | (3 << 4) = 0x3A. newVal
                                // is not masked, so a value above 15 also changes the other
                                // nibble.
                                if (Convert.ToInt16(extTag.Value) == 0)
                                {
                                    curVal = Convert.ToInt16(resultValues[paramTag.Name].Value);
                                    // Lower nibble is being updated. Mask for lower 4 bits
                                    curVal &= 0xF0;
                                    newVal = Convert.ToInt16(item.Value);
                                }
                                else
                                {
                                    curVal = Convert.ToInt16(resultValues[paramTag.Name].Value);
                                    // Upper nibble is being updated. Mask for upper 4 bits
                                    curVal &= 0x0F;
                                    newVal = Convert.ToInt16(item.Value) << 4;
                                }
                                curVal |= newVal;

                                // The merged byte is looked up by name from the dictionary when
                                // the request is built below.
                                paramTag.Value = curVal;
                                // Add common HART parameter to lookup dictionary
                                paramTagValues.Add(paramTag.Name, paramTag.Value);
                            }
                        }
                        else
                        {
                            // Update common HART parameter based on value of index
                            int curVal = 0;
                            int newVal = 0;
                            // Same merge as above, but it starts from the byte already merged
                            // earlier in this call rather than a fresh device value.
                            if (Convert.ToInt16(extTag.Value) == 0)
                            {
                                curVal = Convert.ToInt16(paramTagValues[paramTag.Name]);
                                // Lower nibble is being updated. Mask for lower 4 bits
                                curVal &= 0xF0;
                                newVal = Convert.ToInt16(item.Value);
                            }
                            else
                            {
                                curVal = Convert.ToInt16(paramTagValues[paramTag.Name]);
                                // Upper nibble is being updated. Mask for upper 4 bits
                                curVal &= 0x0F;
                                newVal = Convert.ToInt16(item.Value) << 4;
                            }

                            paramTag.Value = curVal | newVal;
                            // Update lookup dictionary
                            paramTagValues[paramTag.Name] = paramTag.Value;
                        }
                    }
                }
            }

            // Fresh collections on every call, so no parameter from an earlier write is sent
            // again.
            _Request.Parameters = new HartParameterCollection();
            _Response.Parameters = new HartParameterCollection();
            ItemCollection extParameters = new ItemCollection();

            // Build HART request parameter collection based on configuration file. Replace with new values.
            // Where value not available, read from device.
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                // Request tags that carry a Value in the configuration are sent exactly as
                // configured.
                if (paramTag.Value != null)
                {
                    HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType, paramTag.Value);
                    _Request.Parameters.Add(param);
                }
                else
                {
                    HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    ItemValue data = null;
                    // The value comes from the first of these that applies: an item named like the
                    // tag, then the merged byte, then a device read.
                    if (itemsToWrite.Contains(paramTag.Name))
                    {
                        data = itemsToWrite[paramTag.Name];
                        param.Value = data.Value;
                    }
                    else
                    {
                        Item itm = new Item(new ItemIdentifier(paramTag.Name));
                        // The Contains check keeps a name from being queued for reading twice.
                        if (!paramTagValues.ContainsKey(paramTag.Name) && !extParameters.Contains(itm))
                        {
                            extParameters.Add(itm);
                        }
                        else
                        {
                            param.Value = paramTagValues[paramTag.Name];
                        }
                    }

                    _Request.Parameters.Add(param);
                }
            }

            // Some AlertSeverity settings take a value not included in itemsToWrite. Read to get those values.
            if (extParameters.Count > 0)
            {
                ItemValueResultCollection resultValues = null;
                DiagnosticInfoCollection readDiagnosticInfo = null;
                status = _HartDataSource.Read(context, extParameters, out resultValues, out readDiagnosticInfo);
                if (!StatusCode.IsGood(status))
                {
                    return status;
                }
                else
                {
                    foreach (HartParameter param in _Request.Parameters)
                    {
                        if (resultValues.Contains(param.Name))
                        {
                            param.Value = resultValues[param.Name].Value;
                        }
                    }
                }
            }

            // Reply parameters are created empty so the executed command has slots to decode the
            // response into.
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(param);
            }

            // Execute command
            return base.ExecuteCommand(context);
        }

        /// <summary>
        /// Writes multiple values to data source
        /// </summary>
        /// <param name="context">Operation Context</param>
        /// <param name="itemToWrite">Item Value to be written</param>
        /// <param name="result">Item Result obtained from write operation</param>
        /// <param name="diagnosticInfo">Diagnostic Information obtained from write operation</param>
        /// <returns>Status Code</returns>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueCollection itemsToWrite = new ItemValueCollection();
            itemsToWrite.Add(itemToWrite);
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();

            ItemResultCollection resultCollection = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            // The status and result of the collection write are returned. diagnosticInfo is left
            // as a new, empty instance.
            statusCode = this.Write(context, itemsToWrite, out resultCollection, out diagnosticInfoCollection);
            foreach (ItemResult itemResult in resultCollection)
            {
                result = itemResult;
            }

            return statusCode;
        }

        #endregion
    }
}
