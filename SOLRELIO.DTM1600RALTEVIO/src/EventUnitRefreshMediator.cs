/*
 * Keeps the two setpoint fields of each process comparator event current when the device reports a
 * new variable code for that event. DeviceValueChanged filters for the five
 * ProcessComparatorXVarCodeEvent items, and UpdateRelatedItems asks the widget to refresh the
 * setpoint A and B items with the same index. SetUnitDataItemForItem sets or clears the unit shown
 * by a text control.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class EventUnitRefreshMediator : WidgetMediatorBase
    {
        public EventUnitRefreshMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs for every item, and only the five variable-code items go any
            // further.
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1" || eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2" || 
                eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3" || eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4" || 
                    eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                UpdateRelatedItems(eventArgs);
            }
        }
        /// <summary>
        /// Each name matches at most one block, so one change refreshes two items in one
        /// RefreshAsync call. For example, ProcessComparatorXVarCodeEvent3 refreshes
        /// ProcessComparatorXSetpointAEvent3 and ProcessComparatorXSetpointBEvent3.
        /// </summary>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // Without a widget or device nothing is refreshed, and the change is only logged.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                this._Log.Error("EventUnitRefreshMediator :: UpdateRelatedItems : Verification value is NULL");
                return;
            }
            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent1")
            {
                ItemCollection list = new ItemCollection();
                list.Add(new Item("ProcessComparatorXSetpointAEvent1"));
                list.Add(new Item("ProcessComparatorXSetpointBEvent1"));
                _DeviceWidget.RefreshAsync(list);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent2")
            {
                ItemCollection list = new ItemCollection();
                list.Add(new Item("ProcessComparatorXSetpointAEvent2"));
                list.Add(new Item("ProcessComparatorXSetpointBEvent2"));
                _DeviceWidget.RefreshAsync(list);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent3")
            {
                ItemCollection list = new ItemCollection();
                list.Add(new Item("ProcessComparatorXSetpointAEvent3"));
                list.Add(new Item("ProcessComparatorXSetpointBEvent3"));
                _DeviceWidget.RefreshAsync(list);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent4")
            {
                ItemCollection list = new ItemCollection();
                list.Add(new Item("ProcessComparatorXSetpointAEvent4"));
                list.Add(new Item("ProcessComparatorXSetpointBEvent4"));
                _DeviceWidget.RefreshAsync(list);
            }

            if (eventArgs.Item.Name == "ProcessComparatorXVarCodeEvent5")
            {
                ItemCollection list = new ItemCollection();
                list.Add(new Item("ProcessComparatorXSetpointAEvent5"));
                list.Add(new Item("ProcessComparatorXSetpointBEvent5"));
                _DeviceWidget.RefreshAsync(list);
            }
        }
        /// <summary>
        /// Only a TextControl is changed; any other control type, or no control under itemName, is
        /// left alone. A null or empty unit is passed on as string.Empty, so the unit is cleared
        /// rather than set to null.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null)
            {
                this._Log.Error("EventUnitRefreshMediator :: SetUnitDataItemForItem : Verification value is NULL");
                return;
            }
            IControl control = _DeviceWidget.GetControl(itemName);
            if (control != null && control is TextControl)
            {
                TextControl textControl = control as TextControl;
                if (textControl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        textControl.SetUnitDataItem(string.Empty);
                    }
                }
            }
        }
    }
}
