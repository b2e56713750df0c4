/*
 * Reports whether a HART device is in burst mode or polled, as a single item value of Burst or
 * Polled. The item's name selects an expression definition in the HartExpressionSection of the
 * configuration. Its states are sorted by Priority, and the items of the first state are read from
 * the data source. Any read value that converts to true gives Burst, and the item's status becomes
 * that read's status. Without a matching section, definition or state, the item stays Polled with
 * a Bad status while the method returns Good.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System.Configuration;

namespace SOLRELIO.HART
{
    public class DeviceCommunicationStatusReadCommand : HartCommand
    {
        private IDataSource _DataSource = null;
        /// <summary>
        /// Kept from the constructor so Read can find the expression section.
        /// </summary>
        private HartConfiguration _Config = null;
        public DeviceCommunicationStatusReadCommand(ILogger logger)
            : base(logger)
        {}

        public DeviceCommunicationStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            this._Log = logger;
            this._DataSource = dataSource;
            this._Config = config;
        }

        public override StatusCode Read(SOLRELIO.Common.OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = StatusCode.Good;

            // Only the first requested item is answered; any further items get no value.
            string name = itemsToRead.FirstOrDefault().Name;
            values = new ItemValueResultCollection();

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The item starts as Polled with a Bad status. That status is replaced by the status
            // of the device read once a read is made.
            ItemValueResult Result = new ItemValueResult(name)
            {
                Value = "Polled",
                StatusCode = StatusCode.Bad
            };

            values.Add(Result);

            diagnosticInfoCollection = new DiagnosticInfoCollection();

            ItemCollection ItemsToRead = new ItemCollection();
            // With no section, no definition of this name, or a definition that is not a
            // HartExprCommandDefinition, the method returns Good with the Polled and Bad result.
            SOLRELIO.Configuration.Section ExpressionSection = this._Config.GetSection("HartExpressionSection");
            if (ExpressionSection != null)
            {
                HartExprCommandDefinition ExpressionDef = ExpressionSection.GetElement(name) as HartExprCommandDefinition;
                if (ExpressionDef != null)
                {
                    // Cast throws InvalidCastException if a child is not a HartStateDefinition.
                    IEnumerable<HartStateDefinition> SortedHartTags = ExpressionDef.GetChildren().Cast<HartStateDefinition>();
                    // States are taken in ascending Priority, and the return inside the loop means
                    // only the first is evaluated. For example, with priorities 2 and 1, the state
                    // with Priority 1 is used.
                    foreach (HartStateDefinition State in SortedHartTags.OrderBy(p => p.Priority))
                    {
                        ItemsToRead.Clear();
                        foreach (SOLRELIO.Configuration.IConfigurationElement Child in State.GetChildren())
                        {
                            // Each child of the state must be an ItemDefinition; the cast throws
                            // otherwise.
                            SOLRELIO.Common.ItemDefinition itemDefinition = (SOLRELIO.Common.ItemDefinition)Child;
                            ItemsToRead.Add(new Item(itemDefinition.Name));
                        }


                        ItemValueResultCollection itemValues = new ItemValueResultCollection();
                        // The read uses a new OperationContext, and its diagnostics replace the
                        // collection returned to the caller.
                        result = this._HartDataSource.Read(new SOLRELIO.Common.OperationContext(), ItemsToRead, out itemValues, out diagnosticInfoCollection);
                        bool BurstMode = false;

                        foreach (ItemValueResult itemValue in itemValues)
                        {
                            // Convert.ToBoolean returns false for null and throws FormatException
                            // for text other than True or False. For example, read values false
                            // and true give Burst.
                            if (Convert.ToBoolean(itemValue.Value))
                            {
                                BurstMode = true;
                                break;
                            }
                        }

                        Result.Value = BurstMode ? "Burst" : "Polled";
                        Result.StatusCode = result;
                        return result;
                    }
                }
            }

            // Reached only when no state is evaluated, returning Good.
            return result;
        }
    }
}
