/*
 * Keeps four dependent input controls in step with four enum flags: EnableUseExternalTempForCalcs
 * drives ExternalTemperatureInput, EnableCoriolisPressureComp drives External_PressureInput,
 * EnableMassFlowCalcFrmHART drives DEN_MassInputFromCoriolisMeter, and EnableCorrectedVolFrmHART
 * drives MagMeterVolFlow. The device-change handler and the user-change handler both run their
 * base handler first and then switch on the changed item's name. For a matched flag, the handler
 * looks up the control on the shared _DeviceWidget, converts the flag's current enum value to a
 * boolean, and enables or disables the control. Items with any other name are ignored. Each action
 * writes a Debug line, and an absent control writes an Error line.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    #endregion

    #region HouseKeeping Methods
    /// <summary>
    /// Binding Layer for External Inputs
    /// </summary>
    internal class ExternalInputsMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the ExternalInputsMediator class.
        /// </summary>
        public ExternalInputsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Every Error and Debug call in this class goes through _Log, which is set here from
            // the same logger that is passed to the base constructor.
            _Log = logger;
        }

        /// <summary>
        /// Device and user changes share the same four rules: each enum flag enables its dependent
        /// input control when the flag converts to true and disables it otherwise.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base processing runs for every item, including the names that the switch below does
            // not match.
            base.DeviceValueChanged(sender, eventArgs);
            // The item is dereferenced without a null check, so a null item throws here.
            DataItem item = eventArgs.Item;

            // C# matches string cases by exact, case-sensitive comparison, so an item whose name
            // differs only in letter case is ignored.
            switch (item.Name)
            {
                case "EnableUseExternalTempForCalcs":
                    {
                        // The flag's state is read from its current enum entry,
                        // CurrentEnumDataValue, and not from the item's own Value.
                        EnumDataItem eventItem = item as EnumDataItem;
                        // The control is looked up by name on every event instead of being kept in
                        // a field, so the lookup reflects the widget's controls at the time of the
                        // change.
                        IControl control = _DeviceWidget.GetControl("ExternalTemperatureInput");
                        if (control is null)
                        {
                            // When the dependent control is missing, the handler logs and leaves
                            // the whole method through return rather than break.
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable ExternalTemperatureInput Control");
                            return;
                        }

                        // Convert.ToBoolean accepts the enum value in any convertible form, so a
                        // nonzero number or the string "True" enables the control.
                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            // The control name and "Enable " are joined with no separator, for
                            // example "ExternalInputsMediator :: ExternalTemperatureInputEnable ".
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        // Nothing follows the switch, so the method ends after handling one
                        // control.
                        break;
                    }

                // The pressure compensation flag controls External_PressureInput.
                // ConfigureExternalInputMediator reacts to the same item for other settings.
                case "EnableCoriolisPressureComp":
                    {
                        EnumDataItem eventItem = item as EnumDataItem;
                        // Only External_PressureInput is changed here; DEN_PressureOffset and
                        // PressureMeasurementType, which ConfigureExternalInputMediator toggles
                        // for this flag, are left alone by this class.
                        IControl control = _DeviceWidget.GetControl("External_PressureInput");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable External_PressureInput Control");
                            return;
                        }

                        // For example, an enum value of 1 converts to true and enables
                        // External_PressureInput, and 0 converts to false and disables it.
                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        break;
                    }

                // The two HART flags each gate their own control independently, so both
                // DEN_MassInputFromCoriolisMeter and MagMeterVolFlow can be enabled at the same
                // time.
                case "EnableMassFlowCalcFrmHART":
                    {
                        EnumDataItem eventItem = item as EnumDataItem;
                        IControl control = _DeviceWidget.GetControl("DEN_MassInputFromCoriolisMeter");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable DEN_MassInputFromCoriolisMeter Control");
                            return;
                        }

                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        break;
                    }

                case "EnableCorrectedVolFrmHART":
                    {
                        EnumDataItem eventItem = item as EnumDataItem;
                        // Between events, MagMeterVolFlow keeps the state the last handled event
                        // gave it, because nothing in this class resets it.
                        IControl control = _DeviceWidget.GetControl("MagMeterVolFlow");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable MagMeterVolFlow Control");
                            return;
                        }

                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        // This is the last case, so an item name that matches none of the four
                        // cases reaches the end of the method without changing any control.
                        break;
                    }
            }
        }

        /// <summary>
        /// This mirrors DeviceValueChanged so that the control state follows the user's selection
        /// before it is written to the device.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Both handlers write the same control state, so whichever event arrives last decides
            // whether a control is enabled.
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;

            // This switch must list the same names as the one in DeviceValueChanged; a flag added
            // to only one switch is acted on only for that event source.
            switch (item.Name)
            {
                case "EnableUseExternalTempForCalcs":
                    {

                        EnumDataItem eventItem = item as EnumDataItem;
                        IControl control = _DeviceWidget.GetControl("ExternalTemperatureInput");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable ExternalTemperatureInput Control");
                            return;
                        }

                        // As in the device handler, an enum value of 1 enables
                        // ExternalTemperatureInput and 0 disables it.
                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        break;
                    }

                    // The case body matches the DeviceValueChanged case for
                    // External_PressureInput.
                    case "EnableCoriolisPressureComp":
                    {
                        EnumDataItem eventItem = item as EnumDataItem;
                        // The user handler targets the same External_PressureInput control as the
                        // device handler, so an edit and a later device report for this flag act
                        // on one shared control.
                        IControl control = _DeviceWidget.GetControl("External_PressureInput");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable External_PressureInput Control");
                            return;
                        }

                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        break;
                    }

                case "EnableMassFlowCalcFrmHART":
                    {
                        EnumDataItem eventItem = item as EnumDataItem;
                        IControl control = _DeviceWidget.GetControl("DEN_MassInputFromCoriolisMeter");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable DEN_MassInputFromCoriolisMeter Control");
                            // An absent control ends the user handler here, just as in
                            // DeviceValueChanged, so no other control is touched for this event.
                            return;
                        }

                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        break;
                    }

                case "EnableCorrectedVolFrmHART":
                    {
                        EnumDataItem eventItem = item as EnumDataItem;
                        IControl control = _DeviceWidget.GetControl("MagMeterVolFlow");
                        if (control is null)
                        {
                            _Log.Error("ExternalInputsMediator :: Error to Enable/Disable MagMeterVolFlow Control");
                            return;
                        }

                        // The user's choice on EnableCorrectedVolFrmHART goes through the same
                        // boolean conversion, so the control state follows the selection.
                        if (Convert.ToBoolean(eventItem.CurrentEnumDataValue.Value))
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Enable ");
                            _DeviceWidget.EnableControl(control);
                        }
                        else
                        {
                            _Log.Debug("ExternalInputsMediator :: " + control.Definition.Name + "Disable ");
                            _DeviceWidget.DisableControl(control);
                        }

                        break;
                    }
            }
        }
    }
    #endregion
}
