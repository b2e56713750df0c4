namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Class for Inventory Mediator
    /// </summary>
    internal class InventoryMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the InventoryMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="dataConfiguration">The object implementing Widget controller</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public InventoryMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Executes after reading data 
        /// </summary>
        /// <param name="source">The object where the event handler is attached</param>
        /// <param name="eventArgs">The event data</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The button states are refreshed after both reads and subscriptions, so they track
            // both the device values and the write-protect state.
            this.ShowProgressOfInventory();            
        }

        /// <summary>
        /// Called after each item is subscribed
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A SubscriptionEvent object that provides information about the event.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            this.ShowProgressOfInventory();             
        }

        /// <summary>
        /// Display progress of inventory
        /// </summary>
        private void ShowProgressOfInventory()
        {
            // Seven inventories, each with a status variable and a start/stop button pair.
            this.ShowInProgress("StartStopInventory1", "StartInventory1", "StopInventory1");
            this.ShowInProgress("StartStopInventory2", "StartInventory2", "StopInventory2");
            this.ShowInProgress("StartStopInventory3", "StartInventory3", "StopInventory3");
            this.ShowInProgress("StartStopInventory4", "StartInventory4", "StopInventory4");
            this.ShowInProgress("StartStopInventory5", "StartInventory5", "StopInventory5");
            this.ShowInProgress("StartStopInventory6", "StartInventory6", "StopInventory6");
            this.ShowInProgress("StartStopInventory7", "StartInventory7", "StopInventory7");
        }

        /// <summary>
        /// Display progress of inventory
        /// </summary>
        /// <param name="variableName">The variable name</param>
        /// <param name="enableControl">The control to be enabled</param>
        /// <param name="disableControl">The control to be disabled</param>
        private void ShowInProgress(string variableName, string enableControl, string disableControl)
        {
            if (this._DeviceWidget == null || this.Device == null)
            {
                _Log.Error("InventoryMediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }

            DataItem writeProtectData = this._DeviceWidget.GetItem("byWriteProtectCode");

            if (writeProtectData == null || writeProtectData.Value == null)
            {
                _Log.Error("InventoryMediator :: ShowInProgress : writeProtect or writeProtect value is Null");
                return;
            }

            DataItem enable = this._DeviceWidget.GetItem(variableName);

            // Status 1 means the inventory is running: Start is disabled, and Stop is enabled only
            // when write protect is not "1".
            if (enable != null && enable.Value != null && Convert.ToInt16(enable.Value) == 1)
            {
                this.EnableOrDisableControl(enableControl, false);

                if (writeProtectData.Value.ToString() == "1")
                {
                    this.EnableOrDisableControl(disableControl, false);
                }
                else
                {
                    this.EnableOrDisableControl(disableControl, true);
                }

                return;
            }

            // For a stopped or unknown inventory, Start is enabled and Stop disabled, regardless
            // of write protect.
            this.EnableOrDisableControl(enableControl, true);
            this.EnableOrDisableControl(disableControl, false);
        }

        /// <summary>
        /// Method to perform Enable/Disable of a control
        /// </summary>
        /// <param name="controlName">The name of the control</param>
        /// <param name="value">Value of the control to enable or to disable</param>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl enableControl = this._DeviceWidget.GetControl(controlName);

            if (enableControl == null)
            {
                _Log.Debug("InventoryMediator :: EnableOrDisableControl :verification value is NULL");
                return;
            }

            enableControl.Enabled = value;
        }
    }
}
