/*
 * Keeps each milliamp output's direction control in step with the source selected for that output,
 * whether the source changes on the device or on the screen. Both change handlers pass the changed
 * item to HandleDirection. HandleDirection matches one of three source item names, finds that
 * output's direction control and turns the selected enum value into a short code.
 * EnableDisableControl then uses the code to show the control together with MAODirectionGroup,
 * hide the control, or leave it as it is. The mediator keeps no state of its own; it works only
 * through the base class's device widget and the logger stored at construction.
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
    /// Shows or hides each milliamp output's direction control (showing it with the shared direction
    /// group) according to the variable assigned to that output.
    /// </summary>
    internal class MAODirectionMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// The logger is kept in _Log because both helpers log their null-guard failures through
        /// it.
        /// </summary>
        public MAODirectionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Runs for values read from the device; the base handler runs first, and a null item stops
        /// here before the cast.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem eventItem = eventArgs.Item;
            if (eventItem != null)
            {
                // Non-enum items become null and are only logged.
                HandleDirection(eventItem as EnumDataItem);
            }
        }

        /// <summary>
        /// A selection made on the screen goes through the same handling as a device value, so the
        /// control updates before anything is written.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem eventItem = eventArgs.Item;
            // A null item is passed on and logged by HandleDirection.
            HandleDirection(eventItem as EnumDataItem);
        }

        /// <summary>
        /// Method to handle Direction for Primary, Secondary and Tertiary MAO.
        /// </summary>
        /// <param name="item"></param>
        private void HandleDirection(EnumDataItem item)
        {
            // Needs the item name to pick a case and the widget to look up and show or hide
            // controls; if any is missing, the failure is logged and no control changes.
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAODirectionMediator :: HandleDirection : Verification value  is NULL");
                return;
            }
            // A hide code hides only that output's direction control, so the other outputs keep theirs.
            switch (item.Name)
            {
                // Each case links one source item to its own direction control by exact name. The
                // value is converted with ToInt16, so an enum value of 16 becomes code 16.
                case "PrimaryMAOVariableCode":
                    {
                        // The looked-up control is the one shown or hidden.
                        IControl controlValue = _DeviceWidget.GetControl("PrimaryMAODirection");
                        // An unset value returns without touching the control.
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;

                        // Codes outside the short range make ToInt16 throw.
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                // The HART secondary source item controls SecondaryMAODirection.
                case "SecondaryVariableCodeHART":
                    {
                        IControl controlValue = _DeviceWidget.GetControl("SecondaryMAODirection");
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;

                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                // The tertiary source item controls TertiaryMAODirection.
                case "TertiaryMAOSource":
                    {
                        IControl controlValue = _DeviceWidget.GetControl("TertiaryMAODirection");
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;

                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                // Any other item on the widget falls here and is ignored, with nothing logged.
                default:
                    break;
            }
        }
        /// <summary>
        /// Main Method to show (with the direction group) or hide the control. Based on the event type do corresponding action
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="control">Control</param>
        private void EnableDisableControl(int eventType, IControl control)
        {
            // Repeats HandleDirection's widget check, so this method can be called on its own
            // without a null widget reaching ShowGroup or HideControl.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAODirectionMediator :: EnableDisableControl : Verification value  is NULL");
                return;
            }
            // Same show/hide codes as the flow-cutoff table; empty cases and unlisted codes leave
            // the control as it is.
            switch (eventType)
            {
                // Show codes are 0, 5, 16, 23, 26, 29, 62, 73, 75, 78, 81 and 91. Hide codes are
                // 1, 3, 15, 19 to 22, 32, 47, 53, 55, 56, 207, 208, 219 and 228. ShowGroup runs
                // before ShowControl so that the control's group is visible as well. This method
                // never hides the group, so it stays shown even after every output's control has
                // been hidden.
                case 0:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 1:
                    _DeviceWidget.HideControl(control);
                    break;
                // Applying code 1 and then code 2 leaves the control hidden. Applying code 0 and
                // then code 2 leaves it shown.
                case 2:
                    break;
                case 3:
                    _DeviceWidget.HideControl(control);
                    break;
                case 4:
                    break;
                case 5:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 15:
                    _DeviceWidget.HideControl(control);
                    break;
                case 16:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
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
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 24:
                    break;
                case 25:
                    break;
                case 26:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 27:
                    break;
                case 28:
                    break;
                case 29:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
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
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 73:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 75:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 78:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 81:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
                case 91:
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    break;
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
                // Unlisted codes, such as 6 to 14 and 33 to 46, end up here.
                default:
                    break;
            }
        }

    }

}
