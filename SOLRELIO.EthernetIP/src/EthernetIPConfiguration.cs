using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using InversionOfControl;
using NLog;
using Logger = NLog.Logger;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Represents a collection of EthernetIPParameterTag.
    /// </summary>
    public class EthernetIPParameterTagCollection : List<EthernetIPParameterTag>
    {
        /// <summary>
        /// Finds the ItemTag with the specified name.
        /// </summary>
        /// <param name="itemName">the name of the ItemTag to lookup</param>
        /// <returns>ItemTag</returns>
        public EthernetIPParameterTag Find(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "ItemName");
            // This returns the first element whose Name equals itemName, or null when there is
            // none. The comparison is ordinal and case-sensitive.
            return Find(compareItem => itemName == compareItem.Name);
        }

        /// <summary>
        /// Gets and returns the list of ItemTags from the collection that match the specified group name
        /// </summary>
        /// <param name="itemName">the name of the group</param>
        /// <returns>Collection of ItemTags</returns>
        public EthernetIPParameterTagCollection FindAll(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "ItemName");
            var result = new EthernetIPParameterTagCollection();
            // This matches on Group, not Name. List.FindAll returns an empty list rather than
            // null, so the result is an empty collection when nothing matches.
            var itemTags = FindAll(compareItem => itemName == compareItem.Group);
            if (itemTags != null)
            {
                foreach (var item in itemTags)
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Determines if the collection contains an element with the specified key.
        /// </summary>
        /// <returns>True on success, False otherwise</returns>
        /// <param name="itemName">The key of the element to lookup.</param>
        public bool Contains(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "ItemName");
            var result = false;
            // This relies on Find returning null when nothing matches. An empty or null name
            // throws through the guard before any search is made.
            if (Find(itemName) != null)
            {
                result = true;
            }
            return result;
        }
    }

    /// <summary>
    /// Represents a collection of modbus command Configurations
    /// </summary>
    public class EthernetIPCommandTagCollection : KeyedCollection<string, EthernetIPCommandDefinition>
    {
        /// <summary>
        /// Gets the key for the CommandDefinition.
        /// </summary>
        /// <returns>Returns the Key of item.</returns>
        /// <param name="item">The CommandDefinition whose key is retrieved.</param>
        protected override string GetKeyForItem(EthernetIPCommandDefinition item)
        {
            Guard.ArgumentNotNull(item, "EthernetIPCommandDefinition");
            // Name is the key, so adding two definitions with the same Name throws
            // ArgumentException.
            return item.Name;
        }
    }

    /// <summary>
    /// Configuration class that parses the device configuration xml file and 
    /// provides the configuration data.
    /// </summary>
    public class EthernetIPConfiguration : Configuration.Configuration
    {
        #region Private Variables

        private string _ConfigPath;
        private new Logger _Log;
        private IDataSource _DataSource;
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public IDataSource DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
        /// <summary>
        /// Holds collection of Read CommandName and list of parameters for each CommandName
        /// </summary>
        private CommandDictionary _ReadCommandDictionary = new CommandDictionary();

        /// <summary>
        /// Hols collection of Write CommandName and list of parameters for each CommandName.
        /// </summary>
        private CommandDictionary _WriteCommandDictionary = new CommandDictionary();

        /// <summary>
        /// holds the map of Read Parameter and CommandName. Need to parse through all Command
        /// configuration to get this done. To get all the pareter of a CommandName or the 
        /// CommandName for a Parameter.
        /// </summary>
        private Dictionary<IParameter, string> _ReadParamCmdMap = new Dictionary<IParameter, string>();

        /// <summary>
        /// holds the map of Write Parameter and CommandName. Need to parse through all Command
        /// configuration to get this done. To get all the pareter of a CommandName or the 
        /// CommandName for a Parameter.
        /// </summary>
        private Dictionary<IParameter, string> _WriteParamCmdMap = new Dictionary<IParameter, string>();

        /// <summary>
        /// Collection of the commands that are configured for the modbus device.
        /// </summary>
        private Dictionary<string, EthernetIPCommandDefinition> _CommandTagCollection = new Dictionary<string, EthernetIPCommandDefinition>();

        /// <summary>
        /// Coil and InputBit form one family, and the address lookup treats either one as matching
        /// the other.
        /// </summary>
        private List<LocationType> CoilTypes = new List<LocationType> { LocationType.Coil, LocationType.InputBit };

        /// <summary>
        /// HoldingRegister and InputRegister form one family, and the address lookup treats either
        /// one as matching the other.
        /// </summary>
        private List<LocationType> RegisterTypes = new List<LocationType> { LocationType.HoldingRegister, LocationType.InputRegister };
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the EthernetIPConfiguration class.
        /// </summary>
        /// <param name="configPath">configuration path of the xml file.</param>
        /// <param name="typeLoader">reference to type loader.</param>
        /// <param name="logger">reference to logger.</param>
        public EthernetIPConfiguration(string configPath, ITypeLoader typeLoader, Logger logger)
            : base(typeLoader, logger)
        {
            _Log = logger;
            _ConfigPath = configPath;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Loads the configuration file and performs initalization of the EthernetIP configuration.
        /// </summary>
        public override void Initialize()
        {
            // The file must load before the sections are read. Each child of commandSection is
            // indexed in document order, which sets the order of the param lists.
            Load(_ConfigPath);

            if (ContainsElement("commandSection"))
            {
                foreach (var cmdItemTag in GetElement("commandSection").Children)
                {
                    AddCommandTag(cmdItemTag);
                }
            }
        }

        private void AddToReadDictionary(IConfigurationElement cmdItemTag)
        {
            List<IParameter> parameterList = new List<IParameter>();
            ResponseDefinition readCmd = cmdItemTag.GetElement("Reply") as ResponseDefinition;
            if (readCmd == null)
                return;

            foreach (var param in readCmd.Children)
            {
                ParamDefinition paramDef = (ParamDefinition)param;
                SOLRELIO.Core.Parameter inParam = new SOLRELIO.Core.Parameter();
                inParam.Name = paramDef.Name;
                inParam.Group = paramDef.Group;
                inParam.Length = paramDef.Length;
                inParam.DataType = paramDef.DataType;
                inParam.Position = paramDef.Position;
				inParam.Index = paramDef.Index;
                parameterList.Add(inParam);

                // Each Reply param becomes a new Parameter object used as the map key, so the map
                // holds one entry per configured param, even when two params share a name.
                _ReadParamCmdMap.Add(inParam, cmdItemTag.Name); //update in map
            }

            // This is keyed by command name. A command without a Reply element returns earlier and
            // gets no read entry here.
            _ReadCommandDictionary.Add(cmdItemTag.Name, parameterList);
        }

        private void AddToWriteDictionary(IConfigurationElement cmdItemTag)
        {
            List<IParameter> parameterList = new List<IParameter>();            
            RequestDefinition writeCmd = cmdItemTag.GetElement("Request") as RequestDefinition;
            if (writeCmd == null)
                return;

            foreach (var param in writeCmd.Children)
            {
                ParamDefinition paramDef = (ParamDefinition)param;
                SOLRELIO.Core.Parameter inParam = new SOLRELIO.Core.Parameter();
                inParam.Name = paramDef.Name;
                inParam.Group = paramDef.Group;
                inParam.Length = paramDef.Length;
                inParam.DataType = paramDef.DataType;
                inParam.Position = paramDef.Position;
                inParam.Value = paramDef.Value;
				inParam.Index = paramDef.Index;
                parameterList.Add(inParam);

                // Unlike the read side, Value is copied here, because request params carry the
                // value to send.
                _WriteParamCmdMap.Add(inParam, cmdItemTag.Name); //update in map
            }

            _WriteCommandDictionary.Add(cmdItemTag.Name, parameterList);
        }

        private void AddToModbusCommandDictionary(IConfigurationElement cmdItemTag)
        {
            List<IParameter> parameterList = new List<IParameter>();
            var readCommandTag = cmdItemTag as ModbusCommandDefinition;
            if (readCommandTag == null)
                return;

            //Add primary tag
            ModbusParameter tag = new ModbusParameter();
            tag.Name = readCommandTag.Name;
            tag.Length = readCommandTag.Length;
            tag.DataType = readCommandTag.DataType;
            tag.StartAddress = readCommandTag.Address;
            tag.LocationType = readCommandTag.LocationType;
            // The primary tag is added first, so index 0 of the list is always the tag built from
            // the command itself. GetReadCommandNameForItem and GetWriteCommandNameForItem return
            // that entry.
            parameterList.Add(tag);

            // The same parameter object is registered in both maps, so a lookup by item name
            // resolves to this command for both reads and writes; a command with an empty
            // writeCommand has no write and is not found for writing.
            _ReadParamCmdMap.Add(tag, cmdItemTag.Name); //update in map
            if (!string.IsNullOrEmpty(readCommandTag.WriteCommand))
                _WriteParamCmdMap.Add(tag, cmdItemTag.Name); //update in map

            //Add all params in ReadCommand
            if (cmdItemTag.Children != null)
            {
                foreach (var child in cmdItemTag.Children)
                {
                    ElementDefinition childCopy = (ElementDefinition)child;
                    // Only ParamDefinition children become parameters, and any other child element
                    // is skipped. BitParamDefinition supplies Position,
                    // AlertSeverityParamDefinition supplies MaskValue and IgnoreItem, and a plain
                    // ParamDefinition supplies neither.
                    if (childCopy is ParamDefinition)
                    {
                        //Split ReadCommand into non-ReadParams
                        var readParam = childCopy as ParamDefinition;
                        ModbusParameter inParam = new ModbusParameter();
                        inParam.Name = readParam.Name;
                        inParam.Length = readParam.Length;
                        inParam.DataType = readParam.DataType;
                        if (readParam is BitParamDefinition)
                        {
                            inParam.Position = (readParam as BitParamDefinition).BitPosition;
                        }
                        else if (readParam is AlertSeverityParamDefinition)
                        {
                            var readAlr = readParam as AlertSeverityParamDefinition;
                            inParam.MaskValue = readAlr.MaskValue;
                            inParam.IgnoreItem = readAlr.IgnoreItem;
                        }
                        parameterList.Add(inParam);

                        _ReadParamCmdMap.Add(inParam, cmdItemTag.Name); //update in map
                        _WriteParamCmdMap.Add(inParam, cmdItemTag.Name); //update in map
                    }
                }
            }

            // The read and write dictionaries get the same list instance, so a change made through
            // GetResponseCollection shows up in GetRequestCollection for this command too.
            _ReadCommandDictionary.Add(cmdItemTag.Name, parameterList);
            _WriteCommandDictionary.Add(cmdItemTag.Name, parameterList);
        }

        /// <summary>
        /// Adds the datatag configuration to the configuration collection.
        /// </summary>
        /// <param name="cmdItemTag">dataItemTag containing the datatag configuration.</param>
        public void AddCommandTag(IConfigurationElement cmdItemTag)
        {
            Guard.ArgumentNotNull(cmdItemTag, "IConfigurationElement");
            // The cast throws InvalidCastException for any element that is not an
            // EthernetIPCommandDefinition, and Dictionary.Add throws ArgumentException for a
            // second command with the same name. Either failure stops Initialize partway, after
            // the earlier commands are already indexed.
            var currentItemTag = (EthernetIPCommandDefinition)cmdItemTag;
            _CommandTagCollection.Add(currentItemTag.Name, currentItemTag);

            //Add to Command Dictionary
            AddToReadDictionary(currentItemTag);
            AddToWriteDictionary(currentItemTag);
			
			// This runs after the Reply and Request passes on the same element. For a
			// ModbusCommandDefinition it puts the primary tag and its params into both the read
			// and the write indexes under the command name.
			AddToModbusCommandDictionary(currentItemTag);
        }

        /// <summary>
        /// Gets the list of response params for the corresponding command name
        /// </summary>
        /// <param name="commandName"> The name of the command configured in XML</param>
        /// <returns>list of all response params in same order</returns>
        public List<IParameter> GetResponseCollection(string commandName)
        {
            List<IParameter> parameterList = null;
            // TryGetValue leaves the list null for an unknown command name, so callers get null
            // rather than an empty list.
            _ReadCommandDictionary.TryGetValue(commandName, out parameterList);
            return parameterList;
        }

        /// <summary>
        /// Gets the list of request params for the corresponding command name
        /// </summary>
        /// <param name="commandName"> The name of the command configured in XML</param>
        /// <returns>list of all request params in same order</returns>
        public List<IParameter> GetRequestCollection(string commandName)
        {
            List<IParameter> parameterList = null;
            // An unknown command name returns null, and so does a command that has no Request
            // element.
            _WriteCommandDictionary.TryGetValue(commandName, out parameterList);
            return parameterList;
        }

        /// <summary>
        /// Returns the Command name that has the item name configured.
        /// </summary>
        /// <param name="itemName"> the name of the Item. It could be the Input/Output
        /// param names configured in XML</param>        
        /// <returns>name of the command.</returns>
        public string GetReadCommandName(string itemName)
        {
            string commandName = string.Empty;
            // This is a linear scan that takes the first parameter whose Name matches. When
            // several commands configure the same item name, the result depends on map
            // enumeration. It returns an empty string, not null, when nothing matches.
            var parameter = _ReadParamCmdMap.Keys.Where(x => x.Name == itemName).FirstOrDefault();
            if (parameter != null)
                commandName = _ReadParamCmdMap[parameter];

            return commandName;
        }

        /// <summary>
        /// Returns the Command name that has the item name configured.
        /// </summary>
        /// <param name="itemName"> the name of the Item. It could be the Input/Output
        /// param names configured in XML</param>        
        /// <returns>name of the command.</returns>
        public string GetWriteCommandName(string itemName)
        {
            string commandName = string.Empty;
            // This works the same way as GetReadCommandName but over the write map. It returns an
            // empty string when no parameter has this name.
            var parameter = _WriteParamCmdMap.Keys.Where(x => x.Name == itemName).FirstOrDefault();
            if (parameter != null)
                commandName = _WriteParamCmdMap[parameter];

            return commandName;
        }

		/// <summary>
        /// Gets the Command configured for the command name.
        /// </summary>
        /// <returns>The Command that subscribes for the command name.</returns>
        /// <param name="commandName">The commandName whose command to be returned.</param>
        /// <param name="mode">The mode in which command needs to be processed.</param>
        public EthernetIPCommand GetCommandByName(string commandName, ActionMode mode = ActionMode.Read)
        {
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            EthernetIPCommand command = null;
            // The method returns null when the name is unknown, when the definition is null, or
            // when there is no data source or channel to send on.
            var keyCollection = _CommandTagCollection.Keys;
            if (keyCollection.Contains(commandName))
            {
                EthernetIPCommandDefinition cmdItemTag = null;
                _CommandTagCollection.TryGetValue(commandName, out cmdItemTag);

                //return if there is no definition or no channel to send the command on
                if (cmdItemTag == null || _DataSource == null || _DataSource.Channel == null)
                    return command;

                // A new container is built on every call, so each call resolves a separate command
                // instance wired to the current data source, channel, this configuration and the
                // logger.
                var iocContainer = new CompactContainer();
                iocContainer.AddComponentInstance("dataSource", typeof(IDataSource), _DataSource);
                iocContainer.AddComponentInstance("config", typeof(EthernetIPConfiguration), this);
                iocContainer.AddComponentInstance("channel", typeof(IChannel), _DataSource.Channel);
                iocContainer.AddComponentInstance("logger", typeof(NLog.Logger), _Log);
                Type commandType;

                if (cmdItemTag is ModbusCommandDefinition)
                {
                    iocContainer.AddComponentInstance("tag", typeof(ModbusCommandDefinition), cmdItemTag as ModbusCommandDefinition);
                    // Only Modbus definitions use the mode to choose between ReadCommand and
                    // WriteCommand. Other definitions always use their Value as the type name,
                    // whatever the mode.
                    if (mode == ActionMode.Read)
                        commandType = GetCommandType((cmdItemTag as ModbusCommandDefinition).ReadCommand);
                    else
                        commandType = GetCommandType((cmdItemTag as ModbusCommandDefinition).WriteCommand);
                }
                else
                {
                    iocContainer.AddComponentInstance("tag", typeof(EthernetIPCommandDefinition), cmdItemTag);
                    commandType = GetCommandType(cmdItemTag.Value);
                }
                

                // commandType is null when the type name is not in typeSection. That null is
                // passed on to the container here.
                iocContainer.AddComponent("command", typeof(EthernetIPCommand), commandType);

                command = iocContainer.Resolve<EthernetIPCommand>();
            }
            return command;
        }

        /// <summary>
        /// Gets the command type of the specific command configured for the device.
        /// </summary>
        /// <returns>The type of command.</returns>
        /// <param name="commandName">The command name.</param>        
        public Type GetCommandType(string commandName)
        {
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            Type commandType = null;
            Section typeSection = GetSection("typeSection");
            // A missing typeSection is logged and null is returned. A name that is absent from an
            // existing section returns null without logging.
            if (typeSection == null)
            {
                _Log.Error(string.Format("EthernetIPConfiguration::GetCommandType: commandName {0} not found", commandName));
            }
            if (typeSection != null && typeSection.ContainsElement(commandName))
            {
                var command = typeSection.GetElement(commandName) as TypeDefinition;
                // The command type name is looked up in typeSection, and the string it holds is
                // resolved through the injected TypeLoader.
                commandType = TypeLoader.LoadType(command.Type);
            }
            return commandType;
        }

        /// <summary>
        /// Returns the ModbusCommandDefinition for the specified data item name.
        /// </summary>
        /// <param name="name">Name of the data item whose ModbusCommandDefinition needs to be got.</param>
        /// <returns>Instance of ModbusCommandDefinition.</returns>
        public ModbusCommandDefinition GetDataItemDefinition(string name)
        {
            Guard.StringNotNullOrEmpty(name, "name");
            Section commandSection = GetSection("commandSection");
            ModbusCommandDefinition modbusCommandDefinition = null;

            try
            {
                //Matches exact Names
                if (commandSection != null)
                {
                    // This matches the element by its exact name. A command element of another
                    // definition type yields null through the as-cast.
                    modbusCommandDefinition = commandSection.GetElement(name) as ModbusCommandDefinition;
                }

                return modbusCommandDefinition;
            }
            catch (Exception e)
            {
                // Lookup failures are logged and turned into a null result, so callers only need
                // to check for null.
                _Log.Error("Error getting ItemDefinition for this item :" + e);
            }
            return modbusCommandDefinition;
        }

        /// <summary>
        /// Gets the control Name command name for monitoring purpose.
        /// This can be changed later to store in memory and fetch from memory if optimization needed
        /// </summary>
        /// <param name="itemName"> item name </param>
        /// <returns> command name that performs the read</returns>
        public IParameter GetReadCommandNameForItem(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");

            //get the command name from the item Name
            if (_ReadCommandDictionary.ContainsKey(itemName) && _ReadCommandDictionary[itemName].Count > 0)
            {
                return _ReadCommandDictionary[itemName][0];
            }

            return null;
        }

        /// <summary>
        /// Gets the control Name command name for monitoring purpose.
        /// This can be changed later to store in memory and fetch from memory if optimization needed
        /// </summary>
        /// <param name="itemName"> item name </param>
        /// <returns> command name that performs the write</returns>
        public IParameter GetWriteCommandNameForItem(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");

            //get the command name from the item Name
            if (_WriteCommandDictionary.ContainsKey(itemName) && _WriteCommandDictionary[itemName].Count > 0)
            {
                return _WriteCommandDictionary[itemName][0];
            }

            return null;
        }

        /// <summary>
        /// Gets the data item definition for the register address and register type.
        /// </summary>
        /// <param name="address">The register address/offset.</param>
        /// <param name="locationType">Register type string as configured in the xml</param>
        /// <returns>A valid data item definition if found, null otherwise.</returns>
        public ModbusCommandDefinition GetDataItemDefinition(int address, string locationType)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a string that
            // names no LocationType. That exception is not caught here.
            return GetDataItemDefinition(address, (LocationType)Enum.Parse(typeof(LocationType), locationType));            
        }

        /// <summary>
        /// Gets the data item definition for the register address and register type.
        /// </summary>
        /// <param name="address">The register address/offset.</param>
        /// <param name="locationType">Register type</param>
        /// <returns>A valid data item definition if found, null otherwise.</returns>
        public ModbusCommandDefinition GetDataItemDefinition(int address, LocationType locationType)
        {
            //Matches exact Names
            Section commandSection = GetSection("commandSection");

            try
            {
                // ReSharper disable once PossibleNullReferenceException
                foreach (ModbusCommandDefinition modbusCommandDefinition in commandSection.Children.OfType<ModbusCommandDefinition>())
                {
                    if (modbusCommandDefinition.Address == address)
                    {
                        // Coil and InputBit count as one family, and HoldingRegister and
                        // InputRegister as another. For example, a request for address 5 as
                        // InputBit matches a Coil defined at 5, and the first definition found in
                        // document order wins.
                        if ((CoilTypes.Contains(modbusCommandDefinition.LocationType) && CoilTypes.Contains(locationType)) || 
                                (RegisterTypes.Contains(modbusCommandDefinition.LocationType) && RegisterTypes.Contains(locationType)))
                        {
                            return modbusCommandDefinition;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _Log.Error("ModbusDeviceConfiguration :: GetDataItemDefinition :Failed to get dataItem" + e);
            }

            return null;
        }

        /// <summary>
        /// Get the status code definition for the status code.
        /// </summary>
        /// <param name="statusCode">status code.</param>
        /// <returns>StatusCodeDefinition element of the supplied status code.</returns>
        public StatusCodeDefinition GetStatusCodeDefinition(int statusCode)
        {
            Section statusCodeSection = GetSection("statusCodeSection");
            if (statusCodeSection == null)
                return null;
            try
            {
                foreach (var statusElement in statusCodeSection.Children)
                {
                    // A child that is not a StatusCodeDefinition throws here, and the handler
                    // below ends the search with null.
                    StatusCodeDefinition codeDefinition = (StatusCodeDefinition)statusElement;
                    // Status elements are named by the decimal text of the code. For example, 17
                    // matches Name "17" and -3 matches "-3".
                    if (codeDefinition.Name == statusCode.ToString())
                    {
                        return codeDefinition;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("ModbusDeviceConfiguration :: GetDataItemDefinition :Failed to get dataItem" + ex);
            }

            return null;
        }

        /// <summary>
        /// Gets the details of the task.
        /// </summary>
        /// <param name="taskName">Name of the task whose details need to be got.</param>
        /// <returns>Task Definition details.</returns>
        public TaskDefinition GetTaskDefinition(string taskName)
        {
            var taskDefinitionSection = GetSection("taskSection");

            if (taskDefinitionSection == null)
            {
                _Log.Error("ModbusDeviceConfiguration :: GetTaskDefinition :Could not find taskSection in configuration");
                return null;
            }

            // When the task name is absent or the element is another type, the result is null and
            // nothing is logged.
            return taskDefinitionSection.GetElement(taskName) as TaskDefinition;
        }

        /// <summary>
        /// Gets the enum type that corresponds to the access type string.
        /// </summary>
        /// <param name="accessType">String that represents the enum type whose enum needs to be returned.</param>
        /// <returns>The enum that corresponds to the string</returns>
        /// <exception>Throws an argument exception if an invalid string value is supplied</exception>
        public AccessType GetAccessType(string accessType)
        {
            Guard.StringNotNullOrEmpty(accessType, "accessType");

            // The match is exact and case-sensitive, so "read" or " Read" falls through to the
            // exception.
            switch (accessType)
            {
                case "Read":
                    return AccessType.Read;
                case "Write":
                    return AccessType.Write;
                case "ReadWrite":
                    return AccessType.ReadWrite;
                default:
                    throw new ArgumentException("accessType must be either of Read Write or ReadWrite", "accessType");
            }
        }
        #endregion
    }
}
