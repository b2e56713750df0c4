/*
 * Represents one HART device as a data source that reads and writes named items by routing them
 * through HART commands defined in a configuration. One of the Initialize overloads must run
 * first. It attaches a channel, loads the HART configuration (the parameterless overload also
 * loads the FDA and Modbus configurations) and rebuilds the device identity. Read and Write both
 * start with a default result for each item, answer reads from the parameter cache where possible,
 * group the remaining item names by the command that handles them, send each command once, and
 * merge each command's status and values back per item. Successful reads and writes refresh the
 * cache, and Dispose releases the configurations and any disposable cached index values.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Configuration;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.HART
{
    /// <summary>
    /// An abstract representation of a HART enabled physical device. Derives from <see cref="DataSource"/> and 
    /// implements the IHartDataSource interface.
    /// </summary>
    public class HartDataSource : DataSource, IHartDataSource
    {
        #region Fields

        /// <summary>
        /// HART command and item map, created and initialized by either Initialize overload; Read
        /// and Write return Bad while it is null, and Dispose releases it.
        /// </summary>
        protected HartConfiguration _Configuration;
        /// <summary>
        /// Modbus configuration loaded only by the parameterless Initialize through
        /// LoadModbusConfiguration; it stays null when no Modbus serial data source is found.
        /// </summary>
        public Configuration.Configuration _ModbusConfiguration;
        /// <summary>
        /// Set to SecondaryMaster by the connection-properties constructor. Initialize(IChannel)
        /// always raises it to PrimaryMaster, while Initialize() does so only when the channel's
        /// MASTER_TYPE asks for it.
        /// </summary>
        private HartMasterType _MasterType;
        /// <summary>
        /// Gets or sets the HART master type.
        /// </summary>
        /// <value>The type of the master.</value>
        /// 
        public HartMasterType MasterType
        {
            get
            {
                return _MasterType;
            }
            set
            {
                _MasterType = value;
            }

        }

        /// <summary>
        /// Both Initialize overloads reset this to the RecordStandardConfigurationAlarm command
        /// index.
        /// </summary>
        public int AlarmIndexCode { get; set; }
        #endregion
        #region IHartDataSource Members
        /// <summary>
        /// Gets the path for the configuration file.
        /// </summary>
        /// <value>The configuration path.</value>
        public string ConfigurationPath {get; set; }
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public int Address
        {
            // Reads the ADDRESS entry from the identity and parses it with Convert.ToInt16, so "5"
            // gives 5. With no identity or no ADDRESS entry the result is -1; text that is not a
            // number, or a number above 32767, makes Convert throw.
            get
            {
                string strAddress;
                if (Identity != null && Identity.TryGetValue(ConnectionParams.ADDRESS, out strAddress))
                {
                    return Convert.ToInt16(strAddress);
                }
                return -1;
            }
            set
            {
                // Without an identity the assignment is dropped with no error.
                if (Identity != null)
                    Identity.Address = value;
            }
        }
        #endregion

        #region ConfigItemCache

        /// <summary>
        /// Holds values by name for the index items; Dispose disposes every value that implements
        /// IDisposable before clearing the dictionary.
        /// </summary>
        private Dictionary<string, Object> _IndexItemValueCache = new Dictionary<string, object>();
        public void SetIndexItemValue(string name, object value)
        {
            // Adds or replaces the value under the name; a repeated name overwrites the earlier
            // value.
            _IndexItemValueCache[name] = value;
        }

        public object GetIndexItemValue(string name)
        {
            // Returns the stored value, or a boxed integer 0 when the name was never set, so a
            // caller cannot tell a missing entry from a stored 0.
            return _IndexItemValueCache.ContainsKey(name) ? _IndexItemValueCache[name] : 0;
        }

        #endregion
       
        /// <summary>
        /// Counts consecutive non-zero statuses passed to SetCommunicationStatus; a zero status
        /// resets it.
        /// </summary>
        private int _FailCount = 0;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SOLRELIO.HART.HartDataSource"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public HartDataSource(ILogger logger)
            : base(logger)
        {
            // Keeps the logger that Initialize, Read and Write use to report errors and
            // exceptions.
            _Log = logger;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLRELIO.HART.HartDataSource"/> class.
        /// </summary>
        /// <param name="solrelioApplication">The SolreLio Application.</param>
        /// <param name="logger">The logger.</param>
        public HartDataSource(IDPIApplication solrelioApplication, ILogger logger)
            : base(solrelioApplication,logger)
        {
            // Starts at zero, the value SetCommunicationStatus treats as success.
            _CommunicationStatus = 0;
        }

        public HartDataSource(SOLRELIO.Common.NamedProperties connectionProperties, IDPIApplication solrelioApplication, ILogger logger)
            : base(connectionProperties, solrelioApplication, logger)
        {
            // Throws when the properties are null or empty, so the identity built below always has
            // input to work from.
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");

            
            _CommunicationStatus = 0;
            ConnectionProperties = connectionProperties;
            _MasterType = HartMasterType.SecondaryMaster;
            // The identity is built from the same properties, so Address and the serial settings
            // are read from them.
            Identity = new HartDeviceIdentity(connectionProperties);
        }

        /// <summary>
        /// Initializes the specified connection. This method must be called prior to calling <see cref="StartDataSource"/>.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public void Initialize(IChannel channel)
        {
            try
            {
                _CommunicationStatus = 0;
                // Both overloads start with the configuration-alarm command index as the active
                // alarm index.
                AlarmIndexCode = (int)CommandIndex.RecordStandardConfigurationAlarm; ;
                _Channel = channel;
                // The channel is claimed for this data source before the configuration is loaded
                // and before Start runs at the end.
                _Channel.RequestChannel(this);
                _Configuration = new HartConfiguration(ConfigurationPath, SOLRELIOApplication.TypeLoader, _Log);
                // The owning data source is assigned before Initialize, so the configuration has
                // it during its own initialization.
                _Configuration.DataSource = this;
                _Configuration.Initialize();
                // This overload always acts as primary master, unlike the parameterless one, which
                // consults MASTER_TYPE.
                _MasterType = HartMasterType.PrimaryMaster;
                // The identity is rebuilt from ConnectionProperties, replacing the one from the
                // constructor, and marked as a physical device.
                Identity = new HartDeviceIdentity(ConnectionProperties);
                Identity.DeviceType = "PhysicalDevice";
                // The channel starts only after every step above succeeded; an exception earlier
                // leaves it unstarted.
                _Channel.Start();
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is logged and swallowed, so the caller is not
                // told. _Configuration may then remain null, and Read and Write return Bad.
                _Log.Exception("Could not load configuration files ", ex);
            }
        }

        /// <summary>
        /// With disposing true, releases both configurations and every IDisposable value in the
        /// index cache, then empties the cache. Nulling the fields makes a second call skip them.
        /// The base class is disposed in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_Configuration != null)
                {
                    _Configuration.Dispose();
                    _Configuration = null;
                }

                if (_ModbusConfiguration != null)
                {
                    _ModbusConfiguration.Dispose();
                    _ModbusConfiguration = null;
                }

                if (_IndexItemValueCache != null)
                {
                    foreach (var valuePair in _IndexItemValueCache)
                    {
                        var disposable = valuePair.Value as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                        disposable = null;
                    }
                    _IndexItemValueCache.Clear();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes this instance. This method must be called prior to calling <see cref="StartDataSource"/>.
        /// </summary>
        public void Initialize()
        {
            try
            {
                DiagnosticInfo diagnosticInfo = null;
                _CommunicationStatus = 0;
                AlarmIndexCode = (int)CommandIndex.RecordStandardConfigurationAlarm; ;
                
                // The channel comes from the factory, built from the connection properties; the
                // diagnostic info it returns is not used further.
                _Channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, SOLRELIOApplication, out diagnosticInfo);
                // Claims the channel for this data source; unlike Initialize(IChannel), Start is
                // not called here.
                _Channel.RequestChannel(this);

                _Configuration = new HartConfiguration(ConfigurationPath, SOLRELIOApplication.TypeLoader, _Log);
                _Configuration.DataSource = this;
                _Configuration.Initialize();

                // The master type becomes primary only when MASTER_TYPE converts to
                // PrimaryMaster's value. Any other value keeps the current type, such as
                // SecondaryMaster from the connection-properties constructor.
                if (_Channel.ConnectionProperties.ContainsKey("MASTER_TYPE"))
                {
                    var tmpMasterType = Convert.ToInt32(_Channel.ConnectionProperties["MASTER_TYPE"]);
                    if (tmpMasterType == (int)HartMasterType.PrimaryMaster)
                    {
                        _MasterType = HartMasterType.PrimaryMaster;
                    }
                }
                Identity = new HartDeviceIdentity(ConnectionProperties);
                Identity.DeviceType = "PhysicalDevice";
                // FDA and then Modbus configurations are loaded last. LoadModbusConfiguration
                // catches its own errors, so a missing Modbus data source does not abort this
                // method.
                LoadFDAConfiguration();
                LoadModbusConfiguration();
            }
            catch (Exception ex)
            {
                // Errors from the channel factory or the configuration load are logged and
                // swallowed, leaving the later steps undone.
                _Log.Exception("Could not load configuration files ", ex);
            }
        }

        /// <summary>
        /// Sets the state of the communication.
        /// </summary>
        /// <param name="status">The communication status.</param>
        public override void SetCommunicationStatus(int status)
        {
            // A zero status is applied at once and resets the failure counter. A non-zero status
            // is applied only after four earlier failures in a row. Calls one to four leave the
            // previous status in place (count 0 to 3), and the fifth call, with count 4, stores
            // it.
            if (status == 0)
            {
                _CommunicationStatus = status;
                _FailCount = 0;
            }
            if (status != 0)
            {
                if (_FailCount >= 4)
                {
                    _CommunicationStatus = status;
                }
                // The counter keeps rising with each failure until a zero status arrives.
                _FailCount++;
            }
        }
        
        /// <summary>
        /// Finds the device definition's child data source named for Modbus serial RTU or ASCII and
        /// loads that data source's configuration file into _ModbusConfiguration.
        /// </summary>
        private void LoadModbusConfiguration()
        {
            try
            {
                string configPath = null;
                // either serial RTU or ASCII will be true
                var modbusType =
                        from item in DeviceDefinition.DataSources.Children where (item.Name == "solrelio.modbus.serial.rtu" || item.Name == "solrelio.modbus.serial.ascii") select new { item.Name };
                // First throws when neither data source is present; the catch below logs it and
                // _ModbusConfiguration stays null.
                configPath = modbusType.First().Name;


                if (configPath != null)
                {
                    _ModbusConfiguration = new Configuration.Configuration(SOLRELIOApplication.TypeLoader, _Log);
                    // The file path comes from the matching data source in the device definition,
                    // not from this data source's ConfigurationPath.
                    var dataSource = DeviceDefinition.GetDataSource(configPath);
                    _ModbusConfiguration.Load(dataSource.ConfigurationPath);
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged and are not passed back to Initialize.
                _Log.Exception("Exception Captured", ex);
            }
        }

        
        /// <summary>
        /// Sets the connection parameters.
        /// </summary>
        /// <param name="properties">The named properties.</param>
        public override void SetConnectionParameters(NamedProperties properties)
        {
            // Each setting is handled only when both the new and the current properties contain it
            // and the values differ. A changed ADDRESS goes through the Address setter, which
            // updates Identity.Address. The identity's ADDRESS entry is then also replaced if it
            // still differs.
            if (properties.ContainsKey("ADDRESS") && ConnectionProperties.ContainsKey("ADDRESS") && properties["ADDRESS"] != ConnectionProperties["ADDRESS"])
            {
                Address = Convert.ToInt32(properties["ADDRESS"]);
                if (Identity.ContainsKey("ADDRESS") && Identity["ADDRESS"] != properties["ADDRESS"])
                {
                    Identity["ADDRESS"] = properties["ADDRESS"];
                }
            }
            // Baud rate, parity and stop bits only update the identity's matching entry when that
            // entry exists; nothing is sent to the device here.
            if(properties.ContainsKey("BAUDRATE") && ConnectionProperties.ContainsKey("BAUDRATE") && properties["BAUDRATE"] != ConnectionProperties["BAUDRATE"])
            {
                if (Identity.ContainsKey("BAUDRATE") && Identity["BAUDRATE"] != properties["BAUDRATE"])
                {
                    Identity["BAUDRATE"] = properties["BAUDRATE"];
                }
            }

            if (properties.ContainsKey("PARITY") && ConnectionProperties.ContainsKey("PARITY") && properties["PARITY"] != ConnectionProperties["PARITY"])
            {
                if (Identity.ContainsKey("PARITY") && Identity["PARITY"] != properties["PARITY"])
                {
                    Identity["PARITY"] = properties["PARITY"];
                }
            }

            if (properties.ContainsKey("STOP_BITS") && ConnectionProperties.ContainsKey("STOP_BITS") && properties["STOP_BITS"] != ConnectionProperties["STOP_BITS"])
            {
                if (Identity.ContainsKey("STOP_BITS") && Identity["STOP_BITS"] != properties["STOP_BITS"])
                {
                    Identity["STOP_BITS"] = properties["STOP_BITS"];
                }
            }
            
            // The base class then applies the whole property set, after the identity has been
            // updated.
            base.SetConnectionParameters(properties);
        }

        /// <summary>
        /// Reads one or more parameters from a device and returns their values. 
        /// </summary>
        /// <param name="context">The operation context.</param>
        /// <param name="itemsToRead">An array containing names of the items to be read.</param>
        /// <param name="values">An array of values read from the specified item(s).</param>
        /// <param name="diagnosticInfos">An array containing error information associated with each item.</param>
        /// <returns>A status code that indicates the overall result of the read operation.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResult[] values, out DiagnosticInfo[] diagnosticInfos)
        {
            // Throws on a null context or a null or empty item list, before any output arrays are
            // created.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode resultStatusCode = StatusCode.Good;
            // Output arrays line up with itemsToRead by position; each result is written at the
            // index that IndexOf returns for its item or name.
            values = new ItemValueResult[itemsToRead.Count];
            diagnosticInfos = new DiagnosticInfo[itemsToRead.Count];

            ItemValueResultCollection itemValueResults = new ItemValueResultCollection();
            try
            {   
                foreach (var item in itemsToRead)
                {
                    ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier(item.Name));
                    // Each item starts as BadNotSupported, which is what the caller sees for items
                    // that are neither cached nor mapped to a read command.
                    itemValueResult.StatusCode = StatusCode.BadNotSupported;
                    // add the default value/status code
                    int index = itemsToRead.IndexOf(item);
                    if (index < itemsToRead.Count)
                    {
                        values[index] = itemValueResult;
                        itemValueResults.Add(itemValueResult);
                    }
                }
                // Items already in the parameter cache are answered from it with status Good and
                // are not sent to the device.
                var cachedItems = GetCachedParameters(itemsToRead);
                if (cachedItems != null)
                {
                    foreach (var item in cachedItems)
                    {
                        if (item == null)
                            continue;

                        if (itemsToRead.Contains(item.Name))
                        {
                            // The result object created above is reused, so values and
                            // itemValueResults both see the cached value.
                            ItemValueResult itemResult = itemValueResults[item.Name];
                            itemResult.Value = GetCachedParameterData(item.Name);
                            itemResult.StatusCode = StatusCode.Good;
                            //update the results array
                            int resultIndex = itemsToRead.IndexOf(item.Name);
                            if (resultIndex < values.Length)
                            {
                                values[resultIndex] = itemResult;
                            }
                        }
                    }
                }

                // Only items missing from the cache are grouped and read from the device.
                var nonCachedItems = GetNonCachedParameters(itemsToRead);

                // group the items by command
                Dictionary<string, List<string>> itemGroups = new Dictionary<string, List<string>>();

                foreach (var item in nonCachedItems)
                {
                    // Checked for each item; a null configuration ends the read with Bad, leaving
                    // the remaining items at their defaults.
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }

                    HartParamInfo info = _Configuration.GetReadCommandNameForItem(item.Name);
                    // Items the configuration cannot map to a read command are logged and skipped,
                    // keeping their BadNotSupported default.
                    if (info == null || string.IsNullOrEmpty(info.CommandName))
                    {
                        _Log.Error(string.Format("HartDataSource::Read: Item not available {0}", item.Name));
                        continue;
                    }

                    // Groups item names under the command that reads them and drops repeated
                    // names, so each command is sent once. For example, items A and B served by
                    // one command and C by another give two groups and two device reads.
                    if (itemGroups.ContainsKey(info.CommandName))
                    {
                        if(!itemGroups[info.CommandName].Contains(item.Name))
                            itemGroups[info.CommandName].Add(item.Name);
                    }
                    else
                    {
                        var list = new List<string>();
                        list.Add(item.Name);
                        itemGroups.Add(info.CommandName, list);
                    }

                }

                foreach (var cmdName in itemGroups.Keys)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }

                    // A command name with no command object is skipped without a log; its items
                    // keep their defaults and the overall status is unchanged.
                    HartCommand command = _Configuration.GetCommandByName(cmdName);
                    if (command != null)
                    {
                        ItemCollection itemsForCommand = new ItemCollection();
                        //create an new collection containing the items for the specific command
                        foreach (var itemName in itemGroups[cmdName])
                        {
                            var item = new Item();
                            item.Name = itemName;
                            itemsForCommand.Add(item);
                        }
                        ItemValueResultCollection valuesForCommand = null;
                        DiagnosticInfoCollection infosForCommand = null;
                        // One device transaction covers every item in the group, and its status
                        // applies to all of them.
                        var tmpState = command.Read(context, itemsForCommand, out valuesForCommand, out infosForCommand);
                        // Any error status becomes the overall result. A later failing command
                        // overwrites an earlier one, and a later good one does not reset it.
                        if (StatusCode.IsError(tmpState.Code ))
                        {
                            resultStatusCode = tmpState;
                        }

                        foreach (var itemValueResult in itemsForCommand)
                        {
                            var index = itemsToRead.IndexOf(itemValueResult.Name);

                            if (index < values.Length)
                            {
                                // The command's result object replaces the default when present;
                                // the cache is refreshed only when the whole command reported
                                // Good.
                                if (valuesForCommand != null && valuesForCommand.Contains(itemValueResult.Name) && valuesForCommand[itemValueResult.Name] != null)
                                {
                                    values[index] = valuesForCommand[itemValueResult.Name];
                                    if (StatusCode.IsGood(tmpState))
                                    {
                                        SetCachedParameterData(itemValueResult.Name,
                                                               valuesForCommand[itemValueResult.Name].Value);
                                    }
                                }
                                // Every item in the group gets the command's status, even when the
                                // command returned no value for it. In that case the default
                                // result object keeps its empty value.
                                values[index].StatusCode = tmpState;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                _Log.Exception("Hart DataSOurce Read Error", ex);
                // Any exception ends the read with BadUnexpectedError; results already filled in
                // stay in the arrays.
                resultStatusCode = StatusCode.BadUnexpectedError;
            }

            return resultStatusCode;
        }

        /// <summary>
        /// Follows the same flow as the array overload, but keeps results in a collection addressed
        /// by item name. The diagnostics passed out are those of the last command read.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode resultStatusCode = StatusCode.Good;
            diagnosticInfo = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();
            try
            {
                Dictionary<string, List<string>> itemGroups = new Dictionary<string, List<string>>();

                foreach (var item in itemsToRead)
                {
                    
                    // The default result gets no status here, unlike the array overload's
                    // BadNotSupported.
                    ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier(item.Name));
                    //add the default item value/status code
                    values.Add(itemValueResult);
                }
                var cachedItems = GetCachedParameters(itemsToRead);
                if (cachedItems != null)
                {
                    foreach (var item in cachedItems)
                    {
                        if (item == null)
                            continue;

                        if (values.Contains(item.Name))
                        {
                            ItemValueResult itemValueResult = values[item.Name];
                            // The cached value is written into the existing result object in
                            // place, marked Good.
                            itemValueResult.Value = GetCachedParameterData(item.Name);
                            itemValueResult.StatusCode = StatusCode.Good;
                        }
                    }
                }

                var nonCachedItems = GetNonCachedParameters(itemsToRead);
                
                // group the items by command
                
                foreach (var item in nonCachedItems)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }
                    
                    // Null entries in the non-cached list are skipped.
                    if (item == null)
                    {
                        continue;
                    }
                    HartParamInfo info = _Configuration.GetReadCommandNameForItem(item.Name);
                    if (info == null || string.IsNullOrEmpty(info.CommandName))
                    {
                        _Log.Error(string.Format("HartDataSource::Read: Item not available {0}", item.Name));
                        continue;
                    }

                    if (itemGroups.ContainsKey(info.CommandName))
                    {
                        if (!itemGroups[info.CommandName].Contains(item.Name))
                            itemGroups[info.CommandName].Add(item.Name);
                    }
                    else
                    {
                        var list = new List<string>();
                        list.Add(item.Name);
                        itemGroups.Add(info.CommandName, list);
                    }
                }
                
                foreach (var cmdName in itemGroups.Keys)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }
                    HartCommand command = _Configuration.GetCommandByName(cmdName);
                    if (command != null)
                    {
                        ItemCollection itemsForCommand = new ItemCollection();
                        //create an new collection containing the items for the specific command
                        foreach (var itemName in itemGroups[cmdName])
                        {
                            var item = new Item();
                            item.Name = itemName;
                            itemsForCommand.Add(item);
                        }
                        ItemValueResultCollection valuesForCommand;
                        // Passing diagnosticInfo straight in replaces the collection created
                        // above, so after several commands only the last command's diagnostics
                        // remain.
                        var tmpState = command.Read(context, itemsForCommand, out valuesForCommand, out diagnosticInfo);
                        if (StatusCode.IsError(tmpState))
                        {
                            resultStatusCode = tmpState;
                        }
                        //Merge the result into the actual item values.
                        foreach(var reqdItem in itemsForCommand)
                        {
                            // Merges by name into the result created at the start, copying only
                            // the value, not the command's result object.
                            var itemValueResult = values[reqdItem.Name];
                            if (valuesForCommand != null && valuesForCommand.Contains(reqdItem.Name) && valuesForCommand[reqdItem.Name] != null  )
                            {
                                itemValueResult.Value = valuesForCommand[reqdItem.Name].Value;
                                if (StatusCode.IsGood(tmpState))
                                {
                                    SetCachedParameterData(reqdItem.Name, itemValueResult.Value);
                                }
                            }

                            // Every item in the group takes the command status whether or not a
                            // value came back for it.
                            itemValueResult.StatusCode = tmpState;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("HartDataSource Read Exception ", ex);
                // Any exception ends the read with BadUnexpectedError; values merged so far remain
                // in the collection.
                resultStatusCode = StatusCode.BadUnexpectedError;
            }
            return resultStatusCode;

        }

        /// <summary>
        /// Writes grouped item values through their HART write commands and reports a status for
        /// each item name. diagnosticInfo stays null unless a command runs; it then holds the
        /// diagnostics of the last command written.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode resultStatusCode = StatusCode.Good;
            diagnosticInfo = null;
            results = new ItemResultCollection();
            Dictionary<string, List<string>> itemGroups = new Dictionary<string, List<string>>();

            foreach (var item in itemsToWrite)
            {
                ItemResult itemResult = new ItemResult();
                itemResult.Name = item.Name;
                // Every result starts Bad, so items that never reach a command report Bad,
                // including items left after an early return.
                itemResult.StatusCode = StatusCode.Bad;
                results.Add(itemResult);
            }

            try
            {
                

                foreach (var item in itemsToWrite)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }
                    HartParamInfo info = _Configuration.GetWriteCommandNameForItem(item.Name);

                    // One item with no write command stops the whole write before anything is sent.
                    if (info == null)
                    {
                        return StatusCode.Bad;
                    }

                    if (itemGroups.ContainsKey(info.CommandName))
                    {
                        if (!itemGroups[info.CommandName].Contains(item.Name))
                            itemGroups[info.CommandName].Add(item.Name);
                    }
                    else
                    {
                        var list = new List<string>();
                        list.Add(item.Name);
                        itemGroups.Add(info.CommandName, list);
                    }
                }

                foreach (var cmdName in itemGroups.Keys)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }
                    HartCommand command = _Configuration.GetCommandByName(cmdName);
                    if (command != null)
                    {
                        ItemValueCollection itemsForCommand = new ItemValueCollection();
                        //create an new collection containing the items for the specific command
                        foreach (var itemName in itemGroups[cmdName])
                        {
                            // Each grouped name is looked up in itemsToWrite, so the command
                            // receives the caller's values.
                            itemsForCommand.Add(itemsToWrite[itemName]);
                        }
                        ItemResultCollection valuesForCommand;
                        var tmpState = command.Write(context, itemsForCommand, out valuesForCommand, out diagnosticInfo);

                        // Every command other than ReadWriteModbusOverHartDataCommand sets
                        // IsSameHost to true; that named command leaves it as it was.
                        if (command.Name != "ReadWriteModbusOverHartDataCommand")
                        {
                            IsSameHost = true;
                        }

                        //merge the write results into the actual item values.
                        foreach (var item in itemsForCommand)
                        {
                            // A command may add items of its own (SeverityWriteHartCommand adds the
                            // alarm index); only the caller's items have results.
                            if (!results.Contains(item.Name)) continue;
                            ItemResult itemResult = results[item.Name];
                            itemResult.StatusCode = tmpState;
                            if (StatusCode.IsGood(tmpState))
                            {
                                // The cache takes the written value only when the command reported
                                // Good.
                                SetCachedParameterData(item.Name, item.Value);
                            }
                        }

                        if (StatusCode.IsError(tmpState))
                        {
                            resultStatusCode = tmpState;
                        }
                    }
                    else
                    {
                        // A command name with no command object marks the overall result Bad; its
                        // items keep their Bad default.
                        resultStatusCode = StatusCode.Bad;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("HartDataSOurce Write Error ", ex);
                // Any exception ends the write with BadUnexpectedError; commands already sent are
                // not undone.
                resultStatusCode = StatusCode.BadUnexpectedError;
            }
            return resultStatusCode;

        }

        /// <summary>
        /// Matches results to itemsToWrite by position. A null or short results array is accepted,
        /// and slots it lacks are skipped. Command diagnostics are not passed back through
        /// diagnosticInfos.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode resultStatusCode = StatusCode.Good;

            Dictionary<string, List<string>> itemGroups = new Dictionary<string, List<string>>();

            foreach (var item in itemsToWrite)
            {
                var index = itemsToWrite.IndexOf(item);
                if (results != null && index < results.Length)
                {
                    ItemResult itemResult = new ItemResult();
                    itemResult.Name = item.Name;
                    itemResult.StatusCode = StatusCode.Bad;
                    results[index] = itemResult;
                }
            }

            try
            {

                foreach (var item in itemsToWrite)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }
                    HartParamInfo info = _Configuration.GetWriteCommandNameForItem(item.Name);

                    if (info == null)
                    {
                        _Log.Error(string.Format("HartDataSource::Write: HartParamInfo is NULL for item {0}", item.Name));
                        // Unlike the collection overload, an unmapped item is logged and ends the
                        // write with BadNotSupported, before any command is sent.
                        return StatusCode.BadNotSupported;
                    }

                    if (itemGroups.ContainsKey(info.CommandName))
                    {
                        if (!itemGroups[info.CommandName].Contains(item.Name))
                            itemGroups[info.CommandName].Add(item.Name);
                    }
                    else
                    {
                        var list = new List<string>();
                        list.Add(item.Name);
                        itemGroups.Add(info.CommandName, list);
                    }
                }

                foreach (var cmdName in itemGroups.Keys)
                {
                    if (_Configuration == null)
                    {
                        return StatusCode.Bad;
                    }
                    HartCommand command = _Configuration.GetCommandByName(cmdName);
                    if (command != null)
                    {
                        ItemValueCollection itemsForCommand = new ItemValueCollection();
                        //create an new collection containing the items for the specific command
                        foreach (var itemName in itemGroups[cmdName])
                        {
                            itemsForCommand.Add(itemsToWrite[itemName]);
                        }
                        ItemResultCollection valuesForCommand = null;
                        DiagnosticInfoCollection infosForCommand = null;

                        var tmpState = command.Write(context, itemsForCommand, out valuesForCommand, out infosForCommand);

                        if (command.Name != "ReadWriteModbusOverHartDataCommand")
                        {
                            this.IsSameHost = true;
                        }

                        //merge the write results into the actual item values.
                        foreach (var itemValue in itemsForCommand)
                        {
                            // Items a command added to its own collection are skipped, since they
                            // are not among the caller's items.
                            if (!itemsToWrite.Contains(itemValue.Name)) continue;
                            var item = itemsToWrite[itemValue.Name];

                            var index = itemsToWrite.IndexOf(item);

                            if (index == -1)
                            {
                                continue;
                            }

                            // The result slot is updated only when it exists; the cache is
                            // refreshed only when the command reported Good.
                            if (results != null && index < results.Length)
                            {
                                ItemResult itemResult = results[index];
                                itemResult.StatusCode = tmpState;
                                if (StatusCode.IsGood(tmpState))
                                {
                                    SetCachedParameterData(item.Name, itemValue.Value);
                                }
                            }
                        }

                        if (StatusCode.IsError(tmpState))
                        {
                            // An error from a later command overwrites the overall result, but a
                            // later success does not reset it.
                            resultStatusCode = tmpState;
                        }
                    }
                    else
                    {
                        resultStatusCode = StatusCode.Bad;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Hart DataSource Write Error ", ex);
                resultStatusCode = StatusCode.BadUnexpectedError;
            }
            return resultStatusCode;
        }

        /// <summary>
        /// Builds the same map from command name to item names that Read and Write build inline,
        /// using the read or write lookup according to cmdType. A null collection or a null
        /// configuration gives an empty map, and unmapped items are logged and left out. For
        /// example, three items where two share one read command give two keys, one holding two
        /// names.
        /// </summary>
        public Dictionary<string, List<string>> GroupItemsByCommand(ItemCollection itemCollection, CommandType cmdType)
        {
            var itemGroups = new Dictionary<string, List<string>>();
            if (itemCollection == null)
                return itemGroups;
            // group the items by command
            

            foreach (var item in itemCollection)
            {
                if (_Configuration == null)
                {
                    return itemGroups;
                }
                // Any cmdType other than Read uses the write lookup.
                HartParamInfo info = cmdType.Equals(CommandType.Read) ? 
                    _Configuration.GetReadCommandNameForItem(item.Name) : 
                    _Configuration.GetWriteCommandNameForItem(item.Name);

                if (info == null || string.IsNullOrEmpty(info.CommandName))
                {
                    _Log.Error(string.Format("HartDataSource::GroupItemsByCommand:Item not available {0}", item.Name));
                    continue;
                }

                if (itemGroups.ContainsKey(info.CommandName))
                {
                    // A repeated item name is added only once to its command's list.
                    if (!itemGroups[info.CommandName].Contains(item.Name))
                        itemGroups[info.CommandName].Add(item.Name);
                }
                else
                {
                    var list = new List<string>();
                    list.Add(item.Name);
                    itemGroups.Add(info.CommandName, list);
                }

            }

            return itemGroups;
        }
    }
}
