/*
 * Keeps the process-comparator event settings of a device widget consistent with the device. The
 * enum lists of the five ProcessComparatorXVarCodeEvent items are refreshed once after the first
 * subscription. They are refreshed again whenever one of the fourteen totalizer or inventory
 * device labels arrives, and when CM_enable, enable_api or EnableFuelConsumption arrives as an
 * enum item whose value differs from its device value. Enum changes from the device and from the
 * user both pass through HandleEnhancedEvent. For a ProcessComparatorXActionEventN item it reads
 * the action code and has EnableDisableControl enable or disable the matching setpoint B control.
 * The mediator's own state is only a one-shot flag; the widget and log are inherited fields.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Text;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Class Definition
    /// </summary>
    internal class EnhancedEventMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// One-shot flag, set the first time AfterSubscribe runs, so the five enum refreshes there
        /// happen once per mediator instance; later refreshes come only from DeviceValueChanged.
        /// </summary>
        private bool _IsLabelUpdated = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnhancedEventMediator"/> class.
        /// </summary>
        /// <param name="name">name of EnhancedEventMediator</param>
        /// <param name="dataConfiguration">DataConfiguration</param>
        /// <param name="widgetDefinition">WidgetDefinition </param>
        /// <param name="logger">ILogger</param>
        public EnhancedEventMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The error paths in DeviceValueChanged, UserValueChanged, HandleEnhancedEvent and
            // EnableDisableControl all write through _Log, so it is set from the same logger
            // passed to the base.
            _Log = logger;
        }

        /// <summary>
        /// Called after subscription
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="eventArgs">SubscriptionEvent</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (_IsLabelUpdated == false)
            {
                // The flag is set before refreshing, so this block runs only on the first
                // subscription even if AfterSubscribe is called again later.
                _IsLabelUpdated = true;
                // The five ProcessComparatorXVarCodeEvent items are refreshed in event order 1 to
                // 5; the same five calls are repeated in DeviceValueChanged for label and enable
                // changes.
                RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
            }
        }
        /// <summary>
        ///  Occurs when value received from device
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">DataItemEventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // A missing argument, item, name or value stops processing after the base handler, so
            // an item whose Value is null neither triggers the label refresh nor reaches
            // HandleEnhancedEvent.
            if (eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null || eventArgs.Item.Value == null)
                return;

            // Fourteen label items are matched by exact, case-sensitive name: Totalizer1 to
            // Totalizer7 Devicelabel and Totalizer8 to Totalizer14 InvDevicelabel. Any of them
            // arriving from the device refreshes the five var-code enum lists. This check runs
            // before the enum cast below, so it applies whatever the item's type.
            if (eventArgs.Item.Name == "Totalizer1Devicelabel" ||
                eventArgs.Item.Name == "Totalizer2Devicelabel" ||
                eventArgs.Item.Name == "Totalizer3Devicelabel" ||
                eventArgs.Item.Name == "Totalizer4Devicelabel" ||
                eventArgs.Item.Name == "Totalizer5Devicelabel" ||
                eventArgs.Item.Name == "Totalizer6Devicelabel" ||
                eventArgs.Item.Name == "Totalizer7Devicelabel" ||
                eventArgs.Item.Name == "Totalizer8InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer9InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer10InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer11InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer12InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer13InvDevicelabel" ||
                eventArgs.Item.Name == "Totalizer14InvDevicelabel")
            {
                RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
            }

            // Only enum items continue; any other item type is logged as an error and ends the
            // handler here, so the CM_enable check below also needs an enum item.
            EnumDataItem item = eventArgs.Item as EnumDataItem;

            if (item == null)
            {
                _Log.Error("EnhancedEventMediator :: DeviceValueChanged : verification value is NULL ");
                return;
            }

            // HandleEnhancedEvent is called for every enum item but acts only on the five
            // ProcessComparatorXActionEvent names and ignores the rest.
            HandleEnhancedEvent(item);

            // The three enable switches also refresh the var-code lists, but only when both Value
            // and DeviceValue are present and the != comparison reports them different; equal or
            // missing values cause no refresh.
            if (eventArgs.Item.Name == "CM_enable" || eventArgs.Item.Name == "enable_api" || eventArgs.Item.Name == "EnableFuelConsumption")
            {
                if (eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null)
                {
                    if (eventArgs.Item.Value != eventArgs.Item.DeviceValue)
                    {
                        RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                        RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                        RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                        RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                        RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
                    }
                }

            }
        }

        /// <summary>
        /// Occurs when User Changed 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">DataItemEventArgs</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            DataItem item = eventArgs.Item;

            if (item == null)
            {
                _Log.Error("EnhancedEventMediator :: UserValueChanged : Verification value is NULL");
                return;
            }

            // The item's null check above runs after the base handler. A non-enum item passes it
            // and becomes null through this cast, and HandleEnhancedEvent then logs and rejects
            // it.
            HandleEnhancedEvent(item as EnumDataItem);
        }

        /// <summary>
        /// Method to handle enhanced event
        /// </summary>
        /// <param name="item">EnumDataItem</param>
        private void HandleEnhancedEvent(EnumDataItem item)
        {
            // Requires the widget, its device and an enum item; the device is not used below, but
            // its absence still stops processing.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || item == null)
            {
                _Log.Error("EnhancedEventMediator :: HandleEnhancedEvent : Verification value is NULL");
                return;
            }

            string name = item.Name;

            int eventType;

            IControl setPointB;
            EnumDataItem dataItem;

            // Each ProcessComparatorXActionEventN selects the ProcessComparatorXSetpointBEventN
            // control with the same N; names outside these five cases fall through with no effect.
            // For example, ProcessComparatorXActionEvent3 with current enum value 2 looks up
            // ProcessComparatorXSetpointBEvent3 and enables it.
            switch (name)
            {
                case "ProcessComparatorXActionEvent1":
                    setPointB = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent1");
                    dataItem = item;

                    // Nothing changes when the setpoint B control is not on the widget or no
                    // current enum value is selected.
                    if (setPointB != null && dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                    {
                        // Convert.ToInt16 throws if the enum value cannot be converted to a 16-bit
                        // integer, for example a non-numeric string or a number above 32767; the
                        // result widens to int.
                        eventType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, setPointB);
                    }
                    break;

                case "ProcessComparatorXActionEvent2":
                    setPointB = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent2");
                    dataItem = item;

                    if (setPointB != null && dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                    {
                        eventType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, setPointB);
                    }
                    break;

                case "ProcessComparatorXActionEvent3":
                    setPointB = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent3");
                    dataItem = item;

                    if (setPointB != null && dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                    {
                        eventType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, setPointB);
                    }
                    break;

                case "ProcessComparatorXActionEvent4":
                    setPointB = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent4");
                    dataItem = item;

                    if (setPointB != null && dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                    {
                        eventType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, setPointB);
                    }
                    break;

                case "ProcessComparatorXActionEvent5":
                    setPointB = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent5");
                    dataItem = item;

                    if (setPointB != null && dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                    {
                        eventType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, setPointB);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to enable disable control
        /// </summary>
        /// <param name="eventType">event type</param>
        /// <param name="control">IControl</param>
        private void EnableDisableControl(int eventType, IControl control)
        {
            // Repeats the widget and device check of HandleEnhancedEvent, so this method also
            // guards itself if it is called from elsewhere.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("EnhancedEventMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }

            // Action codes 0 and 1 disable the setpoint B control and 2 and 3 enable it; any other
            // code, such as 4 or a negative value, leaves the control in whatever state it already
            // had.
            switch (eventType)
            {
                case 0:
                case 1:
                    _DeviceWidget.DisableControl(control);
                    break;

                case 2:
                case 3:
                    _DeviceWidget.EnableControl(control);
                    break;
            }
        }

        /// <summary>
        /// This function returns prefix label 
        /// Configuration Label - Totaliser
        /// Coniguration Label - Inventory
        /// </summary>
        /// <param name="itemName">item name</param>
        /// <returns>returns prefix name</returns>
        private string GetPrefixLabel(string itemName)
        {
            // Maps the seven ConfigTotalizer names and seven ConfigInventry names to resource
            // strings from the device's ResourceProvider. The result starts empty and stays empty
            // when the device or provider is missing, the name is null or empty, or no case
            // matches.
            string prefixName = string.Empty;

            if (Device == null || Device.ResourceProvider == null)
                return prefixName;

            if (string.IsNullOrEmpty(itemName))
                return prefixName;

            // Names match exactly; for example ConfigInventry2 reads resource key
            // res_configinventory2, while ConfigTotalizer8 hits the default and returns the empty
            // string.
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;

                case "ConfigTotalizer2":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;

                case "ConfigTotalizer3":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;

                case "ConfigTotalizer4":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;

                case "ConfigTotalizer5":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;

                case "ConfigTotalizer6":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;

                case "ConfigTotalizer7":
                    prefixName = Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;

                case "ConfigInventry1":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory1");
                    break;

                case "ConfigInventry2":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory2");
                    break;

                case "ConfigInventry3":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory3");
                    break;

                case "ConfigInventry4":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory4");
                    break;

                case "ConfigInventry5":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory5");
                    break;

                case "ConfigInventry6":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory6");
                    break;

                case "ConfigInventry7":
                    prefixName = Device.ResourceProvider.GetString("res_configinventory7");
                    break;

                default:
                    break;
            }

            // Whatever GetString returned is passed back unchanged.
            return prefixName;
        }
    }
}
