/*
 * Keeps the unit and value of each process-comparator event's two setpoints in step with the
 * device variable selected by that event's var-code item. When the device reports a
 * ProcessComparatorXVarCodeEventN item, UpdateUnits looks up the device variable named by the
 * selected enum value. It hands that variable's unit to the text controls
 * ProcessComparatorXSetpointAEventN and ProcessComparatorXSetpointBEventN through
 * SetUnitDataItemForItem and refreshes the widget synchronously. UpdateRelatedItems then asks the
 * widget to refresh those same two items asynchronously. The class holds no state of its own
 * beyond the inherited widget and log fields.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Class Definition
    /// </summary>
    internal class EventUnitRefreshMediator : WidgetMediatorBase, IWidgetMediator
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="EventUnitRefreshMediator"/> class.
        /// </summary>
        /// <param name="name">name of EventUnitRefreshMediator</param>
        /// <param name="dataConfiguration">DataConfiguration</param>
        /// <param name="widgetDefinition">WidgetDefinition </param>
        /// <param name="logger">ILogger</param>
        public EventUnitRefreshMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // UpdateUnits, UpdateRelatedItems and SetUnitDataItemForItem report missing widgets or
            // values through _Log, set here from the constructor's logger.
            _Log = logger;
        }

        /// <summary>
        /// Occurs when value received from Device
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">DataItemEventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Unlike EnhancedEventMediator, a null Value does not stop processing here; only a
            // missing argument, item or name does.
            if (eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
                return;

            // Only the five var-code items trigger work. UpdateUnits runs before
            // UpdateRelatedItems, so the setpoint controls get their unit before the asynchronous
            // refresh of the same items is requested.
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1"
                    || eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2"
                    || eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3"
                    || eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4"
                    || eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                UpdateUnits(eventArgs);
                UpdateRelatedItems(eventArgs);
            }
        }

        /// <summary>
        /// Update the units of the set point controls
        /// </summary>
        /// <param name="eventArgs">DataItemEventArgs</param>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("EventUnitRefreshMediator :: UpdateUnits : Verification value is NULL");
                return;
            }

            // Each of the five blocks tests a different exact name, so at most one runs per call;
            // the name's number N picks the pair ProcessComparatorXSetpointAEventN and
            // ProcessComparatorXSetpointBEventN.
            if (eventArgs != null && eventArgs.Item != null
                &&
                eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;

                if (item != null && item.CurrentEnumDataValue != null)
                {
                    // The Name of the selected enum value is looked up as a variable definition on
                    // the device. For example, if VarCodeEvent1 selects a value naming a device
                    // variable with unit U, both setpoint controls of event 1 get U.
                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);

                    // When no definition matches the name, the units stay unchanged, no
                    // synchronous refresh is made and nothing is logged.
                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent1", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent1", varDef.Unit);
                        // RefreshSync runs once per matched event, after both units are set.
                        _DeviceWidget.RefreshSync();
                    }
                }
                else
                {
                    // A non-enum item or one with no current enum value is logged and ends
                    // UpdateUnits; DeviceValueChanged still calls UpdateRelatedItems afterwards.
                    _Log.Error("EventUnitRefreshMediator :: UpdateUnits : ProcessComparatorXVarCodeEvent1 value is NULL");
                    return;
                }
            }

            if (eventArgs != null && eventArgs.Item != null
             &&
             eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;

                if (item != null && item.CurrentEnumDataValue != null)
                {
                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);

                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent2", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent2", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }
                }
                else
                {
                    _Log.Error("EventUnitRefreshMediator :: UpdateUnits :ProcessComparatorXVarCodeEvent2 value is NULL");
                    return;
                }
            }

            if (eventArgs != null && eventArgs.Item != null
           &&
           eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;

                if (item != null && item.CurrentEnumDataValue != null)
                {
                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);

                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent3", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent3", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }
                }
                else
                {
                    _Log.Error("EventUnitRefreshMediator :: UpdateUnits : ProcessComparatorXVarCodeEvent3 value is NULL");
                    return;
                }
            }

            if (eventArgs != null && eventArgs.Item != null
          &&
          eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;

                if (item != null && item.CurrentEnumDataValue != null)
                {
                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);

                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent4", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent4", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }
                }
                else
                {
                    _Log.Error("EventUnitRefreshMediator :: UpdateUnits : ProcessComparatorXVarCodeEvent4 value is NULL");
                    return;
                }
            }

            if (eventArgs != null && eventArgs.Item != null
          &&
          eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                EnumDataItem item = eventArgs.Item as EnumDataItem;

                if (item != null && item.CurrentEnumDataValue != null)
                {
                    VariableDefinition varDef = this.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);

                    if (varDef != null)
                    {
                        SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent5", varDef.Unit);
                        SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent5", varDef.Unit);
                        _DeviceWidget.RefreshSync();
                    }
                }
                else
                {
                    _Log.Error("EventUnitRefreshMediator :: UpdateUnits :ProcessComparatorXVarCodeEvent5 value is NULL");
                    return;
                }
            }
        }

        /// <summary>
        /// Method to update dependent Items
        /// </summary>
        /// <param name="eventArgs">DataItemEventArgs</param>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // eventArgs and its Item are not checked here; DeviceValueChanged only calls this
            // after confirming both are present and the name is one of the five.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("EventUnitRefreshMediator :: UpdateRelatedItems : Verification value is NULL");
                return;
            }

            // Uses the same mapping as UpdateUnits: event N refreshes its setpoint A and B items.
            // Each match builds a fresh ItemCollection with those two names and passes it to
            // RefreshAsync with 0 as the second argument.
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1")
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("ProcessComparatorXSetpointAEvent1"));
                itemCollection.Add(new Item("ProcessComparatorXSetpointBEvent1"));
                _DeviceWidget.RefreshAsync(itemCollection, 0);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2")
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("ProcessComparatorXSetpointAEvent2"));
                itemCollection.Add(new Item("ProcessComparatorXSetpointBEvent2"));
                _DeviceWidget.RefreshAsync(itemCollection, 0);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3")
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("ProcessComparatorXSetpointAEvent3"));
                itemCollection.Add(new Item("ProcessComparatorXSetpointBEvent3"));
                _DeviceWidget.RefreshAsync(itemCollection, 0);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4")
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("ProcessComparatorXSetpointAEvent4"));
                itemCollection.Add(new Item("ProcessComparatorXSetpointBEvent4"));
                _DeviceWidget.RefreshAsync(itemCollection, 0);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("ProcessComparatorXSetpointAEvent5"));
                itemCollection.Add(new Item("ProcessComparatorXSetpointBEvent5"));
                _DeviceWidget.RefreshAsync(itemCollection, 0);
            }
        }

        /// <summary>
        /// Set Unit for the control
        /// </summary>
        /// <param name="itemName">name of the item</param>
        /// <param name="unit">unit string</param>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            // Only the widget is checked; the device is not needed here because the caller has
            // already resolved the unit string.
            if (_DeviceWidget == null)
            {
                _Log.Error("EventUnitRefreshMediator :: SetUnitDataItemForItem : Verification value is NULL");
                return;
            }

            IControl control = _DeviceWidget.GetControl(itemName);

            // A missing control, or one that is not a TextControl, is skipped without logging, so
            // an item absent from the widget leaves no trace.
            if (control != null && control is TextControl)
            {
                TextControl textControl = control as TextControl;

                if (textControl != null)
                {
                    // A null or empty unit is normalised to string.Empty, so SetUnitDataItem never
                    // receives null; for example, a variable definition with no unit sets an empty
                    // unit on the setpoint control.
                    if (string.IsNullOrEmpty(unit) == false)
                        textControl.SetUnitDataItem(unit);
                    else
                        textControl.SetUnitDataItem(string.Empty);
                }
            }
        }
    }
}
