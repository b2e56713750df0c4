/*
 * Keeps the units of the mA output range, sensor limit, cutoff, span, mA input source and
 * frequency output controls in line with the unit code items. The unit-code items it reacts to are
 * TemperatureUnitCode, DensityUnitCode, PressureUnitCode, StdOrSpclMassFlowRateUnitCode,
 * StdOrSpclVolumeFlowRateUnitCode, GSVFlowRateUnitCode and CONCUNITCODE. UpdateUnits takes the
 * unit from the variable definition named by the selected enumeration entry and hands it to
 * SetUnitDataItemForItem for 22 controls. UpdateRelatedItems asynchronously refreshes those same
 * items plus seven more damping and pulse items. Both methods read _DeviceWidget and log through
 * _Log, and each returns early with an error when the widget or device is absent.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class PVUnitUpdateMediators : WidgetMediatorBase, SOLRELIO.UI.IWidgetMediator
    {
        /// <summary>
        /// Holds the controller passed to the constructor, which is also handed to the base.
        /// </summary>
        IWidgetController Controller;
        public PVUnitUpdateMediators(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
            Controller = dataConfiguration;            
        }


        /// <summary>
        /// Updates the unit.
        /// </summary>
        /// <param name="eventArgs">The <see cref="SOLRELIO.Client.DataItemEventArgs"/> instance containing the event data.</param>
        private void UpdateUnits(Client.DataItemEventArgs eventArgs)
        {
            // Without the widget, its device or Device there is nothing to look up or relabel, so
            // the method logs and stops.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("PVUnitUpdateMediators :: UpdateUnits : Verification value  is NULL");
                return;
            }

            // Null event data, a null item or a name outside the seven unit codes leaves every
            // control unchanged.
            if (eventArgs != null && eventArgs.Item != null &&
                (eventArgs.Item.Name == "TemperatureUnitCode" || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode" ||
                eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" ||
                eventArgs.Item.Name == "GSVFlowRateUnitCode" || eventArgs.Item.Name == "CONCUNITCODE"))
            {

                // Only an enumeration item with a current selection can supply a unit; any other
                // item type is ignored.
                EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;
                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null)
                {
                    // The selected entry's Name is used as the key for the variable definition,
                    // and that definition's Unit string becomes the unit for every listed control.
                    VariableDefinition variableDefinition = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);
                    // A missing definition or a null Unit leaves all controls with their previous
                    // units.
                    if (variableDefinition != null && variableDefinition.Unit != null)
                    {
                        // The same unit goes to all 22 controls, six each for the primary,
                        // secondary and tertiary outputs, two for the mA input source and two for
                        // the frequency output.
                        SetUnitDataItemForItem("PrimaryVariableAt4mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryVariableAt20mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryLowerSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryUpperSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("FlowCutoffForPrimaryMaOutput", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryMinimumSpan", variableDefinition.Unit);

                        SetUnitDataItemForItem("SecondaryVariableAt4mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryVariableAt20mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryLowerSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryUpperSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("FlowCutoffForSecondaryMaOutput", variableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryMinimumSpan", variableDefinition.Unit);
                        
                        SetUnitDataItemForItem("LowerRangeValuema3", variableDefinition.Unit);
                        SetUnitDataItemForItem("Upperrangevaluema3", variableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryLowerSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryUpperSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryMAOCutoff", variableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryMinimumSpan", variableDefinition.Unit);

                        SetUnitDataItemForItem("mAISourceValueAt4mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("mAISourceValueAt20mA", variableDefinition.Unit);

                        SetUnitDataItemForItem("FO2FlowRateFactor", variableDefinition.Unit);
                        SetUnitDataItemForItem("FrequencyOutputFlowrate", variableDefinition.Unit);                              
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronously refreshes the items that depend on the changed unit code. This list is
        /// wider than the relabelled controls: it also includes the three damping items and the
        /// four pulses-per-unit and units-per-pulse items, which receive no unit label.
        /// </summary>
        private void UpdateRelatedItems(Client.DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("PVUnitUpdateMediators :: UpdateRelatedItems : Verification value  is NULL");
                return;
            }

            // The same seven unit-code names as in UpdateUnits decide whether a refresh is
            // requested; any other name does nothing.
            if (eventArgs.Item.Name == "TemperatureUnitCode" || eventArgs.Item.Name == "DensityUnitCode" || eventArgs.Item.Name == "PressureUnitCode" ||
            eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" ||
            eventArgs.Item.Name == "GSVFlowRateUnitCode" || eventArgs.Item.Name == "CONCUNITCODE")
            {
                // The collection holds 29 item names: seven each for the primary, secondary and
                // tertiary outputs, two for the mA input source and six for the frequency outputs.
                ItemCollection itemCollection = new ItemCollection();

                itemCollection.Add(new Item("PrimaryVariableAt4mA"));
                itemCollection.Add(new Item("PrimaryVariableAt20mA"));
                itemCollection.Add(new Item("PrimaryLowerSensorLimit"));
                itemCollection.Add(new Item("PrimaryUpperSensorLimit"));
                itemCollection.Add(new Item("PrimaryMinimumSpan"));
                itemCollection.Add(new Item("FlowCutoffForPrimaryMaOutput"));
                
                itemCollection.Add(new Item("AddedDampingOnPrimaryMaOutput"));

                itemCollection.Add(new Item("SecondaryVariableAt4mA"));
                itemCollection.Add(new Item("SecondaryVariableAt20mA"));
                itemCollection.Add(new Item("SecondaryLowerSensorLimit"));
                itemCollection.Add(new Item("SecondaryUpperSensorLimit"));
                itemCollection.Add(new Item("SecondaryMinimumSpan"));
                itemCollection.Add(new Item("FlowCutoffForSecondaryMaOutput"));
               
                itemCollection.Add(new Item("AddedDampingOnSecondaryMaOutput"));
                
                itemCollection.Add(new Item("LowerRangeValuema3"));
                itemCollection.Add(new Item("Upperrangevaluema3"));
                itemCollection.Add(new Item("TertiaryLowerSensorLimit"));
                itemCollection.Add(new Item("TertiaryUpperSensorLimit"));
                itemCollection.Add(new Item("TertiaryMinimumSpan"));
                itemCollection.Add(new Item("TertiaryMAOCutoff"));
                itemCollection.Add(new Item("TertiaryMAODamping"));

                itemCollection.Add(new Item("mAISourceValueAt4mA"));
                itemCollection.Add(new Item("mAISourceValueAt20mA"));

                itemCollection.Add(new Item("FO2FlowRateFactor"));
                itemCollection.Add(new Item("FO2PulsesPerUnit"));
                itemCollection.Add(new Item("FO2UnitsPerPulse"));
                itemCollection.Add(new Item("FrequencyOutputFlowrate"));
                itemCollection.Add(new Item("FrequencyOutputPulsesPerUnit"));
                itemCollection.Add(new Item("FrequencyOutputUnitsPerPulse"));

                // All 29 items are requested in one asynchronous refresh call rather than one call
                // per item.
                _DeviceWidget.RefreshAsync(itemCollection);
            }
        }

        /// <summary>
        /// Sets the unit data item for item.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="unit">The unit.</param>
        private new void SetUnitDataItemForItem(string itemName, string unit)
        {
            // Declared with the new modifier, so it hides the inherited member of the same name,
            // and calls made from this class reach this version. It applies a unit only to a
            // TextControl found under the item's name; a missing control or another control type
            // is skipped silently.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("PVUnitUpdateMediators :: SetUnitDataItemForItem : Verification value  is NULL");
                return;
            }

            IControl control = _DeviceWidget.GetControl(itemName);
            if (control != null && control is TextControl)
            {
                TextControl poTextControl = control as TextControl;

                if (poTextControl != null)
                {
                    // A null or empty unit is logged at info level and clears the label with an
                    // empty string, instead of leaving the previous unit shown.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        poTextControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        _Log.Info(string.Format("PVUnitUpdateMediators :: SetUnitDataItemForItem : {0} unit is Empty ", itemName));
                        poTextControl.SetUnitDataItem("");                        
                    }
                }
            }
        }
    }
}
