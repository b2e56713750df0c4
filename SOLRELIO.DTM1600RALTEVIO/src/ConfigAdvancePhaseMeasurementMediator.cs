/*
 * Keeps the configuration page of a device widget current. It rebuilds the four ContractTotal enum
 * lists when the page first subscribes and again when a totalizer inventory label changes, and it
 * turns the device clock reading into values for the last clock date and time items. Its only
 * state is a flag that limits the first-subscribe refresh to once per mediator instance.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Text;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public partial class ConfigAdvancePhaseMeasurementMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set on the first AfterSubscribe and never reset, so later subscriptions on the same
        /// instance skip the initial rebuild of the four lists.
        /// </summary>
        private bool IsLabelUpdated = false;
        public ConfigAdvancePhaseMeasurementMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (!IsLabelUpdated)
            {
                IsLabelUpdated = true;
                RefreshEnumItems("ContractTotal1");
                RefreshEnumItems("ContractTotal2");
                RefreshEnumItems("ContractTotal3");
                RefreshEnumItems("ContractTotal4");
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Every branch below needs a device value, so changes that arrive without one are
            // ignored.
            if (_DeviceWidget == null || eventArgs.Item.DeviceValue == null) { return; }

            if (eventArgs.Item.Name == "RTCDate")
            {
                if (_DeviceWidget == null || eventArgs.Item.DeviceValue == null) { return; }
                // RTCDate counts seconds from the start of 1970; for example, 86400 gives exactly
                // one day later. Convert.ToUInt32 throws for a negative value or one above
                // uint.MaxValue.
                System.DateTime dateTime = new System.DateTime(1970, 1, 1);
                dateTime = dateTime.AddSeconds(Convert.ToUInt32(eventArgs.Item.DeviceValue));

                // Both items get the same full DateTime, and each one is set only if the widget
                // has it.
                DataItem dateItem = _DeviceWidget.GetItem("last_clock_date");
                if (dateItem != null)
                {
                    dateItem.SetDeviceValue(new ItemValueResult() { Name = "last_clock_date", Value = dateTime });
                }
                DataItem timeItem = _DeviceWidget.GetItem("last_clock_time");
                if (timeItem != null)
                {
                    timeItem.SetDeviceValue(new ItemValueResult() { Name = "last_clock_time", Value = dateTime });
                }
            }
            

            // A change to any of the seven inventory labels, numbers 8 to 14, rebuilds all four
            // ContractTotal lists, the same set as on first subscribe.
            if (eventArgs.Item.Name == "Totalizer8InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer9InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer10InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer11InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer12InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer13InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer14InvDevicelabel")
            {
                // The rebuild runs only when both the value and the device value are present and
                // the two compare unequal.
                if (eventArgs.Item.Value != null &&
                    eventArgs.Item.DeviceValue != null &&
                    eventArgs.Item.Value != eventArgs.Item.DeviceValue)
                {
                    RefreshEnumItems("ContractTotal1");
                    RefreshEnumItems("ContractTotal2");
                    RefreshEnumItems("ContractTotal3");
                    RefreshEnumItems("ContractTotal4");
                }
            }
        }

        /// <summary>
        /// Same name-to-resource mapping as on the phase measurement page, but a missing device or
        /// resource provider is also logged before the empty string is returned.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            string label = string.Empty;
            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                _Log.Error("ConfigAdvancePhaseMeasurementMediator :: RefreshEnumItems : Device Or Device.ResourceProvider is null.");
                return label;
            }

            switch (itemName)
            {
                case "ConfigInventry1":
                    label = Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case "ConfigInventry2":
                    label = Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case "ConfigInventry3":
                    label = Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case "ConfigInventry4":
                    label = Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case "ConfigInventry5":
                    label = Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case "ConfigInventry6":
                    label = Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case "ConfigInventry7":
                    label = Device.ResourceProvider.GetString("res_configinventory7");
                    break;
            }
            return label;
        }

    }
}
