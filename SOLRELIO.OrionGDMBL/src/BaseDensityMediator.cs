/*
 * Keeps four external-input controls of a density widget enabled or disabled to match four on/off
 * settings. The device-change handler and the user-change handler run the same switch on the
 * changed item's name. EnableUseExternalTempForCalcs drives ExternalTemperatureInput,
 * EnableCoriolisPressureComp drives External_PressureInput, EnableMassFlowCalcFrmHART drives
 * DEN_MassInputFromCoriolisMeter, and EnableCorrectedVolFrmHART drives MagMeterVolFlow. A true
 * current value enables the control and a false one disables it, and each change writes a debug
 * line naming the control and the direction. No state is kept between calls: each event looks the
 * control up on the widget again.
 */
using System;
using System.Windows.Threading;
using SOLRELIO.DeviceUI;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.OrionGDMBL
{
    internal class BaseDensityMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// All four arguments go to the base class. The logger is also kept in _Log so the debug
        /// lines in both handlers can use it.
        /// </summary>
        public BaseDensityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Handles values reported by the device. The base handling runs first, and then the switch
        /// adjusts at most one dependent control. A device read that changes one of the four
        /// settings therefore updates the screen even when the user has not touched it.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // C# string switches compare names exactly and case-sensitively. Any item whose name
            // is not one of the four cases falls through and leaves every control as it is.
            switch (item.Name)
            {
                case "EnableUseExternalTempForCalcs":

                    // The setting is read as an enum item, and its current enum value decides the
                    // control state, not its display text.
                    EnumDataItem dataItem = item as EnumDataItem;
                    // Controls are looked up by their definition name on every event. Renaming a
                    // control in the widget definition means changing this string and the matching
                    // one in UserValueChanged.
                    IControl externalInputTemp = _DeviceWidget.GetControl("ExternalTemperatureInput");

                    // Convert.ToBoolean maps a numeric value of 0 to false and any other number to
                    // true. A value of 1 enables the control and 0 disables it; a string value
                    // must read "True" or "False".
                    if (Convert.ToBoolean(dataItem.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputTemp.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputTemp);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputTemp.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputTemp);
                    }
                    break;
                // Pressure compensation: the External_PressureInput control follows this flag in
                // the same way as the temperature case above.
                case "EnableCoriolisPressureComp":
                    EnumDataItem dataItemCoriolisPress = item as EnumDataItem;
                    IControl externalInputPress = _DeviceWidget.GetControl("External_PressureInput");
                    if (Convert.ToBoolean(dataItemCoriolisPress.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputPress.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputPress);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputPress.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputPress);
                    }
                    break;
                // Mass flow from HART: the DEN_MassInputFromCoriolisMeter control is enabled only
                // while this flag reads as true.
                case "EnableMassFlowCalcFrmHART":
                    EnumDataItem dataItemHartMass = item as EnumDataItem;
                    IControl externalInputMassHart = _DeviceWidget.GetControl("DEN_MassInputFromCoriolisMeter");
                    if (Convert.ToBoolean(dataItemHartMass.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputMassHart.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputMassHart);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputMassHart.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputMassHart);
                    }
                    break;
                // Corrected volume from HART: the MagMeterVolFlow control follows this flag. This
                // is the last of the four mappings that UserValueChanged repeats case for case.
                case "EnableCorrectedVolFrmHART":
                    EnumDataItem dataItemHartVol = item as EnumDataItem;
                    IControl externalInputHartVol = _DeviceWidget.GetControl("MagMeterVolFlow");
                    if (Convert.ToBoolean(dataItemHartVol.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputHartVol.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputHartVol);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: DeviceValueChanged : " + externalInputHartVol.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputHartVol);
                    }
                    break;
            }     
        }

        /// <summary>
        /// Handles edits made by the user, with the same name-to-control mapping as
        /// DeviceValueChanged. A dependent control follows the user's choice as soon as it is made,
        /// not only when the device later reports the value. The two switches must be kept in step
        /// when a mapping is added or changed.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // The same four names are matched here, exactly and case-sensitively. Every other item
            // is left to the base handling alone.
            switch (item.Name)
            {
                case "EnableUseExternalTempForCalcs":
                    EnumDataItem dataItem = item as EnumDataItem;
                    IControl externalInputTemp = _DeviceWidget.GetControl("ExternalTemperatureInput");
                    // As in the device path, a nonzero numeric value counts as true and enables
                    // ExternalTemperatureInput.
                    if (Convert.ToBoolean(dataItem.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputTemp.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputTemp);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputTemp.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputTemp);
                    }
                    break;
                // A user edit of pressure compensation enables or disables External_PressureInput
                // straight away.
                case "EnableCoriolisPressureComp":
                    EnumDataItem dataItemCoriolisPress = item as EnumDataItem;
                    IControl externalInputPress = _DeviceWidget.GetControl("External_PressureInput");
                    if (Convert.ToBoolean(dataItemCoriolisPress.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputPress.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputPress);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputPress.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputPress);
                    }
                    break;
                // A user edit of the HART mass-flow flag toggles DEN_MassInputFromCoriolisMeter.
                case "EnableMassFlowCalcFrmHART":
                    EnumDataItem dataItemHartMass = item as EnumDataItem;
                    IControl externalInputMassHart = _DeviceWidget.GetControl("DEN_MassInputFromCoriolisMeter");
                    if (Convert.ToBoolean(dataItemHartMass.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputMassHart.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputMassHart);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputMassHart.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputMassHart);
                    }
                    break;
                // A user edit of the HART corrected-volume flag toggles MagMeterVolFlow.
                case "EnableCorrectedVolFrmHART":
                    EnumDataItem dataItemHartVol = item as EnumDataItem;
                    IControl externalInputHartVol = _DeviceWidget.GetControl("MagMeterVolFlow");
                    if (Convert.ToBoolean(dataItemHartVol.CurrentEnumDataValue.Value))
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputHartVol.Definition.Name + " enable");
                        _DeviceWidget.EnableControl(externalInputHartVol);
                    }
                    else
                    {
                        _Log.Debug("BaseDensityMediator :: UserValueChanged : " + externalInputHartVol.Definition.Name + " disable");
                        _DeviceWidget.DisableControl(externalInputHartVol);
                    }
                    break;
            }
        }
    }
}
