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
    /// Class for Fix Discrete Mediator
    /// </summary>
    internal class FixDiscreteMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// The instance of the helper class
        /// </summary>
        private DOUnfixHelper _loopHelper;

        /// <summary>
        /// Initializes a new instance of the FixDiscreteMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="deviceWidget">The object implementing IDeviceWidget</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public FixDiscreteMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            // The helper is given the widget before _Log is assigned here, which relies on the
            // base constructor having set _DeviceWidget.
            _loopHelper = new DOUnfixHelper(this._DeviceWidget, logger);
            _Log = logger;
        }

        /// <summary>
        /// Handles the stateevents of value item added.
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A DataItemEventArgs object that provides information about the event.</param>
        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);

            if (this._DeviceWidget == null || this._DeviceWidget.Device == null || eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
            {
                _Log.Debug("FixDiscreteMediator :: DataItemAdded :verification value is NULL");
                return;
            }

            // Each added item starts at -1, which FixedOutput1Value treats as "no selection" and
            // reverts, so nothing is written until the user picks a state.
            _DeviceWidget.SetValue(eventArgs.Item.Name, -1);
            this.SetPresentOutputValue(this._DeviceWidget.Name, false);
        }

        /// <summary>
        /// Resets the PresentOutput Value
        /// </summary>
        /// <param name="widgetName">Name of the widget</param>
        /// <param name="value">Value of the DataItem</param>
        private void SetPresentOutputValue(string widgetName, bool value)
        {
            // Only FixDiscreteOutput2Widget has a PresentOutput2 item. The widgetName argument is
            // ignored, and the widget's own name is checked instead.
            if (_DeviceWidget.Name == "FixDiscreteOutput2Widget")
            {
                this._DeviceWidget.SetValue("PresentOutput2", value);
            }           
        }

        /// <summary>
        /// Executes before close widget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            if (this._DeviceWidget.Name == "FixDiscreteOutput2Widget")
            {
                // Closing the widget sends 255 to the helper, and the result is ignored.
                _loopHelper.FixUnFixDO(255, (bool callback) => 
                {
                    return; 
                });
            }
        }

        /// <summary>
        /// Handles the UserDataItemValueChanged event of all values.
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A DataItemEventArgs object that provides information about the event</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                _Log.Debug("FixDiscreteMediator :: UserValueChanged :verification value is NULL");
                return;
            }

            this.FixedOutput1Value(eventArgs.Item);
        }

        /// <summary>
        /// Called when the fixed output value changed
        /// </summary>
        /// <param name="dataItem">The dataItem </param>
        private void FixedOutput1Value(DataItem dataItem)
        {
            DataItem tempDataItem = this._DeviceWidget.GetItem(dataItem.Name);

            // A -1 selection is undone: the hot flag is cleared and the previous value restored,
            // so no fix command is sent.
            if (Convert.ToInt32(dataItem.Value) == -1)
            {
                tempDataItem.IsHot = false;
                tempDataItem.SetUserValue(tempDataItem.OldValue);
                return;
            }

            if (dataItem.Name == "FixOutputTo2")
            {
                this.SetDOValue(dataItem, 1);
            }
        }

        /// <summary>
        /// Sets the DO Value.
        /// </summary>
        /// <param name="dataItem">The data item whose value is to be fixed</param>
        /// <param name="DOValue">DO value to be unfixed or fixed</param>
        private void SetDOValue(DataItem dataItem, int DOValue)
        {
            // The DOValue argument is unused, and the item's own value (0 or 1) picks the command.
            // PresentOutput2 is updated only after the helper reports success.
            if (Convert.ToInt32(dataItem.Value) == 0)
            {
                _loopHelper.FixUnFixDO(0, (bool callback) => 
                {
                    if (callback == true)
                    {
                        this.SetPresentOutputValue(this._DeviceWidget.Name, false);
                        dataItem.IsHot = false;
                    }

                    return;
                });
            }
            else if (Convert.ToInt32(dataItem.Value) == 1)
            {
                _loopHelper.FixUnFixDO(1, (bool callback) => 
                {
                    if (callback == true)
                    {
                        this.SetPresentOutputValue(this._DeviceWidget.Name, true);
                        dataItem.IsHot = false;
                    }

                    return;
                });
            }
        }
    }
}
