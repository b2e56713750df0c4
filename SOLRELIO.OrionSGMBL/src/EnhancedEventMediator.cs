/*
 * Keeps each of the five process comparator events on the widget in step with its own settings.
 * Device value changes on enumeration items pass through two handlers: one sets setpoint B's
 * enabled state from the action type, and one sets both setpoints' units from the chosen variable.
 * User changes reach only the enabled-state handler. Changes to the measurement feature items
 * reattach the enumeration on all five variable lists. Every helper returns early when the widget
 * or its device is null, so late events after the widget closes change nothing.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Handles the five process comparator events: enables setpoint B by action type, sets setpoint
    /// units from the chosen variable, and rebuilds the variable lists when measurement features
    /// change.
    /// </summary>
    internal class EnhancedEventMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// The logger is kept in _Log, which HandleEnhancedEvent uses when a setpoint B control
        /// cannot be found.
        /// </summary>
        public EnhancedEventMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs first, before this class adjusts controls for the changed
            // item.
            base.DeviceValueChanged(sender, eventArgs);
            // Items that are not enumerations yield null here, so neither the enable handler nor
            // the unit handler runs for them.
            EnumDataItem item = eventArgs.Item as EnumDataItem;
            if (item != null)
            {
                // Both handlers run for every enumeration item and each ignores names it does not
                // own, so an action item only changes setpoint B's enabled state and a variable
                // item only changes units.
                HandleEnhancedEvent(item);
                UpdateUnits(eventArgs);
            }
            // These feature and measurement-type items change which variables the devices offer,
            // so all five comparator variable lists are rebuilt.
            if (eventArgs.Item.Name == "PetroleumMeasurementFeature_Hart" || eventArgs.Item.Name == "ConcentrationMeasurementFeature_Hart" || eventArgs.Item.Name == "GasMeasurementType" || eventArgs.Item.Name == "EnableCorrectedVolFrmHART" || eventArgs.Item.Name == "EnableMassFlowCalcFrmHART")
            {
                // Rebuilding happens only when the edited value differs from the device value. The
                // != compares object references, so two equal boxed values can still count as
                // different.
                if (eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null && eventArgs.Item.Value != eventArgs.Item.DeviceValue)
                {
                    // All five lists are refreshed whichever feature item changed, because each
                    // comparator event can select any of the affected variables.
                    RefreshEnumItems("ProcessComparatorXVarCodeEvent1");
                    RefreshEnumItems("ProcessComparatorXVarCodeEvent2");
                    RefreshEnumItems("ProcessComparatorXVarCodeEvent3");
                    RefreshEnumItems("ProcessComparatorXVarCodeEvent4");
                    RefreshEnumItems("ProcessComparatorXVarCodeEvent5");
                    
                }
            }
        }

        /// <summary>
        /// Gives setpoint A and setpoint B of the changed event the unit of the variable now
        /// selected.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            // The widget and device are checked first because the unit lookups and the refresh
            // below need both.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            // The five blocks differ only in the event number; a variable item named
            // ProcessComparatorXVarCodeEvent3 matches only the third block and updates
            // SetpointAEvent3 and SetpointBEvent3.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1")
            {
                // The cast cannot fail here because DeviceValueChanged calls this method only for
                // enumeration items.
                EnumDataItem item = eventArgs.Item as EnumDataItem;
                if (item.CurrentEnumDataValue != null)
                {

                    // The variable is looked up by the name of the selected enumeration entry;
                    // without a definition the units stay as they are.
                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);
                    // A definition whose Unit is null or empty still goes through and clears the
                    // setpoint units.
                    if (varDef != null)
                    {
                        // Setpoint A and setpoint B always get the same unit, since both are
                        // compared against the same variable.
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent1", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent1", varDef.Unit);
                        // Refreshes the widget synchronously so the new units show at once.
                        _DeviceWidget.RefreshSync();
                    }

                }
            }

            // Same unit update as event 1, for the second comparator event.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;
                if (item.CurrentEnumDataValue != null)
                {

                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);
                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent2", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent2", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }
                }
            }

            // Same unit update as event 1, for the third comparator event.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;
                if (item.CurrentEnumDataValue != null)
                {

                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);
                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent3", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent3", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }

                }
            }

            // Same unit update as event 1, for the fourth comparator event.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;
                if (item.CurrentEnumDataValue != null)
                {

                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);
                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent4", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent4", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }

                }
            }

            // Same unit update as event 1, for the fifth comparator event.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;
                if (item.CurrentEnumDataValue != null)
                {

                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);
                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent5", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent5", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }

                }
            }
        }

        /// <summary>
        /// A null or empty unit is passed on as an empty string, which clears the unit.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
             if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            // A missing control, or one that is not a TextControl, fails the is test and gets no
            // unit.
            IControl ctr = _DeviceWidget.GetControl(itemName);
            if (ctr is TextControl)
            {
                TextControl txtControl = ctr as TextControl;

                if (txtControl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                    {
                        txtControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        // An empty string is passed rather than null, so the control always
                        // receives a string.
                        txtControl.SetUnitDataItem("");
                    }
                }
            }
        }

        /// <summary>
        /// Reattaches the enumeration definition so the list reflects the device's current
        /// configuration, then writes the current value back to the widget.
        /// </summary>
        private void RefreshEnumItems(string name)
        {
            // Without a widget and device the list keeps its current entries.
            if (_DeviceWidget != null && Device != null)
            {
                // Items that are not enumerations, or that have no definition, are left as they
                // are.
                EnumDataItem item = _DeviceWidget.GetOrCreateBindableDataItem(name) as EnumDataItem;
                if (item != null && item.Definition != null)
                {
                    // The enumeration is looked up again in the device configuration by the
                    // definition's Enum reference, so the list built from it matches the device's
                    // current settings.
                    EnumerationDefinition enumDef = this.Device.FDADeviceConfiguration.GetEnumeration(item.Definition.Enum);
                    if (enumDef != null)
                    {
                        // If the configuration has no such enumeration, the item keeps its
                        // previous list.
                        item.AttachEnumeration(enumDef);
                        if (!string.IsNullOrEmpty(item.Name) && item.Value != null)
                        {
                            // The current value is set again after the new enumeration is
                            // attached, so the selector shows it against the rebuilt list; a null
                            // value or an empty name skips this step.
                            _DeviceWidget.SetValue(item.Name, item.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// User changes update only the setpoint B enable state, not units or lists.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs before the enabled state is adjusted.
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // A non-enumeration item becomes null here, and HandleEnhancedEvent then returns
            // without doing anything.
            HandleEnhancedEvent(item as EnumDataItem);
        }

        /// <summary>
        /// Setpoint B is enabled or disabled according to the action type chosen for the same event
        /// number.
        /// </summary>
        private void HandleEnhancedEvent(EnumDataItem item)
        {
            // An item with no selected enumeration entry has no action type to act on, so setpoint
            // B keeps its state.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || item == null || item.CurrentEnumDataValue == null)
            {
                return;
            }
            IControl control;
            int enumType;
            // Each action item controls setpoint B of the same event number; any other item name
            // falls to the default and changes nothing.
            switch (item.Name)
            {
                case "ProcessComparatorXActionEvent1":
                    control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent1");
                    if (control == null)
                    {
                        // A missing setpoint B control is only logged, and its state stays as it
                        // was.
                        _Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent1 control is NULL. return NULL ");
                        return;
                    }
                    // The selected entry's raw value is the action type; for example, a value of 3
                    // enables setpoint B and a value of 1 disables it.
                    enumType= Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                case "ProcessComparatorXActionEvent2":
                    control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent2");
                    if (control == null)
                    {
                         _Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent2 control is NULL. return NULL ");
                        return;
                    }
                    // Same action-type conversion as event 1, applied to the second event's
                    // setpoint B.
                    enumType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                case "ProcessComparatorXActionEvent3":
                      control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent3");
                    if (control == null)
                    {
                         _Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent3 control is NULL. return NULL ");
                        return;
                    }
                    // Same action-type conversion as event 1, applied to the third event's
                    // setpoint B.
                    enumType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                case "ProcessComparatorXActionEvent4":
                    control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent4");
                    if (control == null)
                    {
                         _Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent4 control is NULL. return NULL ");
                        return;
                    }
                    // Same action-type conversion as event 1, applied to the fourth event's
                    // setpoint B.
                    enumType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                case "ProcessComparatorXActionEvent5":
                     control = _DeviceWidget.GetControl("ProcessComparatorXSetpointBEvent5");
                    if (control == null)
                    {
                         _Log.Info("EnhancedEventMediator :: HandleEnhancedEvent : ProcessComparatorXSetpointBEvent5 control is NULL. return NULL ");
                        return;
                    }
                    // Same action-type conversion as event 1, applied to the fifth event's
                    // setpoint B.
                    enumType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(enumType, control);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Action types 0 and 1 disable setpoint B, 2 and 3 enable it, and other values leave it
        /// unchanged.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            // The widget is checked again because it performs the enable and disable calls.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            switch (eventType)
            {

                // Types 0 and 1 share the disable branch through fall-through, and types 2 and 3
                // share the enable branch.
                case 0:
                case 1:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 2:
                case 3:
                    _DeviceWidget.EnableControl(control);
                    break;
                // Any other action type, such as 4 or a negative value, leaves the control's
                // current enabled state in place.
                default:
                    break;
            }
        }

    }
}
