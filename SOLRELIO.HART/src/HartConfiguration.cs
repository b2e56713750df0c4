namespace SOLRELIO.HART
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SOLRELIO.Configuration;
    using SOLRELIO.Common;
    using SOLRELIO.Util;
    using SOLRELIO.Network;

    using InversionOfControl;

    /// <summary>
    /// This class provides configuration saving and loading for all HART Command XML tags.
    /// This class extends DPI Configuration class.
    /// </summary>
    public class HartConfiguration : SOLRELIO.Configuration.Configuration
    {
        #region Private Variables
        /// <summary>
        /// Map each parameter name to every command that can read or write it. After
        /// SortCommandByPriority each list is in ascending Priority order, and the lookup methods
        /// return entry 0.
        /// </summary>
        private HartCommandDictionary _ReadCommandDictionary = new HartCommandDictionary();
        private HartCommandDictionary _WriteCommandDictionary = new HartCommandDictionary();
        private HartCommandTagCollection _CommandTagCollection = new HartCommandTagCollection();
        private HartDataItemTagCollection _DataItemTagCollection = new HartDataItemTagCollection();
        /// <summary>
        /// Read by Initialize, not by the constructor.
        /// </summary>
        private string _ConfigPath;
        /// <summary>
        /// Must be a HartDataSource before GetCommandByName runs, because that method reads its
        /// Channel.
        /// </summary>
        private IDataSource _DataSource;
        #endregion Private Variables

        #region Public Accessors

        /// <summary>
        /// This property allows users to add HartCommandDefinitions to the command
        /// tags collection.
        /// </summary>
        public HartCommandTagCollection CommandTagCollection
        {
            // Return the backing variable.
            get { return _CommandTagCollection; }
            // Set the collection to the passed in value
            set { _CommandTagCollection = value; }
        }
        /// <summary>
        /// This property allows users to add HartDataItemDefinitions to the data
        /// item tags collection.
        /// </summary>
        public HartDataItemTagCollection DataItemTagCollection
        {
            // Return the backing variable.
            get { return _DataItemTagCollection; }
            // Set the collection to the passed in value
            set { _DataItemTagCollection = value; }
        }

        /// <summary>
        /// This property allows users to set the channel data source that the command will
        /// use when sending and receiving data.
        /// </summary>
        public IDataSource DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
        #endregion Public Accessors

        #region Constructors

        /// <summary>
        /// Constructor for the HART configuration.
        /// </summary>
        /// <param name="configPath">Name of the file to use.</param>
        /// <param name="typeLoader">The type loader used to instantiate types.</param>
        /// <param name="logger">The logger used to log messages.</param>
        public HartConfiguration(string configPath, ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
            _Log = logger;
            _ConfigPath = configPath;
        }

        #endregion Constructors

        #region Private Functions
        /// <summary>
        /// Creates the list on first use and then appends with no duplicate check. A parameter
        /// listed twice in one command's request gets two entries naming that command.
        /// </summary>
        private void AddWriteParamCommandMap(string paramName, HartParamInfo paramInfo)
        {
            Guard.StringNotNullOrEmpty(paramName, "paramName");
            Guard.ArgumentNotNull(paramInfo, "paramInfo");

            if (!_WriteCommandDictionary.ContainsKey(paramName))
            {
                _WriteCommandDictionary[paramName] = new List<HartParamInfo>();
            }

            List<HartParamInfo> paramInfoList = _WriteCommandDictionary[paramName];
            paramInfoList.Add(paramInfo);
        }

        /// <summary>
        /// Creates the list on first use and then appends with no duplicate check. A parameter
        /// listed twice in one command's reply gets two entries naming that command.
        /// </summary>
        private void AddReadParamCommandMap(string paramName, HartParamInfo paramInfo)
        {
            Guard.StringNotNullOrEmpty(paramName, "paramName");
            Guard.ArgumentNotNull(paramInfo, "paramInfo");

            if (!_ReadCommandDictionary.ContainsKey(paramName))
            {
                _ReadCommandDictionary[paramName] = new List<HartParamInfo>();
            }

            List<HartParamInfo> paramInfoList = _ReadCommandDictionary[paramName];
            paramInfoList.Add(paramInfo);
        }

        /// <summary>
        /// Must run after every command has been added. The lowest Priority value comes first:
        /// priorities 5, 1, 3 sort to 1, 3, 5. List.Sort is not stable, so equal priorities can end
        /// up in any order.
        /// </summary>
        private void SortCommandByPriority()
        {
            foreach (string key in _ReadCommandDictionary.Keys)
            {
                // Sorting a list in place does not change the dictionary, so enumerating Keys
                // while sorting is allowed.
                _ReadCommandDictionary[key].Sort(delegate(HartParamInfo paramInfo1, HartParamInfo paramInfo2)
                {
                    return paramInfo1.Priority.CompareTo(paramInfo2.Priority);
                });
            }

            foreach (string key in _WriteCommandDictionary.Keys)
            {
                _WriteCommandDictionary[key].Sort(delegate(HartParamInfo paramInfo1, HartParamInfo paramInfo2)
                {
                    return paramInfo1.Priority.CompareTo(paramInfo2.Priority);
                });
            }
        }
        #endregion Private Functions

        #region Public Functions

        /// <summary>
        /// This method adds a cmd tag to the cmdtag collection it allows
        /// users to add info to the configuration at runtime instead of being soley dependent
        /// upon the hart configuration xml file.
        /// </summary>
        /// <param name="cmdItemTag"></param>
        public void AddCommandTag(IConfigurationElement cmdItemTag)
        {
            // The cast throws InvalidCastException for any element that is not a
            // HartCommandDefinition. Request and extension request fill the write map, and reply
            // and extension reply fill the read map.
            Guard.ArgumentNotNull(cmdItemTag, "IConfigurationElement");

            //Get the command tag information from the stuff that was just added//
            HartCommandDefinition hartCommandTag = (HartCommandDefinition)cmdItemTag;

            // Get the Request definition from the hart command tag.
            HartRequestDefinition request = cmdItemTag.GetElement("Request") as HartRequestDefinition;
            // if it isn't null create a new HartParamterTagCollection for our new
            // HartCommandTag object....setting all of its values to the latest command information.
            if (request != null)
            {
                HartCommandInfo command = new HartCommandInfo(hartCommandTag.Name);
                // Every request parameter is mapped as writable, whatever the command's Access.
                hartCommandTag.Request = AddWriteParameterTagCollection(request.Children, command);
            }

            // Get the ExtensionRequest definition from the hart command tag.
            HartExtensionRequestDefinition extensionRequest = cmdItemTag.GetElement("ExtensionRequest") as HartExtensionRequestDefinition;
            // if it isn't null create a new HartParamterTagCollection for our new
            // HartCommandTag object....setting all of its values to the latest command information.
            if (extensionRequest != null)
            {
                HartCommandInfo command = new HartCommandInfo(hartCommandTag.Name);
                hartCommandTag.ExtendedRequest = AddWriteParameterTagCollection(extensionRequest.Children, command);
            }

            // Get the Reply definition from the hart command tag.
            HartReplyDefinition reply = cmdItemTag.GetElement("Reply") as HartReplyDefinition;
            // if it isn't null create a new HartParamterTagCollection for our new
            // HartCommandTag object....setting all of its values to the new command information.
            if (reply != null)
            {
                HartCommandInfo command = new HartCommandInfo(hartCommandTag.Name);
                // A command whose Access is exactly "ReadWrite" still gets its Reply tags but adds
                // nothing to the read map. Any other Access adds its reply parameters to the read
                // map.
                command.IsReadOnly = IsReadOnly(hartCommandTag.Access);
                hartCommandTag.Reply = AddReadParameterTagCollection(reply.Children, command);
            }

            // Get the ExtensionReply definition from the hart command tag.
            HartExtensionReplyDefinition extensionReply = cmdItemTag.GetElement("ExtensionReply") as HartExtensionReplyDefinition;
            // if it isn't null create a new HartParamterTagCollection for our new
            // HartCommandTag object....setting all of its values to the new command information.
            if (extensionReply != null)
            {
                HartCommandInfo command = new HartCommandInfo(hartCommandTag.Name);
                command.IsReadOnly = IsReadOnly(hartCommandTag.Access);
                hartCommandTag.ExtendedReply = AddReadParameterTagCollection(extensionReply.Children, command);
            }

            CommandStatusDefinition commandStatusDef = cmdItemTag.GetElement("CommandStatus") as CommandStatusDefinition;
            if (commandStatusDef != null)
            {
                foreach (ErrorDefinition cs in commandStatusDef.Children)
                {
                    try
                    {
                        // Dictionary.Add throws on a repeated code. The catch logs it and keeps
                        // the first definition, so later status entries are still processed.
                        hartCommandTag.CommandStatus.Add(cs.Code, cs);
                    }
                    catch (Exception ex)
                    {
                        _Log.Exception("Error while processing HartStatus in configuration.", ex);
                    }
                }
            }

            // Add the HartCommandTag object to the collection.
            _CommandTagCollection.Add(hartCommandTag);
        }

        /// <summary>
        /// Only the exact, case-sensitive "ReadWrite" counts as writable. Null, "Write" and every
        /// other value are treated as read only.
        /// </summary>
        private bool IsReadOnly(string accessType)
        {
            //Assumming this is read only
            bool readOnly = true;

            if (accessType == "ReadWrite")
                readOnly = false;

            return readOnly;
        }

        /// <summary>
        /// This method adds the attributes of the commands parameter tag element to the command
        /// tag collection.     
        /// </summary>
        /// <param name="elementCollection"></param>
        /// <param name="command"></param>
        /// <returns>Returns the collection of Commands</returns>
        private HartParameterTagCollection AddReadParameterTagCollection(
            ReadOnlyObservableConfigurationElementCollection elementCollection, HartCommandInfo command)
        {
            // Works in two passes. Parameters inside ParameterGroup elements go in first
            // (recursively), then the direct parameters. So children P1, Group(G1, G2), P2 yield
            // G1, G2, P1, P2, regardless of file order.
            Guard.ArgumentNotNull(command, "command");

            HartParameterTagCollection paramTagCollection = new HartParameterTagCollection();

            // If HartParamterTag is group add its parameters to
            // the hart command tags parameter tag collection.
            foreach (IConfigurationElement element in elementCollection)
            {
                // Get the definition object
                ConfigurationElement definition = (ConfigurationElement)element;

                // Only an ElementDefinition can be a parameter group.
                ElementDefinition elem = definition as ElementDefinition;
                if (elem != null)
                {
                    // If it is of type ParamterGroup add stuff
                    if (elem.TypeOf == "ParameterGroup")
                    {
                        // Nested groups are flattened. The same command info and read only flag is
                        // passed down, so grouped parameters are mapped exactly like direct ones.
                        HartParameterTagCollection paramTagSubCollection =
                            AddReadParameterTagCollection(elem.Children, command);

                        foreach (HartParameterTag paramTag in paramTagSubCollection)
                        {
                            paramTagCollection.Add(paramTag);
                        }
                    }
                }
            }

            // Don't add params from ParameterGroup
            foreach (IConfigurationElement element in elementCollection)
            {
                // Get the definition object
                ConfigurationElement definition = (ConfigurationElement)element;

                // Only an ElementDefinition can be a parameter group.
                ElementDefinition elem = definition as ElementDefinition;
                if (elem != null)
                {
                    // If it is of type ParamterGroup skip
                    if (elem.TypeOf == "ParameterGroup")
                    {
                        // Groups were expanded in the first pass, and skipping them here keeps
                        // their parameters from being added twice.
                        continue;
                    }
                }

                // If the this element is HartParameter continue
                HartParamDefinition hartParamDefinition = definition as HartParamDefinition;
                // Children that are neither a group nor a HartParamDefinition are ignored.
                if (hartParamDefinition != null)
                {
                    HartParamInfo paramInfo = new HartParamInfo();
                    paramInfo.CommandName = command.CommandName;

                    // TryParse leaves 0 when the text is not an int, and 0 sorts ahead of every
                    // positive priority.
                    int paramInfoPriority = 0;
                    int.TryParse(hartParamDefinition.Priority.ToString(), out paramInfoPriority);
                    paramInfo.Priority = paramInfoPriority;

                    // Check command is read only
                    if (command.IsReadOnly)
                    {    // Add the paramater->command map to parameter
                        // dictionary
                        AddReadParamCommandMap(hartParamDefinition.Name, paramInfo);
                    }

                    // Create a HartParamterTag
                    HartParameterTag paramTag = new HartParameterTag();

                    // Populate the HartParamterTag with required Info
                    // Get the hart paramter tags name
                    paramTag.Name = hartParamDefinition.Name;

                    // Convert.ToInt32 throws when the value cannot be converted, and nothing
                    // between here and Initialize catches it. That exception stops loading of the
                    // rest of the command section.
                    if (hartParamDefinition.Length != null)
                    {
                        paramTag.Length = Convert.ToInt32(hartParamDefinition.Length);
                    }

                    paramTag.DataType = hartParamDefinition.DataType;
                    paramTag.Value = hartParamDefinition.Value;
                    // IsCacheable and UseModbusOverHart are not copied for reply tags and stay
                    // false.
                    paramTag.Group = hartParamDefinition.Group;

                    if (hartParamDefinition.Index != null)
                    {
                        paramTag.Index = Convert.ToInt32(hartParamDefinition.Index);
                    }
                    // Add the HartParamterTag object to the paramterCollection
                    paramTagCollection.Add(paramTag);
                }
            }
            return paramTagCollection;
        }

        /// <summary>
        /// This method adds the attributes of the commands tag parameters to the command
        /// tag collection.
        /// </summary>
        /// <param name="elementCollection"></param>
        /// <param name="command"></param>
        /// <returns>Returns the collection of Commands</returns>
        private HartParameterTagCollection AddWriteParameterTagCollection(
            ReadOnlyObservableConfigurationElementCollection elementCollection, HartCommandInfo command)
        {
            // Unlike the read builder, this does not expand ParameterGroup children. Only direct
            // HartParamDefinition children become tags, and each one is always added to the write
            // map.
            Guard.ArgumentNotNull(command, "HartCommandInfo");

            HartParameterTagCollection paramTagCollection = new HartParameterTagCollection();

            // This foreach loop is used for getting parameters without group
            foreach (IConfigurationElement element in elementCollection)
            {
                // Get the definition object
                ConfigurationElement definition = (ConfigurationElement)element;

                // If the this element is HartParameterDefinition continue
                HartParamDefinition hartParamDefinition = definition as HartParamDefinition;
                if (hartParamDefinition != null)
                {
                    HartParamInfo paramInfo = new HartParamInfo();
                    paramInfo.CommandName = command.CommandName;

                    // Add the paramater->command map to parameter
                    // dictionary
                    AddWriteParamCommandMap(hartParamDefinition.Name, paramInfo);

                    // Create a HartParamterTag
                    HartParameterTag paramTag = new HartParameterTag();

                    // Populate the HartParamterTag with required Info
                    // Get the hart paramter tags name
                    paramTag.Name = hartParamDefinition.Name;

                    if (hartParamDefinition.Length != null)
                    {
                        paramTag.Length = Convert.ToInt32(hartParamDefinition.Length);
                    }

                    // The write map already holds this same HartParamInfo object (it is a
                    // reference type, since the lookups return null). Setting Priority here still
                    // reaches the mapped entry before sorting.
                    int paramInfoPriority = 0;
                    int.TryParse(hartParamDefinition.Priority.ToString(), out paramInfoPriority);
                    paramInfo.Priority = paramInfoPriority;

                    paramTag.DataType = hartParamDefinition.DataType;
                    paramTag.Value = hartParamDefinition.Value;
                    paramTag.Group = hartParamDefinition.Group;
                    paramTag.IsCacheable = hartParamDefinition.IsCached;
                    paramTag.UseModbusOverHart = hartParamDefinition.UseModbusOverHart;

                    if (hartParamDefinition.Index != null)
                    {
                        paramTag.Index = Convert.ToInt32(hartParamDefinition.Index);
                    }
                    // Add the HartParamterTag object to the paramterCollection
                    paramTagCollection.Add(paramTag);
                }
            }

            return paramTagCollection;
        }

        /// <summary>
        /// This method removes HartCommandTag object from command tag
        /// collection.
        /// </summary>
        /// <param name="commandName">Name of the command tag used for removing</param>
        public void RemoveCommandTag(string commandName)
        {
            // Only the command collection changes. The read and write maps keep entries naming
            // this command, and an unknown name is simply not removed.
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            //Remove the command from the command tag collection//
            _CommandTagCollection.Remove(commandName);
        }

        /// <summary>
        /// This method looks up the give type name and returns the type object
        /// used for instantiating a command dynamically at runtime.
        /// </summary>
        /// <param name="commandName">Name of the type for creating HART command</param>
        /// <returns>Type of the HART command</returns>
        public Type GetCommandType(string commandName)
        {
            // Returns null when there is no "typeSection" or it has no element with this name.
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            Type type = null;
            Section typeSection = GetSection("typeSection");

            if (typeSection != null && typeSection.ContainsElement(commandName))
            {
                TypeDefinition typeDefinition = typeSection.GetElement(commandName) as TypeDefinition;
                type = TypeLoader.LoadType(typeDefinition.Type);
            }

            return type;
        }

        /// <summary>
        /// This method returns the HART specified by its name, adds the HART command
        /// to Inversion of control container before it returns it.
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns>HART command object</returns>
        public HartCommand GetCommandByName(string commandName)
        {
            // Returns null for an unknown command name. Each call builds its own container from
            // the current data source, channel, this configuration and logger.
            Guard.StringNotNullOrEmpty(commandName, "commandName");

            HartCommand command = null;

            if (_CommandTagCollection.Contains(commandName))
            {
                // Get the command tag from the collection
                HartCommandDefinition commandTag = _CommandTagCollection[commandName];
                // Add the new command to the container
                CompactContainer container = new CompactContainer();
                //Get the Datasource and add it//
                container.AddComponentInstance("dataSource", typeof(IDataSource), _DataSource);
                //Get the Hart command tag from the collection//
                container.AddComponentInstance("tag", typeof(HartCommandDefinition), commandTag);
                //Get the hart configuration class instance//
                container.AddComponentInstance("config", typeof(HartConfiguration), this);
                // Get the logger object.
                container.AddComponentInstance("logger", typeof(ILogger), _Log);
                //Add the channel from the data source this is dependent on the HartDataSource so
                //cat it to get the channel instance from it
                HartDataSource dataSource = _DataSource as HartDataSource;
                // If _DataSource is not a HartDataSource, dataSource is null and reading Channel
                // throws NullReferenceException.
                container.AddComponentInstance("channel", typeof(IChannel), dataSource.Channel);

                // Get the type of the command.
                Type commandType = GetCommandType(commandTag.Value);
                // The concrete command type is looked up in typeSection by the definition's Value,
                // not its Name.
                container.AddComponent("command", typeof(HartCommand), commandType);
                command = container.Resolve<HartCommand>();
            }
            return command;
        }

        /// <summary>
        /// This method returns the HART command tag definition object.
        /// </summary>
        /// <param name="name">HART command tag name as defined in the configuration file.</param>
        /// <returns>HART command tag definition object.</returns>
        private HartCommandDefinition GetHartCommandTag(string name)
        {
            // Returns null when the section is missing or the element is not a
            // HartCommandDefinition. Any exception from the lookup is logged and also gives null.
            Guard.StringNotNullOrEmpty(name, "name");
            Section section = GetSection("commandSection");

            HartCommandDefinition hartCommandTag = null;
            try
            {
                if (section != null)
                {
                    hartCommandTag = section.GetElement(name) as HartCommandDefinition;
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Error Reading the HART Command Tag :", ex);
            }

            return hartCommandTag;
        }

        /// <summary>
        /// Returns the read command with the lowest Priority value, or null when the parameter has
        /// none. Before sorting, entry 0 is just the first command added.
        /// </summary>
        public HartParamInfo GetReadCommandNameForItem(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");

            if (_ReadCommandDictionary.ContainsKey(itemName))
            {
                if (_ReadCommandDictionary[itemName].Count > 0)
                {
                    return _ReadCommandDictionary[itemName][0];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the write command with the lowest Priority value, or null when the parameter has
        /// none. Before sorting, entry 0 is just the first command added.
        /// </summary>
        public HartParamInfo GetWriteCommandNameForItem(string itemName)
        {
            Guard.StringNotNullOrEmpty(itemName, "itemName");

            if (_WriteCommandDictionary.ContainsKey(itemName))
            {
                if (_WriteCommandDictionary[itemName].Count > 0)
                {
                    return _WriteCommandDictionary[itemName][0];
                }
            }

            return null;
        }

        /// <summary>
        /// Only the exact, case-sensitive "Long" gives a long frame. Every other non-empty value,
        /// including "long", gives short.
        /// </summary>
        public HartFrameType GetFrameType(string frame)
        {
            Guard.StringNotNullOrEmpty(frame, "frame");

            HartFrameType hartFrameType = HartFrameType.Short;
            if (frame == "Long")
            {
                hartFrameType = HartFrameType.Long;
            }

            return hartFrameType;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other text throws ArgumentException instead of
        /// falling back to a default.
        /// </summary>
        public AccessType GetAccessType(string accessType)
        {
            Guard.StringNotNullOrEmpty(accessType, "accessType");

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

        /// <summary>
        /// This method is used to Initialize the Hart Configuration file
        /// </summary>
        public void Initialize()
        {
            // Load must run first, because InitializeHartCommand reads the command section from
            // the loaded data.
            Load(_ConfigPath);
            InitializeHartCommand();
        }
        /// <summary>
        /// This method initializes HART command.
        /// </summary>
        private void InitializeHartCommand()
        {
            // Without a "commandSection" both maps stay empty, so every read and write command
            // lookup returns null.
            if (this.ContainsElement("commandSection"))
            {
                IConfigurationElement cmdItemContainer = this.GetElement("commandSection");

                foreach (IConfigurationElement cmdItemTag in cmdItemContainer.Children)
                {
                    AddCommandTag(cmdItemTag);
                }

                // Sorting once, after all commands are added, is what makes entry 0 of each list
                // the lowest Priority value.
                SortCommandByPriority();
            }
        }

        /// <summary>
        /// This method gets the Item Definition from the config file
        /// </summary>
        /// <param name="name">Item name</param>
        /// <returns>VariableDefinition</returns>
        public VariableDefinition GetDataItemDefinition(string name)
        {
            // Returns null when the section is missing or the element is not a VariableDefinition.
            // Lookup exceptions are logged and also give null.
            Guard.StringNotNullOrEmpty(name, "name");
            Section section = GetSection("dataItemSection");

            VariableDefinition itemTag = null;
            try
            {
                if (section != null)
                {
                    itemTag = section.GetElement(name) as VariableDefinition;
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("Error getting ItemDefinition for this item :", ex);
            }

            return itemTag;
        }

        /// <summary>
        /// This dispose method that implements our Dispose pattern.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // After this runs, the collections and maps are null, so any later lookup on this
            // object throws NullReferenceException. The data source is only dropped, not disposed.
            if (disposing)
            {
                // Free any other managed objects here
                if (_DataSource != null)
                {
                    _DataSource = null;
                }
                if (_DataItemTagCollection != null)
                {
                    _DataItemTagCollection.Dispose();
                    _DataItemTagCollection = null;
                }

                if (_CommandTagCollection != null)
                {
                    _CommandTagCollection.Dispose();
                    _CommandTagCollection = null;
                }

                if (_ReadCommandDictionary != null)
                {
                    _ReadCommandDictionary.Dispose();
                    _ReadCommandDictionary = null;
                }
                if (_WriteCommandDictionary != null)
                {
                    _WriteCommandDictionary.Dispose();
                    _WriteCommandDictionary = null;
                }
            }
            // Call the aggregated base's dispose method.
            base.Dispose(disposing);
        }
        #endregion Public Functions
    }
}
