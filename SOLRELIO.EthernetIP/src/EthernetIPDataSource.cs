/*
 * Connects the EthernetIP driver to the platform's data source model. One of the two Initialize
 * methods sets up a channel and loads an EthernetIPConfiguration from ConfigurationPath, and Read
 * and Write then route item names through that configuration. Each read or write groups the
 * requested item names by the command name the configuration maps them to, fetches one
 * EthernetIPCommand per group and runs it once for all of that group's items, then copies the
 * outcome back into per-item results. There are two Read and two Write overloads, one pair using
 * typed collections and one using arrays, and the array Read delegates to the typed one.
 * SetCommunicationStatus holds back failures so that a short run of errors does not change the
 * reported status.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using NLog;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;

namespace SOLRELIO.EthernetIP
{
    public class EthernetIPDataSource : DataSource
    {        
        /// <summary>
        /// Stays null until an Initialize call gets far enough to create it, and Dispose sets it
        /// back to null; the typed Read tests it for null before each use.
        /// </summary>
        protected EthernetIPConfiguration _Configuration = null;

        /// <summary>
        /// Must be set before either Initialize overload runs, since both pass it to the
        /// EthernetIPConfiguration constructor.
        /// </summary>
        public string ConfigurationPath { get; set; }

        /// <summary>
        /// Counts consecutive non-Good statuses passed to SetCommunicationStatus; a Good status
        /// resets it to zero.
        /// </summary>
        private int _FailCount = 0;

        /// <summary>
        /// Hides the base class logger field with the raw NLog logger, while each base constructor
        /// receives the same logger wrapped in SOLRELIO.Util.Logger.
        /// </summary>
        protected new NLog.Logger _Log;

        /// <summary>
        /// Unlike the other two constructors, this one leaves _CommunicationStatus as the base
        /// class set it.
        /// </summary>
        public EthernetIPDataSource(NLog.Logger logger)
            : base(new SOLRELIO.Util.Logger(logger))
        {
            _Log = logger;
        }

        public EthernetIPDataSource(IDPIApplication solrelioApplication, NLog.Logger logger)
            : base(solrelioApplication, new SOLRELIO.Util.Logger(logger))
        {
            _Log = logger;
            _CommunicationStatus = (int)DataSourceCommunicationStatus.NotInitialized;
        }

        public EthernetIPDataSource(NamedProperties connectionProperties, IDPIApplication solrelioApplication, NLog.Logger logger)
            : base(connectionProperties, solrelioApplication, new SOLRELIO.Util.Logger(logger))
        {
            _Log = logger;
            // A null or empty property collection is rejected before any state is set; the same
            // properties then build Identity here and drive the channel lookup in Initialize().
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");

            _CommunicationStatus = (int)DataSourceCommunicationStatus.NotInitialized;
            ConnectionProperties = connectionProperties;
            Identity = new DeviceIdentity(connectionProperties);
        }

        /// <summary>
        /// The status is reset to NotInitialized first, the channel is obtained and registered
        /// before the configuration is built, and LoadFDAConfiguration runs last, after Identity is
        /// rebuilt from ConnectionProperties. Any exception is logged and not rethrown, and the
        /// steps after the failing one are skipped, so _Configuration or Identity may be left as
        /// they were.
        /// </summary>
        public void Initialize()
        {
            try
            {
                DiagnosticInfo diagInfo = null;
                _CommunicationStatus = (int)DataSourceCommunicationStatus.NotInitialized;
                _Channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, SOLRELIOApplication, out diagInfo);
                _Channel.RequestChannel(this);
                _Configuration = new EthernetIPConfiguration(ConfigurationPath, SOLRELIOApplication.TypeLoader, _Log);
                _Configuration.DataSource = this;
                _Configuration.Initialize();
                Identity = new DeviceIdentity(ConnectionProperties);
                Identity.DeviceType = "PhysicalDevice";
                LoadFDAConfiguration();
            }
            catch (Exception ex)
            {
                _Log.Error("Could not load configuration files " + ex);
            }
        }

        /// <summary>
        /// Change log 1.0.0.11 : Additional initialize method to test the driver with factory app 
        /// </summary>
        public void Initialize(IChannel channel)
        {
            // Uses a channel built by the caller instead of asking ChannelFactory, starts it, then
            // registers this data source on it. A null channel is allowed, and the configuration
            // and Identity are still set up. Unlike Initialize(), this overload does not call
            // LoadFDAConfiguration.
            try
            {
                _CommunicationStatus = (int)DataSourceCommunicationStatus.NotInitialized;
                _Channel = channel;
                if (_Channel != null)
                {
                    _Channel.Start();
                    _Channel.RequestChannel(this);
                }
                _Configuration = new EthernetIPConfiguration(ConfigurationPath, SOLRELIOApplication.TypeLoader, _Log);
                _Configuration.DataSource = this;
                _Configuration.Initialize();
                Identity = new DeviceIdentity(ConnectionProperties);
                Identity.DeviceType = "PhysicalDevice";
            }
            catch (Exception ex)
            {
                _Log.Error("Could not load configuration files " + ex);
            }
        }

        /// <summary>
        /// Disposes the configuration only when disposing is true and nulls the field, so a second
        /// Dispose does not dispose it again; base.Dispose runs in both cases.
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
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Good is applied at once and clears the failure count. Any other status is applied only
        /// after four earlier consecutive failures have been counted: starting from 0, the first
        /// four non-Good calls leave the previous status in place and raise the count to 4, and the
        /// fifth and every later one set it. The count keeps rising until the next Good.
        /// </summary>
        public override void SetCommunicationStatus(int status)
        {
            if (status == (int) DataSourceCommunicationStatus.Good)
            {
                _CommunicationStatus = status;
                _FailCount = 0;
            }

            if (status != (int) DataSourceCommunicationStatus.Good)
            {
                if (_FailCount >= 4)
                {
                    _CommunicationStatus = status;
                }

                _FailCount++;
            }
        }

        //for HCF support
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResult[] values, out DiagnosticInfo[] diagnosticInfos)
        {
            //call typed method
            ItemValueResultCollection valuesCol = null;
            DiagnosticInfoCollection diagnosticInfosCol = null;
            // The typed Read adds one result per requested item, in request order, before any
            // command runs, so index n of valuesCol lines up with the nth requested item. The
            // entries of the diagnosticInfos array stay null.
            StatusCode status = Read(context, itemsToRead, out valuesCol, out diagnosticInfosCol);
            //copy object arrays
            values = new ItemValueResult[itemsToRead.Count];
            diagnosticInfos = new DiagnosticInfo[itemsToRead.Count];

            for (int n = 0; n < valuesCol.Count; n++)
            {
                values[n] = valuesCol[n];                
            }

            return status;
        }

        //for SOLRELIO support
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            // Starts Good and is overwritten by each command error and each non-Good item status,
            // so the value returned is the last error met, not the first.
            StatusCode status = StatusCode.Good;
            diagnosticInfo = null;
            values = new ItemValueResultCollection();
            // To Debug
            int debugLogHeadCount = 0;
            try
            {
                Dictionary<string, List<string>> itemNamesGroupedByCommand = new Dictionary<string, List<string>>();

                // Every requested item gets a result up front. Items with no read command, or
                // whose command returns nothing for them, still come back with default value and
                // status.
                foreach (Item itm in itemsToRead)
                {
                    ItemValueResult ivr = new ItemValueResult(new ItemIdentifier(itm.Name));
                    values.Add(ivr); // Add the item to item values
                }

                // Groups item names by their read command and drops duplicates within a group; for
                // example, items A and B on command X and C on Y give {X:[A,B], Y:[C]}. Items with
                // no command are logged and skipped, and if _Configuration is null nothing is
                // grouped.
                foreach (Item itm in itemsToRead)
                {
                    if (_Configuration != null)
                    {
                        string cmdName = _Configuration.GetReadCommandName(itm.Name);
                        if (string.IsNullOrEmpty(cmdName))
                        {
                            _Log.Error(string.Format("EthernetIPDataSource::Read: Item {0} not available", itm.Name));
                            continue;
                        }

                        if (itemNamesGroupedByCommand.ContainsKey(cmdName))
                        {
                            if (!itemNamesGroupedByCommand[cmdName].Contains(itm.Name))
                                itemNamesGroupedByCommand[cmdName].Add(itm.Name);
                        }
                        else
                        {
                            List<string> strings = new List<string>();
                            strings.Add(itm.Name);
                            itemNamesGroupedByCommand.Add(cmdName, strings);
                        }
                    }
                }

                foreach (string cmd in itemNamesGroupedByCommand.Keys)
                {
                    if (_Configuration != null)
                    {
                        // A command name that does not resolve to a read command object is skipped
                        // without changing the status.
                        EthernetIPCommand ecmd = _Configuration.GetCommandByName(cmd, ActionMode.Read);
                        if (ecmd != null)
                        {
                            ItemCollection itemsColl = new ItemCollection();
                            foreach (string itmName in itemNamesGroupedByCommand[cmd])
                            {
                                Item itm = new Item();
                                itm.Name = itmName;
                                itemsColl.Add(itm);
                            }

                            ItemValueResultCollection valResult;
                            // One exchange per command group. diagnosticInfo is overwritten by
                            // each call, so only the last command's diagnostics reach the caller.
                            StatusCode commandStatus = ecmd.Read(context, itemsColl, out valResult, out diagnosticInfo);

                            if (StatusCode.IsError(commandStatus.Code))
                            {
                                status = commandStatus;
                            }

                            if (valResult != null)
                            {
                                foreach (ItemValueResult valRes in valResult)
                                {
                                    // A non-Good item status also becomes the overall status, even
                                    // when the command itself reported success.
                                    if (!StatusCode.IsGood(valRes.StatusCode))
                                    {
                                        status = valRes.StatusCode;
                                        _Log.Error(string.Format("EthernetIPDataSource::Read: Error while reading the item {0} and Status {1}", valRes.Name, valRes.StatusCode));
                                    }

                                    // Results are matched back by name; a returned name that was
                                    // not requested is ignored.
                                    if (values.Contains(valRes.Name))
                                    {
                                        debugLogHeadCount++;
                                        ItemValueResult ivr = values[valRes.Name];
                                        ivr.Value = valRes.Value;
                                        ivr.StatusCode = valRes.StatusCode;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Items already copied keep their new values and the rest keep their defaults; the
                // exception's message travels on the returned status.
                _Log.Error("Read Error" + ex);
                status = StatusCode.BadUnexpectedError;
                status.Message = ex.Message;
            }
            return status;
        }

        /// <summary>
        /// Follows the same grouping as Read, but every result starts as Bad and changes only for
        /// items whose command runs. Each item in a group receives the command's overall status,
        /// not a per-item entry from cmdResults.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, 
            out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode status = StatusCode.Good;
            diagnosticInfo = null;
            results = new ItemResultCollection();

            Dictionary<string, List<string>> itemNamesGroupedByCommand = new Dictionary<string, List<string>>();

            foreach (ItemValue itmValue in itemsToWrite)
            {
                ItemResult result = new ItemResult();
                result.Name = itmValue.Name;
                result.StatusCode = StatusCode.Bad; //assume bad
                results.Add(result);
            }
            
            try
            {
                foreach (ItemValue itmValue in itemsToWrite)
                {
                    // An item with no write command is logged and makes the overall status Bad,
                    // but the other items are still written.
                    string cmdName = _Configuration.GetWriteCommandName(itmValue.Name);
                    if (string.IsNullOrEmpty(cmdName))
                    {
                        _Log.Error(string.Format("EthernetIPDataSource::Write: Item {0} not available", itmValue.Name));
                        status = StatusCode.Bad;
                        continue;
                    }

                    if (itemNamesGroupedByCommand.ContainsKey(cmdName))
                    {
                        if (!itemNamesGroupedByCommand[cmdName].Contains(itmValue.Name))
                            itemNamesGroupedByCommand[cmdName].Add(itmValue.Name);
                    }
                    else
                    {
                        List<string> strings = new List<string>();
                        strings.Add(itmValue.Name);
                        itemNamesGroupedByCommand.Add(cmdName, strings);
                    }
                }

                foreach (string cmd in itemNamesGroupedByCommand.Keys)
                {
                    EthernetIPCommand ecmd = _Configuration.GetCommandByName(cmd, ActionMode.Write);
                    if (ecmd != null)
                    {
                        ItemValueCollection itemsColl = new ItemValueCollection();
                        foreach (string itmName in itemNamesGroupedByCommand[cmd])
                        {
                            // Collects the caller's own ItemValue objects for this group, looked
                            // up by name.
                            itemsColl.Add(itemsToWrite[itmName]);
                        }

                        ItemResultCollection cmdResults = null;
                        // diagnosticInfo is overwritten per command, so the caller sees only the
                        // last command's diagnostics.
                        StatusCode commandStatus = ecmd.Write(context, itemsColl, out cmdResults, out diagnosticInfo);
                        
                        foreach (ItemValue itmValue in itemsColl)
                        {
                            // Every item in the group gets the same command-level status.
                            results[itmValue.Name].StatusCode = commandStatus;
                        }

                        if (StatusCode.IsError(commandStatus))
                        {
                            status = commandStatus;
                        }
                    }
                    else
                    {
                        // When a command name resolves to no write command object, the overall
                        // status becomes Bad and that group's items keep their initial Bad.
                        status = StatusCode.Bad;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Write Error " + ex);
                // Results already set keep their command status and the others stay Bad; the
                // exception's message travels on the returned status.
                status = StatusCode.BadUnexpectedError;
                status.Message = ex.Message;
            }
            return status;
        }

        //for HCF support
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            ref ItemResult[] results, ref DiagnosticInfo[] diagnosticInfos)
        {
            // Array form of Write. The passed results array is replaced by a new one of
            // itemsToWrite.Count entries, and each entry's position comes from IndexOf, so
            // results[i] belongs to itemsToWrite[i]. diagnosticInfos is left as the caller passed
            // it, and per-command diagnostics stay local.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode status = StatusCode.Good;
            Dictionary<string, List<string>> itemNamesGroupedByCommand = new Dictionary<string, List<string>>();

            results = new ItemResult[itemsToWrite.Count];

            foreach (ItemValue itmValue in itemsToWrite)
            {
                int indexOf = itemsToWrite.IndexOf(itmValue);
                // The bounds check protects the array store; IndexOf gives the item's position
                // within itemsToWrite.
                if (indexOf < results.Length)
                {
                    ItemResult result = new ItemResult();
                    result.Name = itmValue.Name;
                    result.StatusCode = StatusCode.Bad; //assume bad
                    results[indexOf] = result;
                }
            }

            try
            {
                foreach (ItemValue itmValue in itemsToWrite)
                {
                    // Same grouping as the typed Write: items with no write command are logged,
                    // make the overall status Bad and keep their Bad result.
                    string cmdName = _Configuration.GetWriteCommandName(itmValue.Name);
                    if (string.IsNullOrEmpty(cmdName))
                    {
                        _Log.Error(string.Format("EthernetIPDataSource::Write: Item {0} not available", itmValue.Name));
                        status = StatusCode.Bad;
                        continue;
                    }

                    if (itemNamesGroupedByCommand.ContainsKey(cmdName))
                    {
                        if (!itemNamesGroupedByCommand[cmdName].Contains(itmValue.Name))
                            itemNamesGroupedByCommand[cmdName].Add(itmValue.Name);
                    }
                    else
                    {
                        List<string> strings = new List<string>();
                        strings.Add(itmValue.Name);
                        itemNamesGroupedByCommand.Add(cmdName, strings);
                    }
                }

                foreach (string cmd in itemNamesGroupedByCommand.Keys)
                {
                    EthernetIPCommand ecmd = _Configuration.GetCommandByName(cmd, ActionMode.Write);
                    if (ecmd != null)
                    {
                        ItemValueCollection itemsColl = new ItemValueCollection();
                        foreach (string itmName in itemNamesGroupedByCommand[cmd])
                        {
                            itemsColl.Add(itemsToWrite[itmName]);
                        }

                        ItemResultCollection cmdResults = null;
                        DiagnosticInfoCollection diagnosticInfo = null;
                        StatusCode commandStatus = ecmd.Write(context, itemsColl, out cmdResults, out diagnosticInfo);

                        foreach (ItemValue itmValue in itemsColl)
                        {
                            if (itemsToWrite.Contains(itmValue.Name))
                            {
                                ItemValue val = itemsToWrite[itmValue.Name];
                                int index = itemsToWrite.IndexOf(val);
                                // An index of -1 means the value was not found in itemsToWrite,
                                // and such items keep their initial Bad.
                                if (index != -1 && index < results.Length)
                                {
                                    results[index].StatusCode = commandStatus;
                                }

                            }
                        }

                        if (StatusCode.IsError(commandStatus))
                        {
                            status = commandStatus;
                        }
                    }
                    else
                    {
                        status = StatusCode.Bad;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Hart DataSource Write Error " + ex);
                status = StatusCode.BadUnexpectedError;
                status.Message = ex.Message;
            }
            return status;

        }

        /// <summary>
        /// Standalone form of the grouping that Read and Write do inline. CommandType.Read picks
        /// read command names and any other value picks write command names. A null collection
        /// yields an empty dictionary, items without a command are logged and left out, and each
        /// name is kept once per command in first-seen order.
        /// </summary>
        public Dictionary<string, List<string>> GroupItemsByCommand(ItemCollection itemCollection, CommandType cmdType)
        {
            Dictionary<string, List<string>> values = new Dictionary<string, List<string>>();

            if (itemCollection == null)
                return values;
            
            foreach (Item item in itemCollection) {
                string cmdName = cmdType.Equals(CommandType.Read) ? _Configuration.GetReadCommandName(item.Name) : _Configuration.GetWriteCommandName(item.Name);
                if (string.IsNullOrEmpty(cmdName)) {
                    _Log.Error(string.Format("EthernetIPDataSource::GroupItemsByCommand: Item {0} not available", item.Name));
                    continue;
                }
                
                if (values.ContainsKey(cmdName)) {
                    if (!values[cmdName].Contains(item.Name))
                        values[cmdName].Add(item.Name);
                }
                else {
                    List<string> strings = new List<string>();
                    strings.Add(item.Name);
                    values.Add(cmdName, strings);
                }
            }
            
            return values;
        }
    }
}
