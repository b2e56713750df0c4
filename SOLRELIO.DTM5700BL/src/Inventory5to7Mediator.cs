/*
 * Sets the enabled state of the start and stop buttons for inventories 5 to 7 from each
 * inventory's running flag. The check runs after every completed read and every subscription. A
 * flag of 1 disables start and lets the secure-mode feature decide stop. Any other value enables
 * start and disables stop.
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
    class Inventory5to7Mediator : WidgetMediatorBase
    {
        public Inventory5to7Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The buttons are recomputed after each read so they follow the latest
            // StartStopInventory values.
            ShowProgressOfInventory();
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Also runs after subscribing, so the buttons are correct before any later read.
            ShowProgressOfInventory();
        }

        private void ShowProgressOfInventory()
        {

            // Each call pairs a flag item with its own start and stop controls. Inventories are
            // handled one at a time, and a failure to find one does not stop the others.
            ShowInProgress("StartStopInventory5", "StartInventory5", "StopInventory5");
            ShowInProgress("StartStopInventory6", "StartInventory6", "StopInventory6");
            ShowInProgress("StartStopInventory7", "StartInventory7", "StopInventory7");
        }
        /// <summary>
        /// The flag must convert to Int16, and only 1 is treated as running. While running, start
        /// is disabled, and stop is enabled only when IsSecureModeEnabled is off. For example, flag
        /// 1 without secure mode enables only stop.
        /// </summary>
        private void ShowInProgress(string variableName, string enableControl, string disableControl)
        {
            DataItem item = _DeviceWidget.GetItem(variableName);
            if (item != null && item.Value != null && Convert.ToInt16(item.Value) == 1)
            {
                EnableOrDisableControl(enableControl, false);
                if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    _Log.Debug("Inventory5to7Mediator :: ShowInProgress : IsSecureModeEnabled value is TRUE");
                    EnableOrDisableControl(disableControl, false);
                }
                else
                {
                    _Log.Debug("Inventory5to7Mediator :: ShowInProgress : IsSecureModeEnabled value is FALSE");
                    EnableOrDisableControl(disableControl, true);
                }
            }
            else if (item == null || item.Value == null)
            {
                // If the item or its value is missing, both controls keep their previous state.
                _Log.Debug("Inventory5to7Mediator :: ShowInProgress :verification value is NULL");
            }
            else
            {
                EnableOrDisableControl(enableControl, true);
                EnableOrDisableControl(disableControl, false);
            }
        }

        /// <summary>
        /// A control that cannot be found is logged at debug level and left alone.
        /// </summary>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Debug("Inventory5to7Mediator :: EnableOrDisableControl :verification value is NULL");
                return;
            }
            control.Enabled = value;
        }
    }
}
