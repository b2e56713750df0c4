/*
 * Enables or disables the fault-setting control of each current output and of the two frequency
 * outputs when the matching fault code or fault indication item changes. Device and user changes
 * both pass non-null items to HandleFaultAction. It maps the item name to one control, reads the
 * enum value as an integer and calls one of two code tables. Current outputs use
 * EnableDisableControl, while frequency outputs, including the FO2 dummy pair, use
 * EnableDisableFOControl, which disables on code 1 and has no case for 239. Codes outside a table
 * leave the control's enabled state unchanged.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;

namespace SOLRELIO.DTM5700BL
{
    class FaultActionMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region Constructor

        /// <summary>
        /// The controller goes straight to the base; only the logger is also kept, as _Log, for the
        /// error lines below.
        /// </summary>
        public FaultActionMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #endregion Constructor

        #region Mediator Methods

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs before the enable rule is applied to the same item.
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item != null)
                HandleFaultAction(item as EnumDataItem);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // Both handlers skip a null item; an item of another type becomes null after the as
            // cast and is logged as an error by HandleFaultAction.
            if (item != null)
                HandleFaultAction(item as EnumDataItem);
        }

        #endregion Mediator Methods

        #region Private Methods

        private void HandleFaultAction(EnumDataItem item)
        {
            // The item and the widget are checked here, while the widget's device is checked only
            // later, in the two enable helpers.
            if (item == null || item.Name == null)
            {
                _Log.Error("FaultActionMediator :: HandleFaultAction : Verification value is NULL");
                return;
            }

            if (_DeviceWidget == null)
            {
                _Log.Error("FaultActionMediator :: HandleFaultAction : Verification value is NULL");
                return;
            }

            // Each case looks up its own control by name and acts only when both the control and a
            // current enum value exist, so an unset value leaves the control as it was.
            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    IControl primarySetting = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                    if (primarySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        // Convert.ToInt16 turns the enum value into the code; a value beyond the
                        // Int16 range throws OverflowException.
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, primarySetting);
                    }
                    break;
                case "SecondaryOutputFaultCode":
                    IControl secondarySetting = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                    if (secondarySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, secondarySetting);
                    }
                    break;
                case "TertiaryMAOFaultIndication":
                    IControl TertiarySetting = _DeviceWidget.GetControl("TertiaryMAOFaultSetting");
                    if (TertiarySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, TertiarySetting);
                    }
                break;
                // From here on the frequency-output items use EnableDisableFOControl, so code 1
                // disables these controls while it enables the current-output controls above.
                case "FO2FaultIndication":
                    IControl FrequencyOutput2Setting = _DeviceWidget.GetControl("FO2FaultSetting");
                    if (FrequencyOutput2Setting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableFOControl(eventType, FrequencyOutput2Setting);
                    }
                break;
                case "FrequencyOutputFaultCode":
                    IControl FrequencyOutputSetting = _DeviceWidget.GetControl("FrequencyOutputFault");
                    if (FrequencyOutputSetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                    {
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableFOControl(eventType, FrequencyOutputSetting);
                    }
                break;
                // The dummy item and dummy control follow the same frequency-output rule as
                // FO2FaultIndication.
                case "FO2FaultIndication_Dummy":
                IControl FrequencyOutput2_DummySetting = _DeviceWidget.GetControl("FO2FaultSetting_Dummy");
                if (FrequencyOutput2_DummySetting != null && item != null && item.CurrentEnumDataValue != null && item.CurrentEnumDataValue.Value != null)
                {
                    int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableFOControl(eventType, FrequencyOutput2_DummySetting);
                }
                break;
                default:
                    break;
            }
        }

        /// <summary>
        /// control is not null-checked here because every caller in HandleFaultAction has already
        /// checked it.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }

            // Example: code 239 enables PrimaryMaOutputFaultSetting and 240 disables it, while 2
            // matches no case and leaves the control in its last state.
            switch (eventType)
            {
                case 0: //Primary Analog Output
                case 1: //Alternate Analog Output
                case 239://Addr. II Primary Analog Output
                    _DeviceWidget.EnableControl(control);
                    break;
                case 240://Addr. II Alternate Analog Output
                case 251://Lube Oil Pressure Override
                    _DeviceWidget.DisableControl(control);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike EnableDisableControl, code 1 disables the control and 239 is not listed, so for a
        /// frequency output 239 leaves the control unchanged.
        /// </summary>
        private void EnableDisableFOControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }

            // Example: FrequencyOutputFaultCode 0 enables FrequencyOutputFault, and switching to 1
            // or 251 disables it. A following 239 keeps it disabled.
            switch (eventType)
            {
                case 1: //Alternate Analog Output
                    _DeviceWidget.DisableControl(control);
                    break;
                case 0: 
                    _DeviceWidget.EnableControl(control);
                    break;
                case 240://Addr. II Alternate Analog Output
                case 251://Lube Oil Pressure Override
                    _DeviceWidget.DisableControl(control);
                    break;
                default:
                    break;
            }
        }
        #endregion Private Methods
    }
}
