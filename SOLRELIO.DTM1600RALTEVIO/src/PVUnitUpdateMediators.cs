/*
 * Keeps the unit labels and values of secondary-output and frequency-output items in line with the
 * unit-code settings. UpdateUnits and UpdateRelatedItems react only to seven unit-code item names.
 * UpdateUnits looks up a variable definition by the name of the item's current enum value and sets
 * its unit on eight text controls through SetUnitDataItemForItem. UpdateRelatedItems asks the
 * widget to refresh thirteen dependent items asynchronously. SetUnitDataItemForItem skips any
 * control that is not a TextControl and clears the unit label when the unit is empty.
 */
using System;
using SOLRELIO.Client;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class PVUnitUpdateMediators : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Holds the controller passed to the constructor, which is also handed to the base
        /// mediator.
        /// </summary>
        IWidgetController Controller;
        public PVUnitUpdateMediators(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
            Controller = dataConfiguration;
        }

        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || base.Device == null)
            {
                _Log.Error("PVUnitUpdateMediators :: UpdateUnits : Verification value  is NULL");
                return;
            }
            // Any other item name, or missing event data, leaves the units untouched.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null && (eventArgs.Item.Name == "TemperatureUnitCode" || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode" || eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" || eventArgs.Item.Name == "GSVFlowRateUnitCode" || eventArgs.Item.Name == "CONCUNITCODE"))
            {
                EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null)
                {
                    // The definition is found by the name of the selected enum value, not by the
                    // item name, so its Unit is the unit that the new code selects.
                    VariableDefinition variableDefinition = base.Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);
                    if (variableDefinition != null && variableDefinition.Unit != null)
                    {
                        // The same unit goes to all eight controls. An empty unit string reaches
                        // SetUnitDataItemForItem, which clears their unit labels, while a null
                        // unit is skipped here.
                        SetUnitDataItemForItem("SecondaryVariableAt4mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryVariableAt20mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryLowerSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryUpperSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("FlowCutoffForSecondaryMaOutput", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryMinimumSpan", variableDefinition.Unit);
                        SetUnitDataItemForItem("FO2FlowRateFactor", variableDefinition.Unit);
                        SetUnitDataItemForItem("FrequencyOutputFlowrate", variableDefinition.Unit);
                    }
                }
            }
        }

        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("PVUnitUpdateMediators :: UpdateRelatedItems : Verification value  is NULL");
                return;
            }
            // The same seven unit-code names as in UpdateUnits decide when the refresh happens.
            if (eventArgs.Item.Name == "TemperatureUnitCode" || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode" || eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" || eventArgs.Item.Name == "GSVFlowRateUnitCode" || eventArgs.Item.Name == "CONCUNITCODE")
            {
                // The refresh list covers more items than UpdateUnits relabels, including
                // AddedDampingOnSecondaryMaOutput and the four per-pulse items.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("SecondaryVariableAt4mA"));
                itemCollection.Add(new Item("SecondaryVariableAt20mA"));
                itemCollection.Add(new Item("SecondaryLowerSensorLimit"));
                itemCollection.Add(new Item("SecondaryUpperSensorLimit"));
                itemCollection.Add(new Item("SecondaryMinimumSpan"));
                itemCollection.Add(new Item("FlowCutoffForSecondaryMaOutput"));
                itemCollection.Add(new Item("AddedDampingOnSecondaryMaOutput"));
                itemCollection.Add(new Item("FO2FlowRateFactor"));
                itemCollection.Add(new Item("FO2PulsesPerUnit"));
                itemCollection.Add(new Item("FO2UnitsPerPulse"));
                itemCollection.Add(new Item("FrequencyOutputFlowrate"));
                itemCollection.Add(new Item("FrequencyOutputPulsesPerUnit"));
                itemCollection.Add(new Item("FrequencyOutputUnitsPerPulse"));
                _DeviceWidget.RefreshAsync(itemCollection, 0);
            }
        }

        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || base.Device == null)
            {
                _Log.Error("PVUnitUpdateMediators :: SetUnitDataItemForItem : Verification value  is NULL");
                return;
            }
            IControl control = _DeviceWidget.GetControl(itemName);
            // Only text controls carry a unit label; other control types, or a name with no
            // control, are passed over silently.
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
                        // An empty unit is logged at info level, and the label is set to an empty
                        // string rather than left showing the previous unit.
                        _Log.Info(String.Format("PVUnitUpdateMediators :: SetUnitDataItemForItem : {0} unit is Empty ", itemName));
                        textControl.SetUnitDataItem("");
                    }
                }
            }
        }
    }
}
