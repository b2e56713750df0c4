/*
 * Enables or disables the DEN_PressureOffset and PressureMeasurementType items depending on the
 * EnableCoriolisPressureComp enum item. The rule is applied once after subscription and again each
 * time a device value change names EnableCoriolisPressureComp. Both paths call EnableDisableItems,
 * which reads the item's current value from the widget rather than from the event arguments.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    #endregion
    #region HouseKeeping Methods

    /// <summary>
    /// Binding Layer for Configure External Input
    /// </summary>
    internal class ConfigureExternalInputMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        /// <summary>
        /// Initializes a new instance of the ConfigureExternalInputMediator class.
        /// </summary>
        public ConfigureExternalInputMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only EnableCoriolisPressureComp is acted on; other item names pass through the
            // switch with just the base handling.
            switch (eventArgs.Item.Name)
            {
                case "EnableCoriolisPressureComp":

                    EnableDisableItems("EnableCoriolisPressureComp");

                    break;
            }

        }

        #region HouseKeeping Methods
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Sets the initial state right after subscribing, so the two items match the device
            // before any change is reported.
            EnableDisableItems("EnableCoriolisPressureComp");
        }

        /// <summary>
        /// Nothing changes when the widget is absent, or the named item is missing, not an
        /// EnumDataItem, or has no value, so both targets keep their last state.
        /// </summary>
        private void EnableDisableItems(string name)
        {
            if (_DeviceWidget is null)
            {
                return;
            }
            DataItem compType = _DeviceWidget.GetItem(name);
            if (compType is EnumDataItem && (EnumDataItem)compType is not null && ((EnumDataItem)compType).Value is not null)
            {

                // This is a text comparison: an enum value whose string form is "2" disables both
                // items, and any other value, such as 0 or 1, enables them together.
                if (((EnumDataItem)compType).Value.ToString() == "2")
                {
                    _DeviceWidget.DisableItems("DEN_PressureOffset", "PressureMeasurementType");
                }
                else
                {
                    _DeviceWidget.EnableItems("DEN_PressureOffset", "PressureMeasurementType");
                }
            }
        }
        #endregion


    }
    #endregion
}
