namespace SOLRELIO.DTMOrion
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Shows the burst variable configuration only when burst mode is on and the burst command is
    /// one of 3, 9 or 33.
    /// </summary>
    internal class BurstOptionMediator : WidgetMediatorBase
    {
        public BurstOptionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {            
            _Log = logger;
        }

        /// <summary>
        /// Handle value changed event for input/output data items
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs"><see cref="DataItemEventArgs"/> holds data item with information </param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Device value changes are processed here; user edits are processed in
            // UserValueChanged.
            ProcessBurstCommand(eventArgs.Item);
        }

        /// <summary>
        /// Handle user value changed event for input/output data items
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="eventArgs"><see cref="DataItemEventArgs"/> holds data item with information </param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            ProcessBurstCommand(eventArgs.Item);
        }

        /// <summary>
        /// Adjust the visibility of the enum or string items based on the condition
        /// </summary>
        /// <param name="eventArg">Data Item</param>
        private void ProcessBurstCommand(DataItem eventArg)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            string burstModeKey = "BurstControlIndex0";
            string burstCmdKey = "BurstCommandIndex0";

            DataItem burstModeItem = null, burstCmdItem = null;
            // Only index-0 burst items take part. For any other item both locals stay null and the
            // method returns at the check below.
            switch (eventArg.Name)
            {
                case "BurstControlIndex0":
                    burstModeItem = eventArg;
                    // Takes the partner item from the widget's bindable collection so both values
                    // are compared together, whichever one changed.
                    burstCmdItem = (_DeviceWidget as WidgetController).BindableItemCollection[burstCmdKey] as DataItem;
                    break;
                case "BurstCommandIndex0":
                    burstModeItem = (_DeviceWidget as WidgetController).BindableItemCollection[burstModeKey] as DataItem;
                    burstCmdItem = eventArg;
                    break;
            }
            
            // Until both items have a user value, visibility is left as it is rather than hidden.
            if (burstModeItem == null || burstModeItem.UserValue == null ||
                    burstCmdItem == null || burstCmdItem.UserValue == null)
            {
                _Log.Debug("BurstOptionMediator :: ProcessBurstCommand : burstItem is NULL. Returning.");
                return;
            }

            // Values are compared as strings: mode "1" is on, and only commands "3", "9" and "33"
            // show the burst variables.
            if (burstModeItem.UserValue.ToString() == "1")//on
            {
                if (burstCmdItem.UserValue.ToString() == "3" || burstCmdItem.UserValue.ToString() == "9" || burstCmdItem.UserValue.ToString() == "33")//3,9 and 33
                {//show
                    EnableorDisableItems(true);
                }
                else//hide
                {
                    EnableorDisableItems(false);
                }
            }
            else//hide
            {
                EnableorDisableItems(false);
            }
        }

        /// <summary>
        /// Enable or disable control visibility based on the condition
        /// </summary>
        /// <param name="condition">true map with show and false map with hide</param>
        private void EnableorDisableItems(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            var outputControl = _DeviceWidget.GetControl("ViewConfigureBurstVariables");
            if (outputControl == null)
            {
                _Log.Debug("BurstOptionMediator :: EnableorDisableItems : ViewConfigureBurstVariables is NULL");
                return;
            }

            if (condition)
            {
                _DeviceWidget.ShowControl(outputControl);
            }
            else
            {
                _DeviceWidget.HideControl(outputControl);
            }
        }
    }
}
