/*
 * Drives one Modbus device as a data source. Initialize loads the device configuration, gets a
 * channel, and fills four name-keyed registries from configuration sections: read commands, write
 * commands and the two kinds of converter. The item-level Read groups the requested items by the
 * read command named in each item's definition. Each command expands its items into Modbus items,
 * which are read in as few contiguous frames as possible per location type; the whole batch result
 * then goes back to each command to build the caller's values. Writes go item by item to the write
 * command named in the item's definition. The Modbus-level Read and Write overloads build frames
 * and send them over the same channel, applying the same reply checks.
 */
using System;
using System.Collections.Generic;
using InversionOfControl;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.DataAccess;
using SOLRELIO.Network;
using System.IO;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.Modbus
{
    public class ModbusDataSource : DataSource, IModbusDataSource
    {
        #region "Properties"

        /// <summary>
        /// Set by the first constructor, then replaced in Initialize by a fresh instance loaded
        /// from ConfigurationPath, so the loaded one is what registration and item lookups use.
        /// </summary>
        protected IModbusDeviceConfiguration _Configuration;

        /// <summary>
        /// Created in Initialize with this data source passed in; it turns a run of Modbus items
        /// into one read request frame.
        /// </summary>
        protected IModbusReadRequestFrameBuilder _ReadFrameBuilder;

        /// <summary>
        /// Created in Initialize; it builds the request frame for a single item or for a whole
        /// collection of items.
        /// </summary>
        protected IModbusWriteRequestFrameBuilder _WriteFrameBuilder;

        /// <summary>
        /// Turns a read request frame into the bytes placed in the channel query's Data.
        /// </summary>
        IModbusMessageBuilder _ReadMessageBuilder = new ModbusReadRequestMessageBuilder();

        /// <summary>
        /// Counterpart of the read message builder, used only by the frame-level Write.
        /// </summary>
        IModbusMessageBuilder _WriteMessageBuilder = new ModbusWriteRequestMessageBuilder();

        /// <summary>
        /// Shared by the frame-level Read and Write to turn the raw channel reply into a
        /// ModbusFrame whose slave address, function code and error flag are then checked.
        /// </summary>
        IModbusMessageParser _MessageParser = new ModbusResponseMessageParser();

        /// <summary>
        /// Keyed by the Name of each readCommandSection element. Assigning an existing name
        /// replaces the earlier command, so the last definition with a given name wins.
        /// </summary>
        private Dictionary<string, IReadCommand> _ReadCommandDictionay = new Dictionary<string, IReadCommand>();

        /// <summary>
        /// Keyed by write command name; item definitions refer to these names through their
        /// WriteCommand property.
        /// </summary>
        private Dictionary<string, IWriteCommand> _WriteCommandDictionay = new Dictionary<string, IWriteCommand>();

        /// <summary>
        /// Filled from hostToDeviceConverterSection. Each converter is initialized before it is
        /// stored here.
        /// </summary>
        private Dictionary<string, IHostToDeviceConverter> _HostToDeviceConvertorDictionay = new Dictionary<string, IHostToDeviceConverter>();

        /// <summary>
        /// Filled from deviceToHostConverterSection. As with the other registries, the last
        /// registration under a name wins.
        /// </summary>
        private Dictionary<string, IDeviceToHostConverter> _DeviceToHostConvertorDictionay = new Dictionary<string, IDeviceToHostConverter>();

        /// <summary>
        /// Must be set before Initialize, which passes it to the configuration's Load.
        /// </summary>
        public string ConfigurationPath { get; set; }

        #endregion // Properties

        #region "Constructors"

        /// <summary>
        /// Takes its identity from deviceIdentifier rather than from connection properties; the
        /// base setup comes from the two-argument constructor.
        /// </summary>
        public ModbusDataSource(IModbusDeviceConfiguration modbusDeviceConfiguration, DeviceIdentity deviceIdentifier, IDPIApplication solrelioApplication, ILogger logger)
            : this(solrelioApplication, logger)
        {
            // The logger is assigned before the Guard checks so that the Info message below can be
            // written.
            _Log = logger;
            Guard.ArgumentNotNull(modbusDeviceConfiguration, "modbusDeviceConfiguration");
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            _Log.Info("ModbusDataSource :: Data Source created for " + deviceIdentifier.ToString());
            this.Identity = deviceIdentifier;
            // The as-cast leaves the field null if the argument is a different
            // IModbusDeviceConfiguration type. Initialize overwrites the field in any case.
            _Configuration = modbusDeviceConfiguration as ModbusDeviceConfiguration;
        }

        /// <summary>
        /// Reads and writes the slave address kept in Identity, so Identity must be set before this
        /// property is used; the frame builders receive this address.
        /// </summary>
        public int Address
        {
            get { return this.Identity.Address; }
            set { this.Identity.Address = value; }
        }


        /// <summary>
        /// Leaves Identity unset; the caller or a later step must provide it before Address is
        /// used.
        /// </summary>
        public ModbusDataSource(IDPIApplication solrelioApplication, ILogger logger) : base(solrelioApplication, logger)
        { }

        #endregion // Constructors

        #region "Initialisation"


        /// <summary>
        /// The order matters: the configuration must be loaded and initialized before the Register
        /// methods read its sections. A failing registration throws and ends Initialize part way
        /// through.
        /// </summary>
        public void Initialize()
        {
            // A new configuration object replaces any passed to the constructor, using the
            // application's type loader so configured types can be resolved by name.
            _Configuration = new ModbusDeviceConfiguration(this.SOLRELIOApplication.TypeLoader, _Log);
            DiagnosticInfo diagnosticInfo = null;
            // Uses the current ConnectionProperties; when no channel comes back, the data source
            // is still set up, but the frame-level Read and Write rely on _Channel.
            _Channel = ChannelFactory.GetChannel(new OperationContext(), this.ConnectionProperties, this.SOLRELIOApplication, out diagnosticInfo);
            if (_Channel != null)
                _Channel.RequestChannel(this);

            // Loading happens after the channel request, so a bad ConfigurationPath fails only
            // after the channel has been requested for this source.
            _Configuration.Load(this.ConfigurationPath);
            
            this._ReadFrameBuilder = new ModbusReadRequestFrameBuilder(this);
            this._WriteFrameBuilder = new ModbusWriteRequestFrameBuilder(this, _Log);
            // Initialize runs after the frame builders are created and before any section is read
            // for registration.
            this._Configuration.Initialize();
            // The read commands go first, then the write commands, then device-to-host and
            // host-to-device converters; each registry is filled from its own configuration
            // section.
            this.RegisterReadHander();
            this.RegisterWriteHander();
            this.RegisterDeviceToHostConverter();
            this.RegisterHostToDeviceConvertor();

            // Called last, after all four registries are filled.
            LoadFDAConfiguration();
        }

        /// <summary>
        /// Exposes the configuration loaded by Initialize; ExecuteTask reads task definitions
        /// through it.
        /// </summary>
        public IModbusDeviceConfiguration ModbusConfiguration
        {
            get
            {
                return _Configuration;
            }
        }

        #endregion // Initialization

        #region "Register Handler"

        /// <summary>
        /// Returns the converter registered under name. The lookup uses the Dictionary indexer, so
        /// a name that was never registered raises KeyNotFoundException; the ConfigurationException
        /// covers a name registered with a null value.
        /// </summary>
        public IHostToDeviceConverter GetHostToDeviceConvertor(string name)
        {
            IHostToDeviceConverter deviceToHostHandler = _HostToDeviceConvertorDictionay[name];

            if (deviceToHostHandler == null)
            {
                throw new ConfigurationException(5104, name + " Host to Device Converter not found");
            }

            return deviceToHostHandler;
        }

        /// <summary>
        /// Same lookup rules as the host-to-device getter, applied to the device-to-host registry.
        /// </summary>
        public IDeviceToHostConverter GetDeviceToHostConvertor(string name)
        {
            IDeviceToHostConverter deviceToHostHandler = _DeviceToHostConvertorDictionay[name];

            if (deviceToHostHandler == null)
            {
                throw new ConfigurationException(5104, name + " Device To Host Converter not found");
            }

            return deviceToHostHandler;
        }

        /// <summary>
        /// Used by the item-level Read both to expand items and to produce the final results, so
        /// every command name in an item definition must be registered.
        /// </summary>
        public IReadCommand GetReadCommand(string name)
        {
            IReadCommand readCommand = _ReadCommandDictionay[name];

            if (readCommand == null)
            {
                throw new ConfigurationException(5104, name + " Read handler not found");
            }

            return readCommand;
        }

        /// <summary>
        /// Resolves the item's definition from the configuration, then its WriteCommand name in the
        /// write registry; a missing definition or name fails here, before any frame is built.
        /// </summary>
        protected IWriteCommand GetWriteCommandForItem(string itemName)
        {
            ModbusCommandDefinition modbusCommandDefinition = this._Configuration.GetDataItemDefinition(itemName);

            return this.GetWriteCommand(modbusCommandDefinition.WriteCommand);
        }

        /// <summary>
        /// An unknown name raises KeyNotFoundException from the dictionary indexer; a registered
        /// null raises ConfigurationException 5104.
        /// </summary>
        public IWriteCommand GetWriteCommand(string name)
        {
            IWriteCommand writeCommand = _WriteCommandDictionay[name];

            if (writeCommand == null)
            {
                throw new ConfigurationException(5104, name + " Write handler not found");
            }
            return writeCommand;
        }

        #endregion // Register Handler

        #region "Modbus Operation-"

        /// <summary>
        /// Wraps the single item in a one-element collection and returns element 0 of the
        /// collection results. The initial returnStatus is not what gets returned: the status comes
        /// from the collection Read.
        /// </summary>
        public StatusCode Read(OperationContext context,  ModbusItem item, out ModbusItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnStatus = new StatusCode(5100);
            result = null;
            diagnosticInfo = null;
            ModbusItemCollection  itemCollection= new ModbusItemCollection();
            DiagnosticInfoCollection infoCollection = null;
            ModbusItemValueResultCollection resultCollection = null;
            itemCollection.Add(item);
            // The collection overload always adds one result and one diagnostic per input item, so
            // index 0 exists here.
            StatusCode sc = this.Read(context, itemCollection, out resultCollection, out infoCollection);
            diagnosticInfo = infoCollection[0];
            result = resultCollection[0];
            return sc;

        }

        /// <summary>
        /// Results and diagnostics are created first, one per input item in input order; later
        /// steps find an item's slot by its tag name. The returned status is that of the last frame
        /// sent, while each item's own frame status is stored in its result.
        /// </summary>
        public StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection)
        {
            StatusCode returnStatus = StatusCode.Bad;
            infoCollection = new DiagnosticInfoCollection();
            resultCollection = new ModbusItemValueResultCollection();
            // Items are split by location type because one frame can read only one table. Each set
            // is ordered by ModbusAddressCompare, and SortedSet keeps only one of any items that
            // comparer treats as equal.
            Dictionary<LocationType, SortedSet<ModbusItem>> locationCollection = new Dictionary<LocationType, SortedSet<ModbusItem>>();
            List<ModbusItemCollection> frameCollection = new List<ModbusItemCollection>();
            // Results and diagnostics are added before grouping, so an item that fails to group
            // still has a result with no value.
            foreach (ModbusItem item in itemCollection)
            {
                resultCollection.Add(new ModbusItemValueResult(item.Tag));
                infoCollection.Add(new DiagnosticInfo());
                try
                {
                    if (!locationCollection.ContainsKey(item.Tag.LocationType))
                    {
                        // The first item of a location type creates its sorted set; later items of
                        // that type join it.
                        locationCollection.Add(item.Tag.LocationType, new SortedSet<ModbusItem>(new ModbusAddressCompare()));
                    }
                    locationCollection[item.Tag.LocationType].Add(item);
                }
                catch (Exception ex)
                {
                    _Log.Exception("ModbusDataSource :: Read : Error in LocationDictionary", ex);
                }
            }
            // Each location type is split into frames and read on its own; frameCollection is
            // rebuilt for every type.
            foreach (KeyValuePair<LocationType, SortedSet<ModbusItem>> kvPair in locationCollection)
            {
                frameCollection = new List<ModbusItemCollection>();
                ModbusItemCollection currentList = null;
                // currentReadAddress holds the address right after the previous item. The first
                // item starts a frame unless its address happens to equal this starting value.
                int currentReadAddress = -123;
                foreach (ModbusItem item in kvPair.Value)
                {
                    // A gap breaks the run. For example, a register item at 10 with Length 4 sets
                    // the next address to 12: an item at 12 joins the frame, but an item at 14
                    // starts a new one.
                    if (currentReadAddress != item.Tag.Address)
                    {
                        currentList = new ModbusItemCollection();
                        frameCollection.Add(currentList);
                    }
                    currentList.Add(item);
                    // Bit tables advance one address per item. Register tables advance by Length /
                    // 2, since Length counts bytes and each register holds two; an odd Length is
                    // rounded down by the integer division.
                    if (kvPair.Key == LocationType.Coil || kvPair.Key == LocationType.InputBit)
                        currentReadAddress = item.Tag.Address + 1;
                    else
                        currentReadAddress = item.Tag.Address + item.Tag.Length / 2;
                }
              
                // Each frame is built and sent on its own. A ConfigurationException ends only that
                // frame, and the remaining frames are still read.
                foreach (ModbusItemCollection itemList in frameCollection)
                {
                    DiagnosticInfo diagnosticInfo = null;
                    ModbusFrame responseFrame = null;
                    ModbusFrame requestFrame = null;
                    try
                    {
                        // Address is the slave address from Identity, and itemList is one
                        // contiguous run of a single location type.
                        requestFrame = this._ReadFrameBuilder.BuildFrame(Address, itemList);
                        // This calls the frame-level Read, which sends the request over the
                        // channel and checks the reply.
                        returnStatus = Read(context, requestFrame, out responseFrame, out diagnosticInfo);
                        // Every item in the frame shares the frame's status and diagnostic, even
                        // when its value cannot be sliced out below.
                        foreach (ModbusItem item in itemList)
                        {
                            int index = resultCollection.IndexOf(item.Tag.Name);
                            resultCollection[index].StatusCode = returnStatus;
                            infoCollection[index] = diagnosticInfo;
                        }
                        // Values are extracted only on a Good status with data present; otherwise
                        // the items keep their status and no value.
                        if (StatusCode.IsGood(returnStatus) && responseFrame != null && responseFrame.Data != null)
                        {
                            int organizingOffset = 0;
                            int dataArrayOffset = 0;
                            foreach (ModbusItem item in itemList)
                            {
                                MemoryStream memStream = null;
                                // For bit tables, dataArrayOffset counts bits across the reply.
                                // For the tenth coil, offset 9 gives byte 1 and mask 1 << 1 =
                                // 0x02.
                                if (kvPair.Key == LocationType.Coil || kvPair.Key == LocationType.InputBit)
                                {
                                    // organizingOffset is reused here as the byte index of the
                                    // bit; in the register branch it is a running byte position
                                    // instead.
                                    organizingOffset = dataArrayOffset / 8;
                                    byte mask = 1;
                                    // Bits are taken least significant first within each byte. The
                                    // value is returned as a single byte: 0x01 when the bit is
                                    // set, 0x00 otherwise.
                                    mask = (byte)(mask << (dataArrayOffset % 8));
                                    byte value = 0x00;
                                    if ((responseFrame.Data[organizingOffset] & mask) == mask)
                                        value = 0x01;
                                    memStream = new MemoryStream();
                                    memStream.WriteByte(value);
                                    memStream.Position = 0;
                                    dataArrayOffset++;
                                }
                                else
                                {
                                    try
                                    {
                                        // Registers are sliced in order by their byte lengths.
                                        // Items of Length 2 and 4 take bytes 0 to 1 and 2 to 5. A
                                        // slice past the end of Data makes the constructor throw,
                                        // and the item's value stays null.
                                        memStream = new MemoryStream(responseFrame.Data, organizingOffset, item.Tag.Length);
                                        organizingOffset += item.Tag.Length;
                                    }
                                    catch (Exception ex)
                                    {
                                        _Log.Exception("ModbusDataSource :: Read : Item Tag :", ex);
                                        _Log.Error(item.Tag.ToString());
                                    }
                                }
                                // A null stream (a failed slice) gives a null value, which the
                                // item-level Read later treats as a missing value.
                                resultCollection[resultCollection.IndexOf(item.Tag.Name)].Value = (memStream == null) ? null : memStream.ToArray();
                            }
                        }
                    }
                    catch (ConfigurationException ex)
                    {
                        _Log.Exception(" ModbusDataSource :: Read :Failed to Read Data:" , ex);
                    }
                }
            }

            // This is the status of the last frame read, or Bad when nothing was grouped.
            return returnStatus;
        }

        /// <summary>
        /// Sends one request frame and checks the reply. This overload also sets the device's
        /// communication status: Offline on the codes handled below and on short replies, Online
        /// once a reply parses without an error frame.
        /// </summary>
        public StatusCode Read(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            resFrame = null;
            diagnosticInfo = new DiagnosticInfo();
            // ReadDelay and RetryDelay come from the base data source and are handed to the
            // channel with the query.
            var channelQuery = new ChannelQuery
            {
                Context = context,
                Delay = base.ReadDelay,
                RetryDelay = base.RetryDelay
            };

            diagnosticInfo = new DiagnosticInfo();
            
            // Build Read Message
            channelQuery.Data = _ReadMessageBuilder.BuildMessage(reqFrame);

            // Execute Query
            var response= this._Channel.ExecuteQuerySync(channelQuery);

            // The channel's status is taken first; the switch below may replace it after looking
            // at the data.
            status = response.StatusCode;
            // A diagnostic is always returned, built from the status when the channel gives none.
            diagnosticInfo = (response.DiagnosticInfo != null) ? response.DiagnosticInfo : new DiagnosticInfo(status);
            // Code 0 is the only case that reads the reply; the other cases only log, and some
            // mark the device Offline.
            switch (response.StatusCode.Code)
            {
                case 0:
                    // Success from the channel but no bytes counts as an offline device and status
                    // 5100.
                    if (response.Data == null)
                    {
                        _Log.Debug("ModbusDataSource :: Read : Failed to get data from device..  Null data error");
                        SetCommunicationStatus(CommunicationStatus.Offline);
                        status = new StatusCode(5100);
                    }
                    else if (response.Data != null && response.Data.Length <= 3)
                    {
                        // A reply of three bytes or fewer is treated as too short to parse, for
                        // example 2 bytes; it gives Offline and 5100.
                        SetCommunicationStatus(CommunicationStatus.Offline);
                        _Log.Debug("ModbusDataSource :: Read : Failed to get data from device..  Insufficient data error. Data received " + response.Data.Length);
                        status = new StatusCode(5100);
                    }
                    // Verify respose
                    else
                    {
                        try
                        {
                            // Status 0 is set after parsing and may be lowered by the checks that
                            // follow.
                            resFrame = this._MessageParser.Parse(response.Data);
                            status =new StatusCode(0);
                            // A reply must echo the request's slave address and function code. A
                            // mismatch sets 5100 but does not stop the block, so without an error
                            // frame the device is still marked Online.
                            if (reqFrame.SlaveAddress != resFrame.SlaveAddress || reqFrame.FunctionCode != resFrame.FunctionCode)
                            {
                                _Log.Debug("ModbusDataSource :: Read : Failed to get data from device.. Invalied response");
                                status = new StatusCode(5100);
                            }
                            // A Modbus exception reply is turned into a ModbusException, which the
                            // catch below turns into status 5100 without marking Online.
                            if (resFrame.IsErrorFrame)
                            {
                                throw new ModbusException(resFrame.ErrorCode);
                            }
                            // Reached only when parsing succeeded and no error frame came back.
                            SetCommunicationStatus(CommunicationStatus.Online);
                        }
                        catch (Exception ex)
                        {
                            _Log.Exception(string.Format("ModbusDataSource :: Read : Exception while parsing Modbus frame data, for address {0}", reqFrame.Address), ex);
                            status = new StatusCode(5100);
                        }
                    }
                    break;
                // The logs call 5106 a timeout and 5109 insufficient data. These three codes mark
                // the device Offline; any other non-zero code only logs and keeps the channel's
                // status.
                case 5101:
                    SetCommunicationStatus(CommunicationStatus.Offline);
                    _Log.Debug("ModbusDataSource :: Read : Failed to get data from device.. Error Code " + response.StatusCode);
                    break;
                case 5106:
                    SetCommunicationStatus(CommunicationStatus.Offline);
                    _Log.Debug("ModbusDataSource :: Read : Failed to get data from device due to timeout.. Error Code " + response.StatusCode);
                    break;
                case 5109:
                    SetCommunicationStatus(CommunicationStatus.Offline);
                    _Log.Debug("ModbusDataSource :: Read : Failed to get data from device due to insufficient data.. Error Code " + response.StatusCode);
                    break;
                default:
                    _Log.Debug("ModbusDataSource :: Read : Failed to get data from device.. Error Code " + response.StatusCode);
                    break;
            }
            // Returns 0 only for a parsed, matching, non-error reply; otherwise it returns 5100 or
            // the channel's own code.
            return status;
        }
         
        /// <summary>
        /// Builds one frame for a single item and records both frames in the result. The result
        /// status starts at 5100 and becomes 0 on success or 5111 on an error frame. The returned
        /// status is the frame-level one.
        /// </summary>
        public StatusCode Write(OperationContext context, ModbusItemValue item, out ModbusItemResult result, out DiagnosticInfo info)
        {
            StatusCode returnStatus = StatusCode.Good;
            info = null;
            result = new ModbusItemResult(item.Tag, new StatusCode(5100));
            // The slave address is cast to short for this builder overload; addresses beyond the
            // short range would wrap.
            ModbusFrame requestFrame = _WriteFrameBuilder.BuildFrame((short)Address, item);
            result.RequestFrame = requestFrame;
            try
            {
                ModbusFrame responseFrame = null;
                returnStatus = Write(context, requestFrame, out responseFrame, out info);
                result.ResponseFrame = responseFrame;
                // An error frame marks the result 5111. This check comes before the status check,
                // which can only turn the result Good.
                if (result.ResponseFrame.IsErrorFrame)
                    result.StatusCode = new StatusCode(5111);
                // Because the frame-level Write returns an error frame's own code, a Good status
                // here means no error frame was found.
                if (StatusCode.IsGood(returnStatus))
                    result.StatusCode = new StatusCode(0);
            }
            catch (Exception ex)
            {
                _Log.Exception("ModbusDataSource :: Write : Exception while writing ", ex);
                result.StatusCode = new StatusCode(StatusCode.Bad.Code);
            }
            return returnStatus;
        }

        /// <summary>
        /// Writes the items in one multiple-write frame (FC 15 or 16), so they must follow one
        /// another in one table, starting with the first item; each item gets the frame's status.
        /// </summary>
        public StatusCode Write(OperationContext context, ModbusItemValueCollection itemCollection, out ModbusItemResultCollection resultCollection, out DiagnosticInfoCollection infoCollection)
        {
            resultCollection = new ModbusItemResultCollection();
            infoCollection = new DiagnosticInfoCollection();
            // The whole collection goes into one request frame, so one channel query serves every
            // item.
            ModbusFrame requestFrame = _WriteFrameBuilder.BuildFrame(Address, itemCollection);
            ModbusFrame responseFrame = null;
            DiagnosticInfo diagnosticInfo = null;
            StatusCode returnStatus = Write(context, requestFrame, out responseFrame, out diagnosticInfo);
            foreach (ModbusItemValue item in itemCollection)
            {
                resultCollection.Add(new ModbusItemResult(item.Tag, returnStatus) { RequestFrame = requestFrame, ResponseFrame = responseFrame });
                infoCollection.Add(diagnosticInfo);
            }
            return returnStatus;
        }

        /// <summary>
        /// Sends one write frame and checks the reply the same way Read does, but never changes the
        /// communication status. ConfigurationExceptions raised while building, sending or checking
        /// return their own status and diagnostic at once.
        /// </summary>
        public StatusCode Write(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode status = StatusCode.Bad;
            resFrame = null;
            diagnosticInfo = new DiagnosticInfo();

            // Uses WriteDelay in place of ReadDelay; the retry delay is shared with reads.
            var channelQuery = new ChannelQuery
            {
                Context = context,
                Delay = base.WriteDelay,
                RetryDelay = base.RetryDelay
            };

            IChannelResponse response = null;

            // Only ConfigurationException is caught here; any other exception from the builder or
            // channel goes to the caller.
            try
            {
                // Build Write Message
                channelQuery.Data = _WriteMessageBuilder.BuildMessage(reqFrame);

                // Execute Query
                response = this._Channel.ExecuteQuerySync(channelQuery);

                // A null channel diagnostic is replaced by one built from the status code.
                status = response.StatusCode;
                diagnosticInfo = response.DiagnosticInfo;
                if (diagnosticInfo == null)
                    diagnosticInfo = new DiagnosticInfo(status.Code);
            }
            catch (ConfigurationException ex)
            {
                // The exception carries its own status and diagnostic, which go back in place of
                // the channel's.
                _Log.Debug(ex.ToString() + reqFrame.Address.ToString());
                diagnosticInfo = ex.DiagnosticInfo;
                return ex.StatusCode;
            }

            // As in Read, only code 0 looks at the reply bytes; other codes are logged and
            // returned unchanged.
            switch (response.StatusCode.Code)
            {
                case 0:
                    // Null data gives 5100, as in Read.
                    if (response.Data == null)
                    {
                        _Log.Error("ModbusDataSource :: Write :Device returned null data during write");
                        status = new StatusCode(5100);
                    }
                    else if (response.Data != null && response.Data.Length <= 3)
                    {
                        _Log.Error("ModbusDataSource :: Write :Device returned insufficient data during write Response length : " + response.Data.Length);
                        // Unlike Read, a short reply here gives 5109, the code the logs call
                        // insufficient data.
                        status = new StatusCode(5109);
                    }
                    // Verify respose
                    else
                    {
                        try
                        {
                            // resFrame is set before the checks, so the caller receives the parsed
                            // reply even when it does not match.
                            resFrame = _MessageParser.Parse(response.Data);
                            status = new StatusCode(0);

                            // A mismatched slave address or function code sets 5100, and the
                            // returned frame is still the parsed reply.
                            if (reqFrame.SlaveAddress != resFrame.SlaveAddress || reqFrame.FunctionCode != resFrame.FunctionCode)
                            {
                                _Log.Error("ModbusDataSource :: Write :Failed to get data from device.. Invalied response");
                                status = new StatusCode(5100);
                            }
                            if (resFrame.IsErrorFrame)
                            {
                                _Log.Error("ModbusDataSource :: Write : We got an modbus exception" + reqFrame.Address.ToString());
                                // The Modbus error code becomes the status of a
                                // ConfigurationException; the catch below returns that status
                                // directly.
                                throw new ConfigurationException(new StatusCode(resFrame.ErrorCode));
                            }
                        }
                        catch (ConfigurationException ex)
                        {
                            _Log.Error(ex.ToString() + reqFrame.Address.ToString());
                            diagnosticInfo = ex.DiagnosticInfo;
                            return ex.StatusCode;
                        }
                    }
                    break;
                case 5101:
                    _Log.Error("ModbusDataSource :: Write :Failed to write data to device.. Error Code " + response.StatusCode);
                    break;
                case 5106:
                    _Log.Error("ModbusDataSource :: Write :Failed to write data to from device due to timeout.. Error Code " + response.StatusCode);
                    break;
                case 5109:
                    _Log.Error("ModbusDataSource :: Write :Failed to write data to device due to insufficient data.. Error Code " + response.StatusCode);
                    break;
                default:
                    _Log.Error("ModbusDataSource :: Write :Failed to write data to device.. Error Code " + response.StatusCode);
                    break;
            }
            return status;
        }

        #endregion

        #region Traffic Data
        /// <summary>
        /// Delegates to the channel's traffic buffer; with no channel it returns an empty list
        /// rather than null.
        /// </summary>
        public override List<IOBuffer> GetChannelTrafficData(int position, int count)
        {
            if(_Channel!=null)
                return _Channel.GetChannelTrafficData(position, count);
            else
                return new List<IOBuffer>();
        }
        #endregion
        #region Task
        /// <summary>
        /// On success, the returned diagnostic carries the new task's ID in Data with status Good.
        /// A missing definition or an empty type gives Bad with no task.
        /// </summary>
        public override DiagnosticInfo ExecuteTask(string taskName)
        {
            DiagnosticInfo diagnosticInfo = new DiagnosticInfo() { StatusCode = StatusCode.Bad };
            // Task definitions come from the configuration loaded by Initialize, so this depends
            // on Initialize having run.
            TaskDefinition taskDefinition = this.ModbusConfiguration.GetTaskDefinition(taskName);
            if (taskDefinition == null || string.IsNullOrEmpty(taskDefinition.Type))
                return diagnosticInfo;
            // The task type must have a constructor taking (string name, this data source). A type
            // not derived from SOLRELIOTask yields null and Bad.
            SOLRELIOTask task = Activator.CreateInstance(this.SOLRELIOApplication.TypeLoader.LoadType(taskDefinition.Type), taskDefinition.Name, this) as SOLRELIOTask;
            if (task != null)
            {
                // The task is stored before it starts, so GetTask can find it by ID as soon as the
                // ID is returned.
                _Tasks.Add(task);
                task.Start();
                diagnosticInfo.Data = task.ID;
                diagnosticInfo.StatusCode =  StatusCode.Good;
            }
            return diagnosticInfo;
        }

        /// <summary>
        /// Returns null both for an unknown ID and when the task itself yields null.
        /// </summary>
        public override object GetData(string taskID)
        {
            SOLRELIOTask task = GetTask(taskID);
            if (task != null)
                return task.GetData();
            return null;
        }

        /// <summary>
        /// Unknown or empty IDs give SOLRELIOTaskStatus.Unknown.
        /// </summary>
        public override SOLRELIOTaskStatus GetTaskStatus(string taskID)
        {
            SOLRELIOTask task = GetTask(taskID);
            if (task != null)
                return task.GetTaskStatus();
            return SOLRELIOTaskStatus.Unknown;
        }

        /// <summary>
        /// A linear search of the inherited task list; the first task whose ID matches is returned.
        /// </summary>
        public override SOLRELIOTask GetTask(string taskID)
        {
            // Null or empty IDs and an empty or null task list all return null without scanning.
            if (!string.IsNullOrEmpty(taskID) && _Tasks != null && _Tasks.Count > 0)
            {
                foreach (SOLRELIOTask task in _Tasks)
                {
                    if (task.ID == taskID)
                        return task;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the task's Stop result, or false for an unknown ID. The stopped task stays in
        /// the task list, so GetTask still finds it.
        /// </summary>
        public override bool CloseTask(string taskID)
        {
            SOLRELIOTask task = GetTask(taskID);
            // The task's Stop result is returned as is.
            if (task != null)
                return task.Stop();
            return false;
        }

        #endregion



        /// <summary>
        /// RegisterReadHander Handler. This is used to register Read handler.Whenever new Read command (like X, B, W, L and D) need 
        /// to be implemeted it can be registed by calling this method. Call this register method for each needed Read Handler
        /// </summary>
        /// <param name="readCommand">ReadCommand Instance</param>
        public void RegisterReadCommand(string name, IReadCommand readCommand)
        {
            // The indexer assignment replaces any earlier command under the same name instead of
            // throwing.
            _ReadCommandDictionay[name] = readCommand;
        }
        /// <summary>
        /// RegisterReadHander : created ReadHandler using modbus configuration file
        /// </summary>
        /// <param name="readCommandDefinition">readCommand element(node) in the configuration file</param>
        public void RegisterReadHander(ElementTypeDefinition readCommandDefinition)
        {
            // The definition's TargetType is resolved to an IReadCommand, and the result is stored
            // under the definition's Name.
            try
            {
                // Each definition gets its own container. This data source and the logger are
                // offered to it as components for resolving the configured type.
                CompactContainer container = new CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponentInstance("logger", typeof(ILogger), _Log);
                container.AddComponent("type", readCommandDefinition.TargetType);

                // The component is resolved by the key it was registered under, "type", as the
                // requested interface.
                IReadCommand readCommand = container.Resolve<IReadCommand>("type");
                this.RegisterReadCommand(readCommandDefinition.Name, readCommand);
            }
            catch(Exception ex)
            {
                _Log.Exception("ModbusDataSource :: RegisterReadHander :RegisterReadHander ", ex);
                // The new exception names only the definition; the original exception is only
                // logged, not attached as an inner exception.
                throw new Exception("Could not create ReadCommand type definition for " + readCommandDefinition.Name);
            }
        }

        /// <summary>
        /// RegisterReadHander Handler. Created readCommand HashMap from readCommandKeys in the configuration file
        /// </summary>
        private void RegisterReadHander()
        {
            // Retreive ReadCommand Section from Configuration
            Section readCommandSection = this._Configuration.GetSection("readCommandSection");
            // A missing section is logged and skipped, leaving the read registry empty, so every
            // later GetReadCommand call fails.
            if (readCommandSection == null)
            {
                _Log.Error("ModbusDataSource :: RegisterReadHander :Could not find readCommandSection in configuration");
                return;
            }
            // Loop through our Children
            foreach (SOLRELIO.Configuration.IConfigurationElement element in readCommandSection.Children)
            {
                // Each child must be an ElementTypeDefinition; any other element type throws
                // InvalidCastException and ends Initialize.
                ElementTypeDefinition readCommandDefinition = (ElementTypeDefinition)element;
                this.RegisterReadHander(readCommandDefinition);
            }
        }

        /// <summary>
        /// RegisterWriteHander Handler. This is used to register Write handler.Whenever new Write command (like X, B, W, L and D) need 
        /// to be implemeted it can be registed by calling this method. Call this register method for each needed Write Handler
        /// </summary>
        /// <param name="writeCommand">WriteCommand Instance</param>
        public void RegisterWriteCommand(string name, IWriteCommand writeCommand)
        {
            // Replaces any existing entry with the same name.
            _WriteCommandDictionay[name] = writeCommand;
        }

        /// <summary>
        /// RegisterWriteHander : created WriteHandler using modbus configuration file
        /// </summary>
        /// <param name="writeCommandDefinition">writeCommand element(node) in the configuration file</param>
        public void RegisterWriteHander(ElementTypeDefinition writeCommandDefinition)
        {
            try
            {
                // Built the same way as the read commands: this data source and the logger are
                // available to the resolved write command type.
                CompactContainer container = new CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponentInstance("logger", typeof(ILogger), _Log);
                container.AddComponent("type", writeCommandDefinition.TargetType);

                IWriteCommand writeCommand = container.Resolve<IWriteCommand>("type");
                this.RegisterWriteCommand(writeCommandDefinition.Name, writeCommand);
            }
            catch(Exception ex)
            {
                _Log.Exception("ModbusDataSource :: RegisterWriteHander : Exception Captured :",ex);
                throw new Exception("Could not create WriteCommand type definition for " + writeCommandDefinition.Name); 
            }
        }

        /// <summary>
        /// RegisterWriteHander Handler. Created writeCommand HashMap from writeCommandKeys in the configuration file
        /// </summary>
        private void RegisterWriteHander()
        {
            // Retreive WriteCommand Section from Configuration
            Section writeCommandSection = this._Configuration.GetSection("writeCommandSection");
            if (writeCommandSection == null)
            {
                _Log.Error("ModbusDataSource :: RegisterWriteHander : Could not find writeCommandSection in configuration");
                return;
            }
            // Loop through our Children
            foreach (SOLRELIO.Configuration.IConfigurationElement element in writeCommandSection.Children)
            {
                ElementTypeDefinition writeCommandDefinition = (ElementTypeDefinition)element;
                this.RegisterWriteHander(writeCommandDefinition);
            }
        }

        public void RegisterHostToDeviceConvertor(string name, IHostToDeviceConverter hostToDeviceConvertor)
        {
            // Registration by name alone, without calling Initialize on the converter; the
            // definition overload below initializes before it calls this.
            _HostToDeviceConvertorDictionay[name] = hostToDeviceConvertor;
        }

        public void RegisterHostToDeviceConvertor(ElementTypeDefinition hostToDeviceDefinition)
        {
            try
            {
                // One container per definition, holding this data source and the logger for
                // resolving the converter type.
                CompactContainer container = new CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponentInstance("logger", typeof(ILogger), _Log);
                container.AddComponent("type", hostToDeviceDefinition.TargetType);

                IHostToDeviceConverter hostToDeviceConvertor = container.Resolve<IHostToDeviceConverter>("type");
                // Initialize runs before registration, so a converter that fails to initialize is
                // never stored.
                hostToDeviceConvertor.Initialize();
                this.RegisterHostToDeviceConvertor(hostToDeviceDefinition.Name, hostToDeviceConvertor);
            }
            catch(Exception ex)
            {
                _Log.Exception("ModbusDataSource :: RegisterHostToDeviceConvertor :Exception Captured :", ex);
                throw new Exception("Could not create HostToDeviceConvertor type definition for " + hostToDeviceDefinition.Name); 
            }
        }

        /// <summary>
        /// Fills the host-to-device registry from its section; a missing section only logs an
        /// error.
        /// </summary>
        private void RegisterHostToDeviceConvertor()
        {
            // Retreive HostToDeviceConverter Section from Configuration
            Section hostToDeviceConverterSection = this._Configuration.GetSection("hostToDeviceConverterSection");
            // Without this section no host-to-device converters are registered, and
            // GetHostToDeviceConvertor fails for every name.
            if (hostToDeviceConverterSection == null)
            {
                _Log.Error("ModbusDataSource :: RegisterHostToDeviceConvertor : Could not find hostToDeviceConverterSection in configuration");
                return;
            }
            // Loop through our Children
            foreach (SOLRELIO.Configuration.IConfigurationElement element in hostToDeviceConverterSection.Children)
            {
                // A child of any other element type throws InvalidCastException.
                ElementTypeDefinition hostToDeviceDefinition = (ElementTypeDefinition)element;
                this.RegisterHostToDeviceConvertor(hostToDeviceDefinition);
            }
        }

        /// <summary>
        /// RegisterDeviceToHostEndianConverter Handler. This is used to register DeviceToHostConvert handler.Whenever new DeviceToHostEndianConverter need to be implemeted it can be registed by calling this method. Call this register method for each needed DeviceToHostEndianConverter
        /// </summary>
        /// <param name="deviceToHostHandler">DeviceToHostEndianConverter Instance</param>
        public void RegisterDeviceToHostConverter(string name, IDeviceToHostConverter deviceToHostHandler)
        {
            // Registration by name alone; unlike the definition overload, this does not call
            // Initialize on the converter.
            _DeviceToHostConvertorDictionay[name] = deviceToHostHandler;
        }
        /// <summary>
        /// RegisterDeviceToHostEndianConverter : created DeviceToHostEndianConverter using modbus configuration file
        /// </summary>
        /// <param name="deviceToHostDefinition">deviceToHost element(node) in the configuration file</param>
        public void RegisterDeviceToHostConverter(ElementTypeDefinition deviceToHostDefinition)
        {
            try
            {
                CompactContainer container = new CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponentInstance("logger", typeof(ILogger), _Log);
                container.AddComponent("type", deviceToHostDefinition.TargetType);

                IDeviceToHostConverter deviceToHostHandler = container.Resolve<IDeviceToHostConverter>("type");
                // As for host-to-device converters, a failure here is logged and rethrown as a
                // plain Exception naming the definition.
                deviceToHostHandler.Initialize();
                this.RegisterDeviceToHostConverter(deviceToHostDefinition.Name, deviceToHostHandler);
            }
            catch (Exception ex)
            {
                _Log.Exception("ModbusDataSource :: RegisterDeviceToHostConverter :Exception captured at DeviceTo Host Converters", ex);
                throw new Exception("Could not create DeviceToHost type definition for " + deviceToHostDefinition.Name);
            }
        }

        /// <summary>
        /// RegisterDeviceToHostConverter Handler. Created DeviceToHostEndianConverter HashMap from deviceToHostKeys in the configuration file
        /// </summary>
        private void RegisterDeviceToHostConverter()
        {
            // Retreive DeviceToHostConverter Section from Configuration
            Section deviceToHostConverterSection = this._Configuration.GetSection("deviceToHostConverterSection");
            // A missing section leaves the device-to-host registry empty; this is logged rather
            // than thrown.
            if (deviceToHostConverterSection == null)
            {
                _Log.Error("ModbusDataSource :: RegisterDeviceToHostConverter :Could not find deviceToHostConverterSection in configuration");
                return;
            }
            // Loop through our Children
            foreach (SOLRELIO.Configuration.IConfigurationElement element in deviceToHostConverterSection.Children)
            {
                ElementTypeDefinition deviceToHostDefinition = (ElementTypeDefinition)element;
                this.RegisterDeviceToHostConverter(deviceToHostDefinition);
            }
        }

        #region "Modbus DataSource"

        /// <summary>
        /// Builds the identity from the connection properties and tags it as a physical device, so
        /// Address is read from that identity.
        /// </summary>
        public ModbusDataSource(NamedProperties connectionProperties, IDPIApplication solrelioApplication, ILogger logger) : base(connectionProperties, solrelioApplication, logger)
        {
            this.ConnectionProperties = connectionProperties;
            // ConnectionProperties is assigned again here after the base constructor receives the
            // same object.
            this.Identity = new ModbusDeviceIdentity(connectionProperties);
            this.Identity.DeviceType = "PhysicalDevice";
        }

        #endregion // Modbus DataSource

        #region ReadCommandItemsMap
        /// <summary>
        /// Groups the requested items by the ReadCommand name in each item's definition. Items
        /// already in a group are not added twice. An item whose definition lookup throws is logged
        /// and left out, so its slot in the item-level Read stays null.
        /// </summary>
        private Dictionary<string, ItemCollection> GetReadCommandItemsMap(ItemCollection itemsToRead)
        {
            Dictionary<string, ItemCollection> readCommandItemCollectionMap = new Dictionary<string, ItemCollection>();
            foreach (Item item in itemsToRead)
            {
                ModbusCommandDefinition comdef = null;
                try
                {
                    comdef = this._Configuration.GetDataItemDefinition(item.Name);
                    ItemCollection outputCollection = null;
                    // TryGetValue leaves outputCollection null for a new command name, which
                    // starts a new group.
                    readCommandItemCollectionMap.TryGetValue(comdef.ReadCommand, out outputCollection);
                    if (outputCollection == null)
                    {
                        outputCollection = new ItemCollection();
                        outputCollection.Add(item);
                        readCommandItemCollectionMap.Add(comdef.ReadCommand, outputCollection);
                    }
                    else
                    {
                        // Contains uses the collection's own equality, so a repeated request for
                        // the same item is read once.
                        if (!outputCollection.Contains(item))
                            outputCollection.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // Only this item is dropped; the loop continues with the remaining items.
                    _Log.Exception("ModbusDataSource :: GetReadCommandItemsMap :Error occured at GetReadItemCollectionMap", ex);
                }
            }
            return readCommandItemCollectionMap;
        }
        #endregion

        #region ModbusItemCollection
        /// <summary>
        /// Asks each read command to turn its items into Modbus items and merges them into one
        /// list, dropping any whose Tag equals one already added. Items shared by several commands
        /// are therefore read once.
        /// </summary>
        private ModbusItemCollection GetModbusItemsFromReadCommands(Dictionary<string, ItemCollection> readCommandItemCollectionMap)
        {
            ModbusItemCollection modbusItemCollection = new ModbusItemCollection();
            foreach (KeyValuePair<string, ItemCollection> readCommandItemCollection in readCommandItemCollectionMap)
            {
                // An unregistered name throws from the dictionary before the null check is
                // reached.
                IReadCommand readCommand = this.GetReadCommand(readCommandItemCollection.Key);
                if (readCommand != null)
                {
                    foreach (ModbusItem readCommandParameter in readCommand.GetReadCommandParameters(readCommandItemCollection.Value))
                    {
                        // The comparison uses == on Tag, so whether two tags count as equal
                        // depends on Tag's own equality.
                        if (modbusItemCollection.Find(p => p.Tag == readCommandParameter.Tag) == null)
                        {
                            modbusItemCollection.Add(readCommandParameter);
                        }
                    }
                }
                else
                {
                    _Log.Error(string.Format("ModbusDataSource::GetModbusItemCollection: ReadCommand is not found for {0} ", readCommandItemCollection.Key));
                }
            }
            return modbusItemCollection;

        }

        #endregion
        #region Read
        /// <summary>
        /// Returns one value and one diagnostic per requested item, in request order. All Modbus
        /// traffic happens in the single collection Read; the read commands then build each item's
        /// value from that shared result.
        /// </summary>
        public override StatusCode Read(OperationContext context,  ItemCollection itemsToRead, out ItemValueResult[] values, out DiagnosticInfo[] diagnosticInfos)
        {
            StatusCode scode = StatusCode.Bad;
            Guard.ArgumentNotNull(itemsToRead, "itemsToRead");
            // Arrays match the request length; slots for items that could not be grouped stay
            // null.
            values = new ItemValueResult[itemsToRead.Count];
            diagnosticInfos = new DiagnosticInfo[itemsToRead.Count];
            Dictionary<string, ItemCollection> readCommandItemCollectionMap = GetReadCommandItemsMap(itemsToRead);
            // Good once there is something to read; a command's status replaces it only while it is
            // Good, so a later command does not hide an earlier failed item.
            if (readCommandItemCollectionMap.Count > 0)
                scode = StatusCode.Good;
            // Expansion happens after the status is chosen, so a failing command lookup here
            // throws out of the method.
            ModbusItemCollection modbusItems = GetModbusItemsFromReadCommands(readCommandItemCollectionMap);
            ModbusItemValueResultCollection modbusItemValueResultCollection = null;
            DiagnosticInfoCollection modbusItemDiagnosticInfo = null;
            // One batch read covers all commands; its returned status is not used, and per-item
            // statuses travel inside the result collection.
            this.Read(context, modbusItems, out modbusItemValueResultCollection, out modbusItemDiagnosticInfo);
            foreach (KeyValuePair<string, ItemCollection> readCommandItemCollection in readCommandItemCollectionMap)
            {
                ItemValueResultCollection outputItemValueResultCollection = null;
                DiagnosticInfoCollection outputDiagnosticInfoCollection = null;
                IReadCommand readCmd = this.GetReadCommand(readCommandItemCollection.Key);
                // Every command gets the full batch result and picks out its own Modbus items.
                readCmd.SetReadResult(modbusItemValueResultCollection, modbusItemDiagnosticInfo);
                StatusCode readStatus = readCmd.Read(context, readCommandItemCollection.Value, out outputItemValueResultCollection, out outputDiagnosticInfoCollection);
                if (StatusCode.IsGood(scode))
                    scode = readStatus;
                try
                {
                    foreach (Item itemIdentifier in readCommandItemCollection.Value)
                    {
                        // The item's position in the request decides where its result goes, and
                        // its position in the command's group finds its output.
                        int indexInTotalItem = itemsToRead.IndexOf(itemIdentifier);
                        int indexOfItem = readCommandItemCollection.Value.IndexOf(itemIdentifier);
                        // A null value under a good status changes the status to 5104. For
                        // example, an item whose bytes could not be sliced makes an otherwise Good
                        // read return 5104.
                        if (outputItemValueResultCollection[indexOfItem].Value == null && scode.Code == 0)
                            scode.Code = 5104;
                        // Output collections shorter than the group throw here; the catch logs and
                        // skips the rest of this command's items.
                        values.SetValue(outputItemValueResultCollection[indexOfItem], indexInTotalItem);
                        diagnosticInfos.SetValue(outputDiagnosticInfoCollection[indexOfItem], indexInTotalItem);
                    }
                }
                catch (Exception ex)
                {
                    _Log.Exception("ModbusDataSource::Read:Failed to load Item in keyvaluePair", ex);
                }

            }
            return scode;
        }
        #endregion

        #region Write
        /// <summary>
        /// Writes each item through the write command named in its definition. results and
        /// diagnosticInfoCollection must be arrays supplied by the caller, and slots beyond their
        /// length are skipped.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfoCollection)
        {
            StatusCode scode = StatusCode.Bad;
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult resultCollection = null;
                DiagnosticInfo diagnosticInfo = null;
                try
                {
                    // scode holds the last command's status and is replaced again after the loops.
                    scode = this.GetWriteCommandForItem(item.Name).Write(context, item, out resultCollection, out diagnosticInfo);
                }
                catch (ConfigurationException ex)
                {
                    _Log.Error(ex + item.Name);
                    diagnosticInfo = ex.DiagnosticInfo;

                }
                // IndexOf finds the first equal item, so duplicate items share one result slot.
                int iIndex = itemsToWrite.IndexOf(item);
                // The bounds check keeps a short caller array from throwing; results for items
                // past its end are dropped.
                if (iIndex != -1 && iIndex < results.Length)
                {
                    results[iIndex] = resultCollection;
                }
                if (iIndex != -1 && iIndex < diagnosticInfoCollection.Length)
                {
                    diagnosticInfoCollection[iIndex] = diagnosticInfo;
                }
            }
            // A second pass fills result slots left null by a failed command lookup or a command
            // that returned no result, marking them 5111.
            foreach (ItemValue item in itemsToWrite)
            {
                int iIndex = itemsToWrite.IndexOf(item);
                // Only slots still null are filled, so a command's own result is never
                // overwritten.
                if (iIndex != -1 && iIndex < results.Length && results[iIndex] == null)
                {
                    ItemResult res = new ItemResult(new ItemIdentifier(item.Name));
                    res.StatusCode = new StatusCode(5111);
                    results[iIndex] = res;
                }
            }
            // The returned status is the first failed result's status, or 5111 if a result slot is
            // still null, else the last write's status.
            foreach (ItemResult result in results)
            {
                if (result == null)
                {
                    scode.Code = 5111;
                    break;
                }
                if (result != null && result.StatusCode.Code != 0)
                {
                    scode = new StatusCode(result.StatusCode.Code);
                    break;
                }
            }
            return scode;
        }

        #endregion

        /// <summary>
        /// For each of ADDRESS, BAUDRATE, PARITY and STOP_BITS, a changed value that is present in
        /// both the new and current properties is copied into Identity before the base class
        /// handles the rest.
        /// </summary>
        public override void SetConnectionParameters(NamedProperties properties)
        {

            // An ADDRESS present only in the new properties is not applied here, because the
            // current properties must also contain it.
            if (properties.ContainsKey("ADDRESS") && this.ConnectionProperties.ContainsKey("ADDRESS") &&
                properties["ADDRESS"] != this.ConnectionProperties["ADDRESS"])
            {
                // Sets the Address property, which writes Identity.Address, so later frames use
                // the new slave address; a value that is not numeric makes Convert.ToInt32 throw.
                Address = Convert.ToInt32(properties["ADDRESS"]);
                if (this.Identity.ContainsKey("ADDRESS") &&
                    this.Identity["ADDRESS"] != properties["ADDRESS"])
                {
                    this.Identity["ADDRESS"] = properties["ADDRESS"];
                }
            }
            // Baud rate, parity and stop bits change only the identity entries; this method does
            // not reopen or reconfigure the channel.
            if (properties.ContainsKey("BAUDRATE") && this.ConnectionProperties.ContainsKey("BAUDRATE") &&
                properties["BAUDRATE"] != this.ConnectionProperties["BAUDRATE"])
            {
                if (this.Identity.ContainsKey("BAUDRATE") &&
                    this.Identity["BAUDRATE"] != properties["BAUDRATE"])
                {
                    this.Identity["BAUDRATE"] = properties["BAUDRATE"];
                }
            }
            if (properties.ContainsKey("PARITY") && this.ConnectionProperties.ContainsKey("PARITY") &&
                properties["PARITY"] != this.ConnectionProperties["PARITY"])
            {
                if (this.Identity.ContainsKey("PARITY") &&
                   this.Identity["PARITY"] != properties["PARITY"])
                {
                    this.Identity["PARITY"] = properties["PARITY"];
                }
            }
            if (properties.ContainsKey("STOP_BITS") && this.ConnectionProperties.ContainsKey("STOP_BITS") &&
                properties["STOP_BITS"] != this.ConnectionProperties["STOP_BITS"])
            {
                if (this.Identity.ContainsKey("STOP_BITS") &&
                  this.Identity["STOP_BITS"] != properties["STOP_BITS"])
                {
                    this.Identity["STOP_BITS"] = properties["STOP_BITS"];
                }
            }
            // The base class receives the full set of properties after the identity is updated.
            base.SetConnectionParameters(properties);
        }
    }
}
