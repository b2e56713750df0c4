/*
 * Keeps the enhanced event page of the device widget in step with device data. AfterSubscribe and
 * DeviceValueChanged share two fields: a count of subscription callbacks, which each device value
 * change resets, and a growing list of the names of items the device has reported. The
 * variable-code and assignment enum items are refreshed on the third subscription callback since
 * the last device change when that list meets a name check. They are also refreshed on any
 * callback while certain device features are enabled. Changes to the five comparator action items,
 * from the device or the user, enable or disable the matching setpoint B control through
 * HandleEnhancedEvent and EnableDisableControl.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class EnhancedEventMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Counts AfterSubscribe calls since the last DeviceValueChanged. Only the value 3 triggers
        /// the list check, so a fourth or later callback refreshes nothing more until a device
        /// change resets it to 0.
        /// </summary>
        private int _SubscriptionCount;
        /// <summary>
        /// Names of items reported by DeviceValueChanged, each stored once and never removed, so a
        /// name still counts after later changes; ListedTotalizerRefreshItems reads it.
        /// </summary>
        private List<string> _TotalizerLst = new List<string>();
        public EnhancedEventMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Keeps the logger in _Log, which every error path in this class writes to.
            this._Log = logger;
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs first, then the counter is raised, so the check below includes
            // this callback: the third call after a reset sees 3.
            base.AfterSubscribe(sender, eventArgs);
            _SubscriptionCount++;
            if (_SubscriptionCount == 3)
            {
                ListedTotalizerRefreshItems();
            }
            // Any one of these eight feature flags is enough to refresh the seven enum items. This
            // runs on every subscription callback, so on the third call the same items can be
            // refreshed twice, once by the list check and once here.
            if (_DeviceWidget.Device.IsFeatureEnabled("IsCMValDensityAtRef") || _DeviceWidget.Device.IsFeatureEnabled("IsCMValMassConcDens") || _DeviceWidget.Device.IsFeatureEnabled("IsCMValMassConcenSG") || _DeviceWidget.Device.IsFeatureEnabled("IsCMValSpecificGravity") || 
                    _DeviceWidget.Device.IsFeatureEnabled("IsCMValVolConDens") || _DeviceWidget.Device.IsFeatureEnabled("IsCMValVolConSG") || _DeviceWidget.Device.IsFeatureEnabled("IsCMValConcDens") || _DeviceWidget.Device.IsFeatureEnabled("IsCMValConcSG"))
            {
                RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
                RefreshEnumItems("Event1VariableAssignment");
                RefreshEnumItems("Event2VariableAssignment");
            }
        }
        /// <summary>
        /// Refreshes the same seven enum items as AfterSubscribe, but only when the names collected
        /// by DeviceValueChanged satisfy the condition below.
        /// </summary>
        private void ListedTotalizerRefreshItems()
        {
            // Because && binds tighter than ||, the long chain of totalizer names holds only when
            // CM_enable is also present, and the next alternative already covers that. In effect
            // the refresh runs once the list holds any of CM_enable, enable_api,
            // EnableFuelConsumption, SensorTypeCode or EnableGasStdVolCalcs. Example: a list
            // holding only SensorTypeCode passes, while one holding every totalizer name but none
            // of those five does not.
            if ((this._TotalizerLst.Contains("Totalizer1Devicelabel")) && (this._TotalizerLst.Contains("Totalizer2Devicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer3Devicelabel")) && (this._TotalizerLst.Contains("Totalizer4Devicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer5Devicelabel")) && (this._TotalizerLst.Contains("Totalizer6Devicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer7Devicelabel")) && (this._TotalizerLst.Contains("Totalizer8InvDevicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer9InvDevicelabel")) && (this._TotalizerLst.Contains("Totalizer10InvDevicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer11InvDevicelabel")) && (this._TotalizerLst.Contains("Totalizer12InvDevicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer13InvDevicelabel")) && (this._TotalizerLst.Contains("Totalizer14InvDevicelabel")) && 
                (this._TotalizerLst.Contains("Totalizer1UserDefinedName")) && (this._TotalizerLst.Contains("Totalizer2UserDefinedName")) && 
                (this._TotalizerLst.Contains("Totalizer3UserDefinedName")) && (this._TotalizerLst.Contains("Totalizer4UserDefinedName")) && 
                (this._TotalizerLst.Contains("Totalizer5UserDefinedName")) && (this._TotalizerLst.Contains("Totalizer6UserDefinedName")) &&
                (this._TotalizerLst.Contains("Totalizer7UserDefinedName")) && (this._TotalizerLst.Contains("Totalizer8InvUserDefinedName")) && 
                (this._TotalizerLst.Contains("Totalizer9InvUserDefinedName")) && (this._TotalizerLst.Contains("Totalizer10InvUserDefinedName")) && 
                (this._TotalizerLst.Contains("Totalizer11InvUserDefinedName")) && (this._TotalizerLst.Contains("Totalizer12InvUserDefinedName")) && 
                (this._TotalizerLst.Contains("Totalizer13InvUserDefinedName")) && (this._TotalizerLst.Contains("Totalizer14InvUserDefinedName")) && 
                (this._TotalizerLst.Contains("CM_enable")) && (this._TotalizerLst.Contains("enable_api")) ||(this._TotalizerLst.Contains("CM_enable")) ||(this._TotalizerLst.Contains("enable_api"))||
                (this._TotalizerLst.Contains("EnableFuelConsumption"))||(this._TotalizerLst.Contains("SensorTypeCode"))||(this._TotalizerLst.Contains("EnableGasStdVolCalcs")))
            {
                RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
                RefreshEnumItems("Event1VariableAssignment");
                RefreshEnumItems("Event2VariableAssignment");
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Every device value change restarts the subscription count, so the list check in
            // AfterSubscribe waits for three further subscription callbacks after the last change.
            this._SubscriptionCount = 0;

            // The name is recorded before the type check below, so items that are not enumerations
            // still count toward the list check.
            if (!this._TotalizerLst.Contains(eventArgs.Item.Name))
            {
                this._TotalizerLst.Add(eventArgs.Item.Name);
            }

            EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
            // Only enumerated items go on to HandleEnhancedEvent; any other item type is logged as
            // an error and ignored.
            if (enumDataItem == null)
            {
                this._Log.Error("EnhancedEventMediator :: DeviceValueChanged : verification value is NULL ");
                return;
            }
            HandleEnhancedEvent(enumDataItem);
        }
        /// <summary>
        /// Maps the seven ConfigTotalizer and seven ConfigInventry item names to resource strings,
        /// e.g. ConfigTotalizer3 reads res_configtotalizer3. Any other name, an empty name, or a
        /// missing device or resource provider returns an empty string.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            string prefixLabel = string.Empty;
            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                return prefixLabel;
            }
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;
                case "ConfigTotalizer2":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;
                case "ConfigTotalizer3":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;
                case "ConfigTotalizer4":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;
                case "ConfigTotalizer5":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;
                case "ConfigTotalizer6":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;
                case "ConfigTotalizer7":
                    prefixLabel = Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;
                case "ConfigInventry1":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case "ConfigInventry2":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case "ConfigInventry3":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case "ConfigInventry4":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case "ConfigInventry5":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case "ConfigInventry6":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case "ConfigInventry7":
                    prefixLabel = Device.ResourceProvider.GetString("res_configinventory7");
                    break;
            }
            return prefixLabel;
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // A null item is logged and dropped here. A non-enum item becomes null through the as
            // cast below and is logged by HandleEnhancedEvent instead.
            if (item == null)
            {
                this._Log.Error("EnhancedEventMediator :: UserValueChanged : Verification value is NULL");
                return;
            }
            HandleEnhancedEvent(item as EnumDataItem);
        }
        /// <summary>
        /// Handles only the five ProcessComparatorXActionEvent items, each driving the setpoint B
        /// control with the same index. For example, ActionEvent4 reads its current enum value and
        /// enables or disables ProcessComparatorXSetpointBEvent4. Any other item name falls through
        /// the switch and changes nothing.
        /// </summary>
        private void HandleEnhancedEvent(EnumDataItem item)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || item == null)
            {
                this._Log.Error("EnhancedEventMediator :: HandleEnhancedEvent : Verification value is NULL");
                return;
            }
            switch (item.Name)
            {
                case "ProcessComparatorXActionEvent1":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent1");
                        EnumDataItem dataItem = item;
                        // A missing current value skips the update and leaves the control as it
                        // was.
                        if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                        {
                            // Convert.ToInt16 throws for a value that is not numeric or lies
                            // outside -32768 to 32767, so such a value ends the handler with an
                            // exception.
                            int enabledType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(enabledType, control);
                        }
                    }
                    break;

                case "ProcessComparatorXActionEvent2":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent2");
                        EnumDataItem dataItem = item;
                        if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                        {
                            int enabledType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(enabledType, control);
                        }
                    }
                    break;

                case "ProcessComparatorXActionEvent3":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent3");
                        EnumDataItem dataItem = item;
                        if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                        {
                            int enabledType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(enabledType, control);
                        }
                    }
                    break;

                case "ProcessComparatorXActionEvent4":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent4");
                        EnumDataItem dataItem = item;
                        if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                        {
                            int enabledType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(enabledType, control);
                        }
                    }
                    break;

                case "ProcessComparatorXActionEvent5":
                    {
                        IControl control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent5");
                        EnumDataItem dataItem = item;
                        if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Value != null)
                        {
                            int enabledType = Convert.ToInt16(dataItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(enabledType, control);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Values 0 and 1 disable the control and 2 and 3 enable it; any other value, such as 5 or
        /// -1, leaves it unchanged. A null control, for example when the widget has no control of
        /// that name, is logged and ignored.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || control == null)
            {
                this._Log.Error("EnhancedEventMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }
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
    }
}
