using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Localization;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DeviceUI.Mediators
{
    /// <summary>
    /// manages the enable and disable of dataitems depending on the enable disbale of the unit property 
    /// </summary>
    public class RelationMediator : WidgetMediatorBase
    {
        public RelationMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// On read completed event hanlder
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base handler runs first. Then each read result is matched back to its data item
            // by name.
            base.AfterReadItems(source, eventArgs);
            foreach (var value in eventArgs.Response.ResultCollection)
            {
                // GetItem is expected to return an item for every read result name; its definition
                // is used without a null check.
                var dataItem = _DeviceWidget.GetItem(value.Name);
                var definition = dataItem.Definition;
                // A plain "DataItem" enables the unit item it names. An "EnumUnitDataItem" is a
                // unit and enables every item that names it. Other types are ignored.
                if (definition.TypeOf == "DataItem")
                {
                    EnableDisableAllUnitDataItem(definition, true);
                }

                else if (definition.TypeOf == "EnumUnitDataItem")
                {
                    EnableDisableAllDataItem(definition, true);
                }
            }
        }


        /// <summary>
        /// it handles the event when user changes the value on any dataitems
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // A user edit disables the same related items that a read enables, so they stay locked
            // until the next read completes.
            base.UserValueChanged(sender, eventArgs);
            var definition = eventArgs.Item.Definition;
            if (definition.TypeOf == "DataItem")
            {
                EnableDisableAllUnitDataItem(definition, false);
            }
            else if (definition.TypeOf == "EnumUnitDataItem")
            {
                EnableDisableAllDataItem(definition, false);
            }
        }

        /// <summary>
        /// Enables or disable all the related items of the databitem volumn/duration/frequency/bufferSize
        /// </summary>
        /// <param name="dataItemDefinition"></param>
        /// <param name="enable"></param>
        private void EnableDisableAllUnitDataItem(VariableDefinition dataItemDefinition, bool enable)
        {
            // Items without a "Unit" element, or whose element is not an ElementDefinition, have
            // no unit to toggle.
            if (!dataItemDefinition.ContainsElement("Unit")) return;

            ElementDefinition unitNameDefn = dataItemDefinition.GetElement("Unit") as ElementDefinition;

            if (unitNameDefn == null) return;
            // Only items in the read collection are toggled, so a unit name that is not read is
            // left unchanged.
            foreach (Item itemToread in _DeviceWidget.GetItemsToReadCollection())
            {
                if (itemToread.Name == unitNameDefn.Value)
                {
                    DataItem dataitem = _DeviceWidget.GetItem(itemToread.Name);
                    EnableDisableItem(dataitem, enable);
                }
            }
        }

        /// <summary>
        /// Disable or enable the whole related dataitem
        /// </summary>
        /// <param name="dataItemDefinition"></param>
        /// <param name="enable"></param>
        private void EnableDisableAllDataItem(VariableDefinition dataItemDefinition, bool enable)
        {
            // Scans every item in the read collection and toggles those whose "Unit" element names
            // this definition.
            foreach (Item itemToread in _DeviceWidget.GetItemsToReadCollection())
            {
                var dataitem = _DeviceWidget.GetItem(itemToread.Name);
                if (dataitem.Definition.ContainsElement("Unit"))
                {
                    // The cast result is used without a null check, so a "Unit" element that is
                    // not an ElementDefinition throws here.
                    var unitNameDefn = dataitem.Definition.GetElement("Unit") as ElementDefinition;
                    if (unitNameDefn.Value == dataItemDefinition.Name)
                    {
                        EnableDisableItem(dataitem, enable);
                    }
                }
            }
        }

        /// <summary>
        /// Enable of Disable a dataitem
        /// </summary>
        /// <param name="bindableItem"></param>
        /// <param name="enable"></param>
        private void EnableDisableItem(DataItem bindableItem, bool enable)
        {
            // A null item is skipped, so names with no matching data item are ignored.
            if (bindableItem != null)
            {
                bindableItem.Enabled = enable;
            }
        }
    }
}
