/*
 * Keeps each milliamp output's flow-cutoff control visible or hidden according to the code
 * selected for that output's variable. Device and user value-change events both go to
 * HandleFlowCutoff. It picks the cutoff control that matches the changed selector item by name,
 * reads the item's current enum value as a short code, and passes the code and control to
 * EnableDisableControl. That method looks the code up in one shared table and calls ShowControl or
 * HideControl on the widget. Nothing is remembered here between events, so each change is judged
 * only on the value it carries.
 */
using System;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Shows or hides the flow-cutoff control of each milliamp output depending on the variable
    /// assigned to it.
    /// </summary>
    internal class FlowCutoffMediator : WidgetMediatorBase, IWidgetMediator
    {
        public FlowCutoffMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger) : base(name, Controller, widgetDefinition, logger)
        {
            // _Log is the logger HandleFlowCutoff writes to when its guard fails.
            _Log = logger;
        }

        /// <summary>
        /// Handles values read from the device: base handling runs first, then visibility is
        /// updated from the new value.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem eventItem = eventArgs.Item;
            if (eventItem != null)
            {
                // Non-enum items become null and are only logged.
                HandleFlowCutoff(eventItem as EnumDataItem);
            }
        }

        /// <summary>
        /// Uses the same path for values changed by the user, so the cutoff control follows an
        /// edited selection as well as a device reading.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem eventItem = eventArgs.Item;
            // A null item is passed on and logged by HandleFlowCutoff.
            HandleFlowCutoff(eventItem as EnumDataItem);
        }

        /// <summary>
        /// Method to handle Flow Cutoff for Primary, Secondary and Tertiary MAO.
        /// </summary>
        /// <param name="item"></param>
        private void HandleFlowCutoff(EnumDataItem item)
        {
            // Every non-enum item that reaches this method stops here, so unrelated numeric or
            // text items write an error log entry on each change. A widget without a device also
            // stops here.
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FlowCutoffMediator :: HandleFlowCutoff : Verification value  is NULL");
                return;
            }
            // Each output's selector maps to that output's cutoff control; the code table is
            // shared.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":
                    {
                        // The control is looked up before the value is checked. A null result is
                        // accepted because EnableDisableControl returns early when the control is
                        // null.
                        IControl controlValue = _DeviceWidget.GetControl("FlowCutoffForPrimaryMaOutput");
                        // An unset value returns without touching visibility.
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;
                        // Codes outside the short range make ToInt16 throw.
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        // Example: a primary selector value of 5 converts to type 5, which shows
                        // FlowCutoffForPrimaryMaOutput; a value of 1 hides it.
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                // The secondary output follows the same steps with its own cutoff control.
                case "SecondaryVariableCodeHART":
                    {
                        IControl controlValue = _DeviceWidget.GetControl("FlowCutoffForSecondaryMaOutput");
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                // The tertiary selector and its control are named differently but use the same
                // code table; for example, code 207 hides TertiaryMAOCutoff.
                case "TertiaryMAOSource":
                    {
                        IControl controlValue = _DeviceWidget.GetControl("TertiaryMAOCutoff");
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                // Items with any other name pass the guard and are ignored here.
                default:
                    break;
            }
        }
        /// <summary>
        /// Main Method to show or hide controls. Based on the event type do corresponding action
        /// </summary>
        /// <param name="enumType">Event Type</param>
        /// <param name="control">Control</param>
        private void EnableDisableControl(int enumType, IControl control)
        {
            // A missing cutoff control is silently ignored.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || control == null)
            {
                return;
            }
            // Unlike damping, this table both shows and hides; codes with an empty case (2, 4, 17,
            // 18, 24, 25, 27, 28, 30, 31) and unlisted codes keep the current visibility. It must
            // stay in step with the direction table, which uses the same show and hide codes.
            switch (enumType)
            {
                // The show codes are 0, 5, 16, 23, 26, 29, 62, 73, 75, 78, 81 and 91. The hide
                // codes are 1, 3, 15, 19, 20, 21, 22, 32, 47, 53, 55, 56, 207, 208, 219 and 228.
                case 0:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 1:
                    _DeviceWidget.HideControl(control);
                    break;
                case 2:
                    break;
                case 3:
                    _DeviceWidget.HideControl(control);
                    break;
                case 4:
                    break;
                case 5:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 15:
                    _DeviceWidget.HideControl(control);
                    break;
                case 16:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 17:
                    break;
                case 18:
                    break;
                case 19:
                    _DeviceWidget.HideControl(control);
                    break;
                case 20:
                    _DeviceWidget.HideControl(control);
                    break;
                case 21:
                    _DeviceWidget.HideControl(control);
                    break;
                case 22:
                    _DeviceWidget.HideControl(control);
                    break;
                case 23:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 24:
                    break;
                case 25:
                    break;
                case 26:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 27:
                    break;
                case 28:
                    break;
                case 29:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 30:
                    break;
                case 31:
                    break;
                case 32:
                    _DeviceWidget.HideControl(control);
                    break;
                case 47:
                    _DeviceWidget.HideControl(control);
                    break;
                case 53:
                    _DeviceWidget.HideControl(control);
                    break;
                case 55:
                    _DeviceWidget.HideControl(control);
                    break;
                case 56:
                    _DeviceWidget.HideControl(control);
                    break;
                case 62:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 73:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 75:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 78:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 81:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 91:
                    _DeviceWidget.ShowControl(control);
                    break;
                // Every code above 200 in this table (207, 208, 219, 228) hides the control.
                case 207:
                    _DeviceWidget.HideControl(control);
                    break;
                case 208:
                    _DeviceWidget.HideControl(control);
                    break;
                case 219:
                    _DeviceWidget.HideControl(control);
                    break;
                case 228:
                    _DeviceWidget.HideControl(control);
                    break;
                // Unhandled codes keep the previous state, so switching from a show code such as 0
                // to code 6 leaves the control visible.
                default:
                    break;
            }
        }
    }

}
