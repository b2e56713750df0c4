namespace SOLRELIO.HART
{
    using System;

    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.Network;   
    using SOLRELIO.Util;

    /// <summary>
    /// This command is used to read the polling source
    /// </summary>
    public class PollingSourceReadCommand : HartCommand
    {
        /// <summary>
        /// This constructor is used when we want to create the command,
        /// but we are never going to execute it (only need to access its information)
        /// </summary>
        /// <param name="logger">The logger</param>
        public PollingSourceReadCommand(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// This constructor is used to initialize the protected log number with a cutsom value
        /// </summary>
        /// <param name="dataSource">The device communication layer</param>
        /// <param name="tag">The details of this specific command, as configured in the configuration xml file</param>
        /// <param name="config">The application configuration, as read from the configuration xml file</param>
        /// <param name="channel">This is the channel this DevicePort is communication to, if it needs to be accessed by the Command</param>
        /// <param name="logger">The logger</param>
        public PollingSourceReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger) 
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;                           
        }
        
        /// <summary>
        /// The read method that dispatches the commands that execute the reading operations
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">Collection of ItemsToRead</param>
        /// <param name="values"> The Item values which are in ValueResultCollection</param>
        /// <param name="diagnosticInfo">The diagnostic information.</param>
        /// <returns>The result StatusCode</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode statusCode = StatusCode.Good; 
            values = new ItemValueResultCollection();
            PollingVariables pollingVariables = new PollingVariables(this._HartDataSource);

            foreach (Item item in itemsToRead)
            {
                // Each requested item gets an entry up front, so items without a reply parameter
                // still come back, with no value set.
                ItemValueResult value = new ItemValueResult();
                value.Name = item.Name;
                values.Add(value);
                HartParameterTag hartParameter = this._Tag.Reply.Find(item.Name);
                if (hartParameter != null)
                {
                    if (hartParameter.DataType == "Bool")
                    {
                        bool externalTemperatureASource = true;
                        // Only these five source items consult the device enable flags; any other
                        // Bool item goes straight to the slot check.
                        if (item.Name == "TemparatureSource" || item.Name == "TemparatureSource_BaseDen" || item.Name == "LineTemparatureSource" || item.Name == "RefViscosityTempSource" || item.Name == "TemparatureSourceExt")
                        {
                            diagnosticInfo = new DiagnosticInfoCollection();
                            ItemCollection itemCollection = new ItemCollection();
                            itemCollection.Add(new Item("EnableUseExternalTempForCalcs"));
                            itemCollection.Add(new Item("EnableExternalTempModulusComp"));
                            itemCollection.Add(new Item("EnableExternalTemperatureforGasCalc"));
                            itemCollection.Add(new Item("EnableExternalTempVisc"));

                            ItemValueResultCollection statusCollection = new ItemValueResultCollection();
                            // The shared statusCode is overwritten here, so a failure on one item
                            // becomes the status of later items and the return value.
                            statusCode = this._HartDataSource.Read(new SOLRELIO.Common.OperationContext(), itemCollection, out statusCollection, out diagnosticInfo);

                            if (StatusCode.IsGood(statusCode))
                            {
                                // The flags are read by name below, and a missing flag counts as
                                // false; only one of the four needs to be present for all four
                                // to be converted.
                                if ((statusCollection.Contains("EnableUseExternalTempForCalcs") && statusCollection["EnableUseExternalTempForCalcs"].Value != null) ||
                                    (statusCollection.Contains("EnableExternalTempModulusComp") && statusCollection["EnableExternalTempModulusComp"].Value != null) ||
                                    (statusCollection.Contains("EnableExternalTemperatureforGasCalc") && statusCollection["EnableExternalTemperatureforGasCalc"].Value != null) ||
                                    (statusCollection.Contains("EnableExternalTempVisc") && statusCollection["EnableExternalTempVisc"].Value != null))
                                {
                                    bool enableUseExternalTempForCalcs = statusCollection.Contains("EnableUseExternalTempForCalcs") && Convert.ToBoolean(statusCollection["EnableUseExternalTempForCalcs"].Value);
                                    bool enableExternalTempModulusComp = statusCollection.Contains("EnableExternalTempModulusComp") && Convert.ToBoolean(statusCollection["EnableExternalTempModulusComp"].Value);
                                    bool enableExternalTemperatureforGasCalc = statusCollection.Contains("EnableExternalTemperatureforGasCalc") && Convert.ToBoolean(statusCollection["EnableExternalTemperatureforGasCalc"].Value);
                                    bool enableExternalTempVisc = statusCollection.Contains("EnableExternalTempVisc") && Convert.ToBoolean(statusCollection["EnableExternalTempVisc"].Value);

                                    // Each disabled flag forces only its own source item to analog
                                    // input, and a forced item skips the slot lookup below.
                                    if (enableUseExternalTempForCalcs == false && item.Name == "TemparatureSource")
                                    {
                                        values[item.Name].Value = (int)SOLRELIO.HART.ExternalTemperatureASource.AnalogInput;
                                        externalTemperatureASource = false;
                                    }

                                    if (enableExternalTempModulusComp == false && item.Name == "LineTemparatureSource")
                                    {
                                        values[item.Name].Value = (int)SOLRELIO.HART.ExternalTemperatureASource.AnalogInput;
                                        externalTemperatureASource = false;
                                    }
                                    if (enableExternalTemperatureforGasCalc == false && item.Name == "TemparatureSource_BaseDen")
                                    {
                                        values[item.Name].Value = (int)SOLRELIO.HART.ExternalTemperatureASource.AnalogInput;
                                        externalTemperatureASource = false;
                                    }
                                    if (enableExternalTempVisc == false && item.Name == "RefViscosityTempSource")
                                    {
                                        values[item.Name].Value = (int)SOLRELIO.HART.ExternalTemperatureASource.AnalogInput;
                                        externalTemperatureASource = false;
                                    }

                                    // TemparatureSourceExt is forced only when all four flags are
                                    // off.
                                    if (!enableUseExternalTempForCalcs && !enableExternalTempModulusComp && !enableExternalTemperatureforGasCalc && !enableExternalTempVisc &&
                                        item.Name == "TemparatureSourceExt")
                                    {
                                        values[item.Name].Value = (int)SOLRELIO.HART.ExternalTemperatureASource.AnalogInput;
                                        externalTemperatureASource = false;
                                    }
                                }
                            }
                        }

                        if (externalTemperatureASource)
                        {
                            // Convert.ToInt16 throws if the configured value does not fit in 16
                            // bits or is not numeric.
                            pollingVariables.PollingValue = Convert.ToInt16(hartParameter.Value);
                            bool isAssigned = pollingVariables.PollingAssignedtoAnySlot();
                            if (isAssigned == false)
                            {
                                values[item.Name].Value = 0;
                            }
                            else
                            {
                                values[item.Name].Value = 1;
                            }
                            values[item.Name].StatusCode = statusCode;
                        }
                    }
                    else
                    {
                        pollingVariables.PollingValue = Convert.ToInt16(hartParameter.Value);
                        // Non-Bool parameters report which polling slot holds the configured
                        // value.
                        values[item.Name].Value = pollingVariables.GetPollingSlot();
                        values[item.Name].StatusCode = statusCode;
                    }
                }               
            }

            return statusCode;
        }
    }
}
