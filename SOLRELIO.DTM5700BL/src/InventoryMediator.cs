/*
 * Sets the enabled state of the start and stop buttons for all seven inventories from each
 * inventory's running flag. After every completed read and every subscription, each
 * StartStopInventoryN item is checked in turn. A flag of 1 disables start and lets the secure-mode
 * feature decide stop. Any other value enables start and disables stop. Missing items or controls
 * leave the buttons untouched and produce only a debug log.
 */
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    class InventoryMediator : WidgetMediatorBase
    {
        public InventoryMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Recomputed after each read so the buttons track the current flags.
            ShowProgressOfInventory();
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Also runs after subscribing, so the buttons are set from the first values received.
            ShowProgressOfInventory();
        }

        private void ShowProgressOfInventory()
        {

            // Covers inventories 1 to 7 with the same per-inventory logic, each flag item paired
            // with its own start and stop control names.
            ShowInProgress("StartStopInventory1", "StartInventory1", "StopInventory1");
            ShowInProgress("StartStopInventory2", "StartInventory2", "StopInventory2");
            ShowInProgress("StartStopInventory3", "StartInventory3", "StopInventory3");
            ShowInProgress("StartStopInventory4", "StartInventory4", "StopInventory4");
            ShowInProgress("StartStopInventory5", "StartInventory5", "StopInventory5");
            ShowInProgress("StartStopInventory6", "StartInventory6", "StopInventory6");
            ShowInProgress("StartStopInventory7", "StartInventory7", "StopInventory7");
        }
        /// <summary>
        /// The flag must convert to Int16, and only 1 means running. While running, start is
        /// disabled, and stop is enabled unless the device reports IsSecureModeEnabled. For
        /// example, flag 1 with secure mode leaves both disabled, and flag 0 enables start and
        /// disables stop.
        /// </summary>
        private void ShowInProgress(string variableName, string enableControl, string disableControl)
        {
            DataItem item = _DeviceWidget.GetItem(variableName);
            if (item != null && item.Value != null && Convert.ToInt16(item.Value) == 1)
            {
                EnableOrDisableControl(enableControl, false);
                if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    _Log.Debug("InventoryMediator :: ShowInProgress : IsSecureModeEnabled value is TRUE");
                    EnableOrDisableControl(disableControl, false);
                }
                else
                {
                    _Log.Debug("InventoryMediator :: ShowInProgress : IsSecureModeEnabled value is FALSE");
                    EnableOrDisableControl(disableControl, true);
                }
            }
            else if (item == null || item.Value == null)
            {
                // A null item or value means no state is known, so nothing is changed.
                _Log.Debug("InventoryMediator :: ShowInProgress :verification value is NULL");
            }
            else
            {
                EnableOrDisableControl(enableControl, true);
                EnableOrDisableControl(disableControl, false);
            }
        }

        /// <summary>
        /// A missing control is logged and skipped, so the other inventories are still processed.
        /// </summary>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Debug("InventoryMediator :: EnableOrDisableControl :verification value is NULL");
                return;
            }
            control.Enabled = value;
        }
    }
}
