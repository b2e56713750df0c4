namespace SOLRELIO.DTM1600RALTEVIO
{
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Client;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using NLog;

    /// <summary>
    /// APMGSVMediator which will handle the APMGSVMediator's events
    /// </summary>
    internal class APMGSVMediator : WidgetMediatorBase
    {
        #region Private member

        /// <summary>
        /// Set on the first device value event so the defaults are applied once per mediator, not
        /// on every device update.
        /// </summary>
        bool _IsUpdated;

        #endregion

        #region Public Methods
        /// <summary>
        /// APMGSVMediator constructor
        /// </summary>
        public APMGSVMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Handle the change of device data value by device
        /// </summary>
        /// <param name="sender">represent the sender of activity which is raised the event</param>
        /// <param name="eventArgs">represent the class instance which can contains the value of device active data value</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (!_IsUpdated)
            {
                // Flag is set before the reset so that device events raised by the SetValue calls
                // do not re-enter it.
                _IsUpdated = true;
                SetDataItemsValues();
            }
        }

        /// <summary>
        /// Handle the change of data value of gas property by user
        /// </summary>
        /// <param name="sender">represent the sender of activity which is raised the event</param>
        /// <param name="eventArgs">represent the class instance which can contains the value of device active data value</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (this._DeviceWidget == null)
            {
                return;
            }
            if (eventArgs.Item != null && eventArgs.Item.Name != null)
            {
                // Reset runs before enabling or disabling, so values of fields about to be hidden
                // are already zeroed.
                ResetDataItems(eventArgs.Item);
                if (eventArgs.Item.Name == "GasProperty")
                {
                    // Every dependent field is disabled first so only the group for the current
                    // choice ends up enabled.
                    DisableOtherGasPropertyItems();
                    // Value "1" selects the custom gas property path; any other value returns to
                    // the predefined gas type list.
                    if (eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() == "1")
                    {
                        _DeviceWidget.EnableItem("OtherGasProperty");
                        _DeviceWidget.DisableItem("GasType");
                        EnableOtherGasPropertyItems();
                    }
                    else
                    {
                        _DeviceWidget.DisableItem("OtherGasProperty");
                        _DeviceWidget.EnableItem("GasType");
                        _DeviceWidget.ClearHotItem("GasType");
                    }
                }
                if (eventArgs.Item.Name == "OtherGasProperty")
                {
                    // Changing the custom property kind swaps which dependent group is enabled.
                    DisableOtherGasPropertyItems();
                    EnableOtherGasPropertyItems();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Enables the items that match the selected other gas property:
        /// molecular weight, specific gravity compared to air, or gas density with gas temperature and pressure.
        /// </summary>
        private void EnableOtherGasPropertyItems()
        {
            if (this._DeviceWidget == null)
            {
                return;
            }
            DataItem otherGasProperty = this._DeviceWidget.GetItem("OtherGasProperty");
            if (otherGasProperty != null && otherGasProperty.Value != null)
            {
                // "0" maps to molecular weight, "1" to specific gravity, "2" to density with
                // temperature and pressure; other values leave all disabled.
                if (otherGasProperty.Value.ToString() == "0")
                {
                    _DeviceWidget.EnableItems(new string[] { "MolecularWeight" });
                }
                else if (otherGasProperty.Value.ToString() == "1")
                {
                    _DeviceWidget.EnableItem("SpecificGravityComparedtoAir");
                }
                else if (otherGasProperty.Value.ToString() == "2")
                {
                    _DeviceWidget.EnableItems(new string[] { "GasDensity", "GasTemperature", "GasPressure" });
                }
            }
        }

        /// <summary>
        /// Disables all items that depend on the other gas property selection
        /// </summary>
        private void DisableOtherGasPropertyItems()
        {
            // Assumes _DeviceWidget is not null; callers check it before calling.
            _DeviceWidget.DisableItems(new string[] { "MolecularWeight", "SpecificGravityComparedtoAir", "GasDensity", "GasTemperature", "GasPressure" });
        }

        /// <summary>
        /// Initialize the gas property items
        /// </summary>
        private void SetDataItemsValues()
        {
            // Everything goes back to zero with only gas property and gas type editable, matching
            // the predefined gas path.
            _DeviceWidget.SetValue("GasProperty", 0);
            _DeviceWidget.SetValue("GasType", 0);
            _DeviceWidget.SetValue("OtherGasProperty", 0);
            _DeviceWidget.SetValue("MolecularWeight", 0);
            _DeviceWidget.SetValue("SpecificGravityComparedtoAir", 0);
            _DeviceWidget.SetValue("GasDensity", 0);
            _DeviceWidget.SetValue("GasTemperature", 0);
            _DeviceWidget.SetValue("GasPressure", 0);
            _DeviceWidget.EnableItem("GasProperty");
            _DeviceWidget.EnableItem("GasType");
            _DeviceWidget.DisableItem("OtherGasProperty");
            _DeviceWidget.DisableItem("MolecularWeight");
            _DeviceWidget.DisableItem("SpecificGravityComparedtoAir");
            _DeviceWidget.DisableItem("GasDensity");
            _DeviceWidget.DisableItem("GasTemperature");
            _DeviceWidget.DisableItem("GasPressure");
        }

        /// <summary>
        /// After changing the user value of Gas Property and Other Gas Property, you need to reset the values of unselected items.
        /// </summary>
        /// <param name="bindableDataItem">Represents the change of data value of gas property by user</param>
        private void ResetDataItems(DataItem bindableDataItem)
        {
            // A null value leaves the other fields as they are.
            if (bindableDataItem.Value != null)
            {
                switch (bindableDataItem.Name)
                {
                    case "GasProperty":
                        _DeviceWidget.SetValue("GasType", 0);
                        _DeviceWidget.SetValue("OtherGasProperty", 0);
                        // Choosing "0" also clears the hot mark on the changed item and reapplies
                        // the full default state.
                        if (bindableDataItem.Value.ToString() == "0")
                        {
                            bindableDataItem.IsHot = false;
                            SetDataItemsValues();
                        }
                        break;
                    case "OtherGasProperty":
                        // Each branch zeroes the fields that belong to the other two choices and
                        // keeps the selected one.
                        if (bindableDataItem.Value.ToString() == "0")
                        {
                            bindableDataItem.IsHot = false;
                            _DeviceWidget.SetValue("SpecificGravityComparedtoAir", 0);
                            _DeviceWidget.SetValue("GasDensity", 0);
                            _DeviceWidget.SetValue("GasTemperature", 0);
                            _DeviceWidget.SetValue("GasPressure", 0);
                        }
                        else if (bindableDataItem.Value.ToString() == "1")
                        {
                            _DeviceWidget.SetValue("MolecularWeight", 0);
                            _DeviceWidget.SetValue("GasDensity", 0);
                            _DeviceWidget.SetValue("GasTemperature", 0);
                            _DeviceWidget.SetValue("GasPressure", 0);
                        }
                        else if (bindableDataItem.Value.ToString() == "2")
                        {
                            _DeviceWidget.SetValue("MolecularWeight", 0);
                            _DeviceWidget.SetValue("SpecificGravityComparedtoAir", 0);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The specific gravity note is shown only when the density unit code is 90, and only
            // once subscription has loaded values.
            DataItem densityUnitCode = this._DeviceWidget.GetItem("DensityUnitCode");
            if (densityUnitCode != null && densityUnitCode.Value != null)
            {
                IControl label = this._DeviceWidget.GetControl("LayoutSGUnote");
                if (label != null)
                {
                    ((label as StackLayout)).Visible = ((densityUnitCode.Value.ToString() == "90") ? true : false);
                }
            }
        }

        #endregion

    }
}
