/*
 * Keeps the units and values of the A and B setpoints of five process comparator events in step
 * with the variable chosen for each event. A user change to one of ProcessComparatorXVarCodeEvent1
 * through Event5 first goes to UpdateUnits. UpdateUnits looks up the chosen variable's definition,
 * writes its unit onto that event's two setpoint text controls and refreshes the widget
 * synchronously. UpdateRelatedItems then asks for both setpoints to be re-read asynchronously.
 * Device-side changes only reach the base class, and items with other names pass through both
 * methods without effect.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region Using Directives

    using System;

    using SOLRELIO.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    #endregion

    #region HouseKeeping Methods

    /// <summary>
    /// Binding Layer for Event Unit Refersh 
    /// </summary>
    internal class EventUnitRefreshMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the EventUnitRefreshMediator class.
        /// </summary>
        public EventUnitRefreshMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// After the base handler and a null check, the setpoint units are updated and the
        /// related setpoints are re-read for the changed variable code.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The unit lookup and the refreshes need both the widget and its device; without them
            // only the base handling runs.
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }
            // Units are written before the asynchronous re-read is requested, so the re-read
            // setpoints land on controls that already carry the new unit.
            UpdateUnits(eventArgs);
            if (eventArgs is not null && eventArgs.Item is not null)
            {
                UpdateRelatedItems(eventArgs);
            }
        }
        /// <summary>
        /// Adds nothing to the base handler, so setpoint units follow user edits only.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// The five blocks below repeat one pattern for event numbers 1 to 5, and at most one
        /// matches a given item name. For example, choosing a variable on
        /// ProcessComparatorXVarCodeEvent3 sets the unit on ProcessComparatorXSetpointAEvent3 and
        /// ProcessComparatorXSetpointBEvent3 and touches no other setpoints.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            if (eventArgs is not null && eventArgs.Item is not null)
            {
                if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1")
                {
                    // The changed item is read as an EnumDataItem so that its currently selected
                    // entry can be reached.
                    EnumDataItem eventItem = eventArgs.Item as EnumDataItem;
                    // With no current entry there is no variable to take a unit from, so the
                    // setpoint units stay as they were.
                    if (eventItem.CurrentEnumDataValue is not null)
                    {
                        // The selected entry's Name serves as the variable name for the definition
                        // lookup. A name with no definition yields null and skips the update.
                        VariableDefinition Var_Def = Device.GetVariableDefinition(eventItem.CurrentEnumDataValue.Name);
                        if (Var_Def is not null)
                        {
                            SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent1", Var_Def.Unit);
                            SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent1", Var_Def.Unit);
                            // One synchronous refresh follows both unit writes, so the widget is
                            // refreshed once per change rather than once per control.
                            _DeviceWidget.RefreshSync();
                        }
                    }
                }

                // Same steps as for Event1, applied to the Event2 setpoints.
                if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2")
                {
                    EnumDataItem eventItem = eventArgs.Item as EnumDataItem;
                    if (eventItem.CurrentEnumDataValue is not null)
                    {
                        VariableDefinition Var_Def = Device.GetVariableDefinition(eventItem.CurrentEnumDataValue.Name);
                        if (Var_Def is not null)
                        {
                            SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent2", Var_Def.Unit);
                            SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent2", Var_Def.Unit);
                            _DeviceWidget.RefreshSync();
                        }
                    }
                }

                // Same steps again for the Event3 setpoints.
                if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3")
                {
                    EnumDataItem eventItem = eventArgs.Item as EnumDataItem;
                    if (eventItem.CurrentEnumDataValue is not null)
                    {
                        VariableDefinition Var_Def = Device.GetVariableDefinition(eventItem.CurrentEnumDataValue.Name);
                        if (Var_Def is not null)
                        {
                            SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent3", Var_Def.Unit);
                            SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent3", Var_Def.Unit);
                            _DeviceWidget.RefreshSync();
                        }
                    }
                }

                // Same steps for the Event4 setpoints.
                if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4")
                {
                    EnumDataItem eventItem = eventArgs.Item as EnumDataItem;
                    if (eventItem.CurrentEnumDataValue is not null)
                    {
                        VariableDefinition Var_Def = Device.GetVariableDefinition(eventItem.CurrentEnumDataValue.Name);
                        if (Var_Def is not null)
                        {
                            SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent4", Var_Def.Unit);
                            SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent4", Var_Def.Unit);
                            _DeviceWidget.RefreshSync();
                        }
                    }
                }

                // Same steps for the Event5 setpoints, the last of the five.
                if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
                {
                    EnumDataItem eventItem = eventArgs.Item as EnumDataItem;
                    if (eventItem.CurrentEnumDataValue is not null)
                    {
                        VariableDefinition Var_Def = Device.GetVariableDefinition(eventItem.CurrentEnumDataValue.Name);
                        if (Var_Def is not null)
                        {
                            SetUnitDataItemForItem("ProcessComparatorXSetpointAEvent5", Var_Def.Unit);
                            SetUnitDataItemForItem("ProcessComparatorXSetpointBEvent5", Var_Def.Unit);
                            _DeviceWidget.RefreshSync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a matching variable code, builds a two-item collection with that event's A and B
        /// setpoints and hands it to RefreshAsync, so only those two values are read back. A name
        /// matching none of the five requests nothing.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("ProcessComparatorXSetpointAEvent1"));
                tempCollection.Add(new Item("ProcessComparatorXSetpointBEvent1"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("ProcessComparatorXSetpointAEvent2"));
                tempCollection.Add(new Item("ProcessComparatorXSetpointBEvent2"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("ProcessComparatorXSetpointAEvent3"));
                tempCollection.Add(new Item("ProcessComparatorXSetpointBEvent3"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("ProcessComparatorXSetpointAEvent4"));
                tempCollection.Add(new Item("ProcessComparatorXSetpointBEvent4"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                ItemCollection tempCollection = new ItemCollection();
                tempCollection.Add(new Item("ProcessComparatorXSetpointAEvent5"));
                tempCollection.Add(new Item("ProcessComparatorXSetpointBEvent5"));
                _DeviceWidget.RefreshAsync(tempCollection);
            }
        }

        /// <summary>
        /// Only a TextControl takes a unit here; a missing control or one of another type is
        /// skipped without effect.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }
            IControl control = _DeviceWidget.GetControl(itemName); //to get control from device during event trigger
            if (control is TextControl)
            {
                TextControl pControl = control as TextControl;
                if (pControl is not null)
                {
                    // A null or empty unit is written as an empty string, so the unit from the
                    // previously chosen variable is replaced rather than kept.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        pControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        pControl.SetUnitDataItem("");
                    }
                }
            }
        }
    }
    #endregion
}
