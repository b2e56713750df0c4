/*
 * Holds private helpers for a widget mediator: a resource lookup that turns totalizer and
 * inventory configuration item names into display labels, and a unit updater for two
 * output-variable selections. UpdateUnits resolves the unit of the variable chosen in an enum item
 * and passes it to SetUnitDataItemForItem, which writes it into the matching text control.
 * GetPrefixLabel works on its own and depends only on the device's ResourceProvider. None of these
 * helpers keeps state between calls.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    public class RefreshOfflineEnumVariablesMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public RefreshOfflineEnumVariablesMediator(string name, IWidgetController dataConfiguration,
           WidgetDefinition widgetDefinition, ILogger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Maps a configuration item name to its localized label. An empty string comes back when
        /// the device, its resource provider or the name is missing, and also for any name outside
        /// the fourteen listed cases.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            string laabel = string.Empty;

            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
                return laabel;

            // Matching is exact and case-sensitive: "ConfigTotalizer1" returns the
            // res_configtotalizer1 string, while "configtotalizer1" or "ConfigTotalizer8" fall
            // through to the empty default.
            switch (itemName)
            {
                case "ConfigTotalizer1":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer1");
                    break;
                case "ConfigTotalizer2":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer2");
                    break;
                case "ConfigTotalizer3":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer3");
                    break;
                case "ConfigTotalizer4":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer4");
                    break;
                case "ConfigTotalizer5":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer5");
                    break;
                case "ConfigTotalizer6":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer6");
                    break;
                case "ConfigTotalizer7":
                    laabel = Device.ResourceProvider.GetString("res_configtotalizer7");
                    break;
                // The case labels spell ConfigInventry while the keys spell configinventory. Both
                // are matched exactly as written, so changing either spelling breaks that lookup.
                case "ConfigInventry1":
                    laabel = Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case "ConfigInventry2":
                    laabel = Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case "ConfigInventry3":
                    laabel = Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case "ConfigInventry4":
                    laabel = Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case "ConfigInventry5":
                    laabel = Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case "ConfigInventry6":
                    laabel = Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case "ConfigInventry7":
                    laabel = Device.ResourceProvider.GetString("res_configinventory7");
                    break;
            }

            // For a listed name, whatever GetString returns is passed back unchanged.
            return laabel;
        }

        #region Update Units

        /// <summary>
        /// Routes by item name: SecondaryfrequencyOutputSource updates FO2FlowRateFactor and
        /// FreqPulseOutputVariableCode updates FrequencyOutputFlowrate. A null argument, a null
        /// item or any other name ends in a debug message only.
        /// </summary>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error(GetType().Name + " :: UpdateUnits : _DeviceWidget or Device is Null");
                return;
            }

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
            {
                EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;

                // The chosen enum value's name is looked up as a variable definition on the
                // device. An item that is not an EnumDataItem, or has no current choice, only
                // logs.
                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null)
                {
                    VariableDefinition variableDefinition = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);

                    if (variableDefinition != null)
                    {
                        SetUnitDataItemForItem("FO2FlowRateFactor", variableDefinition.Unit);
                    }
                }
                else
                {
                    _Log.Debug(GetType().Name + " :: UpdateUnits : enumDataItem value is null");
                }
            }
            else if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "FreqPulseOutputVariableCode")
            {
                EnumDataItem enumDataItem = eventArgs.Item as EnumDataItem;

                if (enumDataItem != null && enumDataItem.CurrentEnumDataValue != null)
                {
                    // If the device has no definition for the chosen variable, the target control
                    // keeps its previous unit and no log entry is written.
                    VariableDefinition variableDefinition = Device.GetVariableDefinition(enumDataItem.CurrentEnumDataValue.Name);

                    if (variableDefinition != null)
                    {
                        SetUnitDataItemForItem("FrequencyOutputFlowrate", variableDefinition.Unit);
                    }
                }
                else
                {
                    _Log.Debug(GetType().Name + " :: UpdateUnits() : enumDataItem value is null");
                }
            }

            else
            {
                _Log.Debug(GetType().Name + " :: UpdateUnits() : Failed to get FreqPulseOutputVariableCode value");
            }
        }

        /// <summary>
        /// Writes the unit into the named control only when that control is a TextControl. A
        /// missing control or any other type is skipped without logging.
        /// </summary>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("RateFactorMediator :: SetUnitDataItemForItem : _DeviceWidget or Device is Null");
                return;
            }

            IControl itemControl = _DeviceWidget.GetControl(itemName);

            if (itemControl != null && itemControl is TextControl )
            {
                TextControl textControl = itemControl as TextControl;

                if (textControl != null)
                {
                    // A null or empty unit still calls SetUnitDataItem with string.Empty after an
                    // info log, replacing any unit set earlier.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        _Log.Info(string.Format("RateFactorMediator :: SetUnitDataItemForItem : {0} unit is Empty", textControl.Name));
                        textControl.SetUnitDataItem(string.Empty);
                    }             
                  
                }
            }
        }
        #endregion
    }
}
