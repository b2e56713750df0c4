/*
 * Resolves one configured expression item into a state value. It looks the item up in the
 * HartExpressionSection and walks that item's child states in ascending Priority. For each state
 * it reads the state's child items through the HART data source and reports the Value of the first
 * state with any item that reads as true. The result item starts with the value "Good" and a Bad
 * status, and it keeps that Bad status unless a state matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Configuration.Device;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    /// <summary>
    /// 设备状态综合判断读命令
    /// </summary>
    public class DeviceStatusReadCommand : HartCommand
    {

        #region 预留

        IDataSource _DataSource = null;               // 数据源
        HartConfiguration _Config = null;             // 数据文件

        #endregion

        public DeviceStatusReadCommand(ILogger logger)
            : base(logger)
        {
        }

        public DeviceStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel, ILogger logger)
            : base(dataSource, tag, config, channel, logger)
        {
            _Log = logger;
            _DataSource = dataSource;
            _Config = config;
        }

        #region ICommand<ItemCollection,ItemValueResultCollection> 成员

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = StatusCode.Good;

            // Only the first requested item is evaluated; the guard above ensures there is one,
            // and any further items are ignored.
            string itemName = itemsToRead.FirstOrDefault().Name;

            values = new ItemValueResultCollection();
            ItemValueResult itemResult = new ItemValueResult(itemName) { Value = "Good", StatusCode = StatusCode.Bad };
            values.Add(itemResult);
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection realItemsToRead = new ItemCollection();

            // With no expression section or no matching HartExprCommandDefinition, nothing is read
            // and Good is returned while the item status stays Bad.
            Section ddSearchSection = _Config.GetSection("HartExpressionSection");
            if (ddSearchSection != null)
            {
                HartExprCommandDefinition cmdItem = ddSearchSection.GetElement(itemName) as HartExprCommandDefinition;
                if (cmdItem != null)
                {
                    // Cast and the ItemDefinition cast below require every child to be of that
                    // type, otherwise an InvalidCastException is thrown.
                    IEnumerable<HartStateDefinition> stateDefList = cmdItem.GetChildren().Cast<HartStateDefinition>();
                    foreach (HartStateDefinition state in from p in stateDefList orderby p.Priority select p)
                    {
                        // The same list is reused for each state, so it is cleared to hold only
                        // the current state's items.
                        realItemsToRead.Clear();

                        foreach (IConfigurationElement elem in state.GetChildren())
                        {
                            ItemDefinition item = (ItemDefinition)elem;
                            Item itemRead = new Item(item.Name);
                            realItemsToRead.Add(itemRead);
                        }

                        ItemValueResultCollection resultCollection = new ItemValueResultCollection();

                        // The read status is kept in result even when it fails, so after the last
                        // state the method returns the status of the final read; diagnosticInfo is
                        // replaced by that read's diagnostics.
                        result = _HartDataSource.Read(new OperationContext(), realItemsToRead, out resultCollection, out diagnosticInfo);

                        foreach (ItemValueResult resultItem in resultCollection)
                        {
                            // Convert.ToBoolean turns null into false and throws on strings other
                            // than true or false. For example, with states at priorities 1 and 2
                            // where only a priority-2 item reads true, the value of the priority-2
                            // state is reported.
                            bool value = Convert.ToBoolean(resultItem.Value);
                            if (value)
                            {
                                itemResult.Value = state.Value;
                                itemResult.StatusCode = result;
                                return result;
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
