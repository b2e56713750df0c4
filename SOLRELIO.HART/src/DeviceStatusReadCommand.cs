namespace SOLRELIO.HART
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Network;
    using SOLRELIO.Util;

    /// <summary>
    /// This class takes care of the DeviceStatus item read.
    /// The main functionality is to provide device status as per configuration defined in the Hart Configuration file
    /// </summary>
    public class DeviceStatusReadCommand : HartCommand
    {
        /// <summary>
        /// Dummy variable to be able to access the configuration easier
        /// </summary>
        private IDataSource _DataSource = null;

        /// <summary>
        /// Dummy variable to be able to access the configuration easier
        /// </summary>
        private HartConfiguration _Config = null;

        /// <summary>
        /// This constructor is used when we want to create the command,
        /// but we are never going to execute it (only need to access its information)
        /// </summary>
        /// <param name="logger">The logger</param>
        public DeviceStatusReadCommand(ILogger logger)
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
        public DeviceStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
            _DataSource = dataSource;
            _Config = config;
        }

         /// <summary>
        /// Executes a series of reads, based on the values returned by a first command,
        /// which is defined in the configuration as well.
        /// </summary>
        /// <param name="context">Context for the operation (e.g. sessions).</param>
        /// <param name="itemsToRead">Items to read.</param>
        /// <param name="values">Item values.</param>
        /// <param name="diagnosticInfo">Diagnostic info.</param>
        /// <returns>
        /// Overall operation result code.
        /// </returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode resultCode = StatusCode.Good;

            // Identifier of the item passed in
            string itemTag = itemsToRead.FirstOrDefault().Name;

            // The output value collection of values
            values = new ItemValueResultCollection();
            // The placeholder value reads "Good" but carries a Bad status code; it takes the
            // overall result code once the configuration has been resolved, so callers must check
            // the status code, not the text.
            ItemValueResult value = new ItemValueResult(itemTag);
            value.Value = "Good";
            value.StatusCode = StatusCode.Bad;

            values.Add(value);

            // The uut parameter to read
            ItemCollection itemCollection = new ItemCollection();

            diagnosticInfo = new DiagnosticInfoCollection();

            // The configuration with definitions and priorities
            Section statusSection = this._Config.GetSection("HartExpressionSection");
            // Without the expression section there is nothing to evaluate, so the read fails
            // before any device traffic.
            if (statusSection == null)
            {
                _Log.Error("DeviceStatusReadCommand::Read:ExpressionSection is not defined in Hart Configuration xml");
                return SOLRELIO.Common.StatusCode.Bad;
            }

            // defines the structure of the returned document, and tells what to read
            HartExprCommandDefinition tag = statusSection.GetElement(itemTag) as HartExprCommandDefinition;
            if (tag == null)
            {
                _Log.Error(string.Format(@"DeviceStatusReadCommand::Read:Unable to get expressionCommandDefinition for the item {0}", itemTag));
                return SOLRELIO.Common.StatusCode.Bad;
            }

            // Cast throws if any child is not a HartStateDefinition, so every child of the
            // expression definition must be a state definition.
            IEnumerable<HartStateDefinition> hartDefinitions = tag.GetChildren().Cast<HartStateDefinition>();

            if (hartDefinitions == null)
            {
                return resultCode;
            }

            // Every variable of every state is gathered into one request so the device is read
            // once, not once per state.
            foreach (HartStateDefinition stateDef in hartDefinitions.OrderBy(p => p.Priority))
            {
                if (stateDef == null)
                {
                    continue;
                }

                foreach (IConfigurationElement stateDefVariable in stateDef.GetChildren())
                {
                    // A direct cast throws on a wrong type instead of yielding null, so this null
                    // check only skips null entries.
                    ItemDefinition itemDef = (ItemDefinition)stateDefVariable;
                    if (itemDef == null)
                    {
                        continue;
                    }

                    Item item = new Item(itemDef.Name);
                    itemCollection.Add(item);
                }
            }

            if (itemCollection.Count > 0)
            {
                // to read all the Device Status items (like pressure, temperature etc)
                ItemValueResultCollection itemValueResultCollection = new ItemValueResultCollection();
                // The whole batch shares one status code; a partial failure still returns whatever
                // values came back.
                resultCode = this._HartDataSource.Read(new SOLRELIO.Common.OperationContext(), itemCollection, out itemValueResultCollection, out diagnosticInfo);

                // now find the first one that's active, and stop processing
                foreach (HartStateDefinition stateDef in hartDefinitions.OrderBy(p => p.Priority))
                {
                    if (stateDef == null)
                    {
                        continue;
                    }

                    bool result = this.IsAlertActive(stateDef, itemValueResultCollection);

                    if (result)
                    {
                        value.Value = stateDef.Value;
                        // The read status is copied when a state matches; if none is active
                        // the result keeps the "Good" text with the read status.
                        value.StatusCode = resultCode;
                        return resultCode;
                    }
                }
            }

            value.StatusCode = resultCode;
            return resultCode;
        }

         /// <summary>
        /// This method returns true if the alert condition defined in the XML document is active
        /// </summary>
        /// <param name="stateDefinition">Configuration data from the command definition, as pulled out from the command configuration file</param>
        /// <param name="valueResultCollection">The collection of data extracted from the items contained in the Variables section of the XML document</param>
        /// <returns>True if any of the variables in this state is active</returns>
        private bool IsAlertActive(HartStateDefinition stateDefinition, ItemValueResultCollection valueResultCollection)
        {
            // Stays false when no variable is present or parsable, so a missing reading never
            // raises an alert.
            bool isActive = false;

            ReadOnlyObservableConfigurationElementCollection children = stateDefinition.GetChildren();
            if (children == null)
            {
                _Log.Error(string.Format("DeviceStatusReadCommand:IsAlertActive:Unable to check alert condition, Items are not present in {0} state", stateDefinition.Name));
                return isActive;
            }

            foreach (IConfigurationElement itemDefinition in stateDefinition.GetChildren())
            {
                ItemDefinition itemDef = (ItemDefinition)itemDefinition;
                if (itemDef == null)
                {
                    continue;
                }

                // Names are matched exactly and case-sensitively against the batch result; if a
                // name appears twice, only the first value is used.
                ItemValueResult itemToCheck = valueResultCollection.Where(IV => IV.Name.Equals(itemDef.Name)).FirstOrDefault();

                if (itemToCheck == null || itemToCheck.Value == null)
                {
                    continue;
                }

                // A value that does not parse as a boolean counts as false, and so does every
                // non-boolean text such as "1".
                Boolean.TryParse(itemToCheck.Value.ToString(), out isActive);

                // Any single true variable makes the whole state active, so the state is an OR of
                // its variables.
                if (isActive == true)
                {
                    break;
                }
            }

            return isActive;
        }
    }
}
