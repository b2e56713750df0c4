/*
 * Shows, hides or disables a flow cutoff control for each of three output items, based on the code
 * each item currently holds. Device-side and user-side value changes both cast the changed item to
 * EnumDataItem and pass it to HandleFlowCutoff. The item name chooses which control to look up.
 * The item's current enum value, read as a 16-bit integer, chooses the action in
 * EnableDisableControl. Items that are not EnumDataItem, other item names and codes in no case
 * list all leave the controls as they were.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class FlowCutoffMediatorV2 : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public FlowCutoffMediatorV2(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger)
           : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Base handling runs first. The as-cast yields null for any item that is not an
        /// EnumDataItem, and HandleFlowCutoff then logs that as an error and returns.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item != null)
            {
                HandleFlowCutoff(eventArgs.Item as EnumDataItem);
            }
        }

        /// <summary>
        /// User edits take the same path as device changes, so the cutoff control follows the code
        /// while the user changes it.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item != null)
            {
                HandleFlowCutoff(eventArgs.Item as EnumDataItem);
            }
        }

        private void HandleFlowCutoff(EnumDataItem item)
        {
            // access the name of the item
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FlowCutoffMediatorV2 :: HandleFlowCutoff : Verification value is NULL");
                return;
            }

            // Only these three item names act. Any other name matches no case and returns without
            // touching a control.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":  // access the widget control name FlowCutoffForPrimaryMaOutput 
                    // A null result from GetControl is not checked here; EnableDisableControl logs
                    // it and returns.
                    IControl pv1 = _DeviceWidget.GetControl("FlowCutoffForPrimaryMaOutput");
                    EnumDataItem pv = (EnumDataItem)item;
                    if (pv == null || pv.CurrentEnumDataValue == null || pv.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("FlowCutoffMediatorV2 :: HandleFlowCutoff : pv or pv.CurrentEnumDataValue or pv.CurrentEnumDataValue.Value value  is NULL");
                        return;
                    }

                    // Convert.ToInt16 throws if the value is not numeric or lies outside
                    // -32768..32767. Such a value ends the handler with an exception rather than a
                    // log entry.
                    int pvEnumValue = Convert.ToInt16(pv.CurrentEnumDataValue.Value);
                    EnableDisableControl(pvEnumValue, pv1);
                    break;
                case "SecondaryVariableCodeHART":// access the widget control name FlowCutoffForSecondaryMaOutput 
                    IControl sv1 = _DeviceWidget.GetControl("FlowCutoffForSecondaryMaOutput");
                    EnumDataItem sv = (EnumDataItem)item;
                    if (sv == null || sv.CurrentEnumDataValue == null || sv.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("FlowCutoffMediatorV2 :: HandleFlowCutoff : sv or sv.CurrentEnumDataValue or sv.CurrentEnumDataValue.Value value is NULL");
                        return;
                    }
                    int svEnumValue = Convert.ToInt16(sv.CurrentEnumDataValue.Value);
                    // For example, a value of 47 hides FlowCutoffForSecondaryMaOutput and 1
                    // disables it. A value of 2 matches no case, so the control keeps its current
                    // state.
                    EnableDisableControl(svEnumValue, sv1);
                    break;
                case "TertiaryMAOSource":// access the widget control name TertiaryMAOCutoff 
                    IControl tertv1 = _DeviceWidget.GetControl("TertiaryMAOCutoff");
                    EnumDataItem tertiaryVariable = (EnumDataItem)item;
                    if (tertiaryVariable == null || tertiaryVariable.CurrentEnumDataValue == null || tertiaryVariable.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("FlowCutoffMediatorV2 :: HandleFlowCutoff : tertiaryVariable or tertiaryVariable.CurrentEnumDataValue or tertiaryVariable.CurrentEnumDataValue.Value  is NULL");
                        return;
                    }

                    int tertEnumValue = Convert.ToInt16(tertiaryVariable.CurrentEnumDataValue.Value);
                    EnableDisableControl(tertEnumValue, tertv1);
                    break;
            }
        }

        /// <summary>
        /// Method to show, hide or disable the control based on the enum type
        /// </summary>
        /// <param name="enumType">enum type</param>
        /// <param name="control">control to show, hide or disable</param>
        private void EnableDisableControl(int enumType, IControl control)
        {
            // The control is checked here as well, so a name missing from the widget is logged
            // rather than passed to the widget.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || control == null)
            {
                _Log.Error("FlowCutoffMediatorV2 :: HandleFlowCutoff : _DeviceWidget or _DeviceWidget.Device or control is NULL");
                return;
            }

            // The three code lists do not overlap, so each code triggers at most one action. Codes
            // outside all three lists leave the control untouched.
            switch (enumType)
            {
                case 0:
                case 5:
                case 16:
                case 23:
                case 26:
                case 29:
                case 62:
                case 73:
                case 75:
                case 78:
                case 81:
                case 91:
                    // Only ShowControl is called; no EnableControl call is made, so the enabled
                    // state is left as the widget has it.
                    _DeviceWidget.ShowControl(control);
                    break;
                case 3:
                case 15:
                case 19:
                case 20:
                case 21:
                case 22:
                case 32:
                case 47:
                case 53:
                case 55:
                case 56:
                case 207:
                case 208:
                case 219:
                case 228:
                    _DeviceWidget.HideControl(control);
                    break;
                case 1:
                case 74:
                case 79:
                case 205:
                case 210:
                case 211:
                case 212:
                    // Only DisableControl is called; visibility is not set in this branch.
                    _DeviceWidget.DisableControl(control);
                    break;
            }
        }

    }

}
