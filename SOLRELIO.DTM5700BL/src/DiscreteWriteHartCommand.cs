namespace SOLRELIO.DTM5700BL
{
    using System;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.HART;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// This class is responsible for processing write commands
    /// </summary>
    public class DiscreteWriteHartCommand : HartCommand
    {
        /// <summary>
        /// Write <see cref="HartParameter" /> Collection based on HartParameterTag Collection
        /// </summary>
        /// <param name="dataSource">Associated IDataSource</param>
        /// <param name="tag">Associated HartCommand Definition</param>
        /// <param name="config">Associated HartConfiguration</param>
        /// <param name="channel">Associated Channel</param>
        /// <param name="logger">Associated Logger</param>
        public DiscreteWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
        }

        #region Methods
        /// <summary>
        /// This method is to execute outgoing requests.
        /// It marshals values into Hart parameters, and invokes the execute method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>
        /// The status code from the transaction.
        /// </returns>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            
            StatusCode status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                results.Add(result);
            }

            // A lone DiscreteInputActionCode is never sent to the device. It is only stored on the
            // data source and Good is returned. A lone DiscreteInputAssignment then picks up that
            // stored code, so the request can carry both values.
            if (itemsToWrite.Count == 1)
            {
                // Persist action code in device object for future use
                if (itemsToWrite.Contains("DiscreteInputActionCode"))
                {
                    _HartDataSource.AlarmIndexCode = Convert.ToInt32(itemsToWrite["DiscreteInputActionCode"].Value);
                    return status;
                }
                else if (itemsToWrite.Contains("DiscreteInputAssignment"))
                {
                    // Add this item because it is expected later
                    ItemValue itm = new ItemValue("DiscreteInputActionCode");
                    itm.Value = _HartDataSource.AlarmIndexCode;
                    // This adds to the caller's collection, so the caller sees the extra item
                    // after the call.
                    itemsToWrite.Add(itm);
                }
            }
            
            ItemCollection extParameters = new ItemCollection(); 
           
            // Each request parameter gets its value from an item of the same name, or from the
            // item named by an extended request tag whose Group is this parameter. If neither
            // exists, the value is read from the device.
            foreach (HartParameterTag paramTag in _Tag.Request)
            {
                // Check to see if Parameter is defined in Tag list, and exists in Workspace
                ItemValue data = null;
                HartParameter param = null;
               
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    data = itemsToWrite[paramTag.Name];
                    param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                }
                else
                {
                    HartParameterTag extTag = _Tag.ExtendedRequest.Find((HartParameterTag compareItem) => { return compareItem.Group == paramTag.Name; });
                    if (extTag != null && itemsToWrite.Contains(extTag.Name))
                    {
                        data = new ItemValue(paramTag.Name);
                        data.Value = itemsToWrite[extTag.Name].Value;
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                    }
                    else
                    {
                        param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                        Item itm = new Item(new ItemIdentifier(paramTag.Name));
                        extParameters.Add(itm);
                    }
                }
                
                if (data != null)
                {
                    param.Value = data.Value;
                }

                _Request.Parameters.Add(param);
            }
         
            // A failed read stops the write, and the status of the read is returned.
            if (extParameters.Count > 0)
            {
                ItemValueResultCollection resultValues = null;
                DiagnosticInfoCollection readDiagnosticInfo = null;
                status = _HartDataSource.Read(context, extParameters, out resultValues, out readDiagnosticInfo);
                if (StatusCode.IsGood(status))
                {
                    foreach (HartParameter param in _Request.Parameters)
                    {
                        if (resultValues.Contains(param.Name))
                        {
                            param.Value = resultValues[param.Name].Value;
                        }
                    }
                }
                else
                {
                    diagnosticInfo = readDiagnosticInfo;
                    return status;
                }
            }

            // Reply parameters are created empty so the executed command can decode the response
            // into them.
            foreach (HartParameterTag paramTag in _Tag.Reply)
            {
                HartParameter param = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                _Response.Parameters.Add(param);
            }

            return this.ExecuteCommand(context);
        }
        #endregion
    }
}
