/*
 * Hides or shows the added-damping control of the primary, secondary or tertiary milliamp output
 * whenever the enum item that selects that output's variable changes, either on the device or by
 * the user. Both change handlers let the base mediator act first. They then pass the changed item
 * to HandleDamping, which picks the control by item name and reads the item's current enum value
 * as a numeric code. EnableDisableControl maps that code through a fixed table to ShowControl or
 * HideControl on the widget. The three outputs share one table, so a given code hides or shows the
 * damping control the same way for each of them.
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
    /// Shows or hides the added-damping control for each milliamp output by the variable assigned
    /// to that output.
    /// </summary>
    internal class DampingMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Keeps the logger in _Log, which HandleDamping uses to report a missing item or widget.
        /// </summary>
        public DampingMediator(string name, IWidgetController Controller, WidgetDefinition widgetDefinition, Logger logger) : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base mediator handles the change first, and visibility is adjusted only
            // afterwards.
            base.DeviceValueChanged(sender, eventArgs);
            DataItem eventItem = eventArgs.Item;
            if (eventItem != null)
            {
                // Items that are not an EnumDataItem arrive as null and end in the error branch of
                // HandleDamping rather than raising an exception.
                HandleDamping(eventItem as EnumDataItem);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem eventItem = eventArgs.Item;
            // No null check is made here: a null item, or one that is not an EnumDataItem, becomes
            // null through the cast, and HandleDamping logs it and returns.
            HandleDamping(eventItem as EnumDataItem);
        }

        /// <summary>
        /// Method to handle Damping for Primary, Secondary and Tertiary MAO.
        /// </summary>
        /// <param name="item"></param>
        private void HandleDamping(EnumDataItem item)
        {
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("DampingMediator :: HandleDamping : Verification value is NULL");
                return;
            }
            // Only these three item names matter; any other enum item falls to the default branch
            // and changes nothing.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":
                    {
                        IControl controlValue = _DeviceWidget.GetControl("AddedDampingOnPrimaryMaOutput");
                        // Without a current enum value there is no code to map, so the control
                        // keeps whatever visibility it had.
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;

                        // The enum value becomes the code for the table; for example, a current
                        // value of 2 hides AddedDampingOnPrimaryMaOutput and 16 shows it.
                        // Convert.ToInt16 throws for values that are outside the Int16 range or
                        // not numeric.
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                case "SecondaryVariableCodeHART":
                    {
                        // The secondary output is keyed on SecondaryVariableCodeHART and uses the
                        // same table as the primary.
                        IControl controlValue = _DeviceWidget.GetControl("AddedDampingOnSecondaryMaOutput");
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                case "TertiaryMAOSource":
                    {
                        // The tertiary output's damping control has its own name,
                        // TertiaryMAODamping, but uses the same code table.
                        IControl controlValue = _DeviceWidget.GetControl("TertiaryMAODamping");
                        if (item == null || item.CurrentEnumDataValue == null || item.CurrentEnumDataValue.Value == null)
                            return;
                        int type = System.Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(type, controlValue);
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Main Method to enable or disable controls. Based on the event type do corresponding action
        /// </summary>
        /// <param name="enumType">Event Type</param>
        /// <param name="control">Control</param>
        private void EnableDisableControl(int enumType, IControl control)
        {
            // A missing control, or a widget with no device, leaves the page unchanged and is not
            // logged.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || control == null)
            {
                return;
            }
            // Listed codes show or hide the control; unlisted codes change nothing.
            switch (enumType)
            {
                // The hide codes are 2, 4, 17, 18, 24, 25, 27, 28, 54 and 56; every other listed
                // code shows the control. Adding or moving a code here changes it for all three
                // outputs at once.
                case 0:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 1:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 2:
                    _DeviceWidget.HideControl(control);
                    break;
                case 3:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 4:
                    _DeviceWidget.HideControl(control);
                    break;
                case 5:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 15:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 16:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 17:
                    _DeviceWidget.HideControl(control);
                    break;
                case 18:
                    _DeviceWidget.HideControl(control);
                    break;
                case 19:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 20:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 21:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 22:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 23:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 24:
                    _DeviceWidget.HideControl(control);
                    break;
                case 25:
                    _DeviceWidget.HideControl(control);
                    break;
                case 26:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 27:
                    _DeviceWidget.HideControl(control);
                    break;
                case 28:
                    _DeviceWidget.HideControl(control);
                    break;
                case 29:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 47:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 53:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 54:
                    _DeviceWidget.HideControl(control);
                    break;
                case 55:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 56:
                    _DeviceWidget.HideControl(control);
                    break;
                case 57:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 62:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 207:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 208:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 219:
                    _DeviceWidget.ShowControl(control);
                    break;
                case 228:
                    _DeviceWidget.ShowControl(control);
                    break;
                // A code such as 10 falls here, so the control stays shown or hidden as the
                // previous code left it.
                default:
                    break;
            }
        }
    }

}
