/*
 * Shows, hides or disables the direction control of each of three outputs, based on the code held
 * by the matching output item. It also shows the shared MAODirectionGroup whenever a show code
 * arrives. Device-side and user-side changes both cast the item to EnumDataItem and pass it to
 * HandleDirection. HandleDirection picks the control by item name and reads the item's current
 * enum value as a 16-bit integer. EnableDisableControl then maps that integer to an action.
 * Non-enum items, other item names and unlisted codes change nothing.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System;
using NLog;


namespace SOLRELIO.DTM1600RALTEVIO
{
    class MAODirectionMediatorV2 : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public MAODirectionMediatorV2(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
           : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// Base handling runs first. An item that is not an EnumDataItem becomes null through the
        /// as-cast, and HandleDirection logs that as an error and returns.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem itemChange = eventArgs.Item;
            if (itemChange != null)
            {
                HandleDirection(itemChange as EnumDataItem);
            }
        }

        /// <summary>
        /// User edits take the same path, so the direction control follows the code while the user
        /// changes it.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem itemChange = eventArgs.Item;
            if (itemChange != null)
            {
                HandleDirection(itemChange as EnumDataItem);
            }
        }

        private void HandleDirection(EnumDataItem item)
        {
            if (item == null || item.Name == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAODirectionMediatorV2 :: HandleDirection : Verification value  is NULL");
                return;
            }

            // The item name chooses which direction control is passed on; a hide code hides only
            // that output's direction control, so the other outputs keep theirs.
            switch (item.Name)
            {
                case "PrimaryMAOVariableCode":// Access the widget control name PrimaryMAODirection 
                    IControl pv1 = _DeviceWidget.GetControl("PrimaryMAODirection");
                    EnumDataItem pvDirection = (EnumDataItem)item;
                    if (pvDirection == null || pvDirection.CurrentEnumDataValue == null || pvDirection.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("MAODirectionMediatorV2 :: HandleDirection : pvDirection or pvDirection.CurrentEnumDataValue or pvDirection.CurrentEnumDataValue.Value  value  is NULL");
                        return;
                    }
                    // Convert.ToInt16 throws for a value that is not numeric or lies outside the
                    // Int16 range. Such a value ends the handler with an exception rather than a
                    // log entry.
                    int pvV = Convert.ToInt16(pvDirection.CurrentEnumDataValue.Value);
                    EnableDisableControl(pvV, pv1);
                    break;
                case "SecondaryVariableCodeHART":// Access the widget control name SecondaryMAODirection 
                    IControl sv1 = _DeviceWidget.GetControl("SecondaryMAODirection");
                    EnumDataItem svDirection = (EnumDataItem)item;
                    if (svDirection == null || svDirection.CurrentEnumDataValue == null || svDirection.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("MAODirectionMediatorV2 :: HandleDirection : svDirection or svDirection.CurrentEnumDataValue or svDirection.CurrentEnumDataValue.Value  value  is NULL");
                        return;
                    }
                    int svV = Convert.ToInt16(svDirection.CurrentEnumDataValue.Value);
                    // For example, a value of 5 shows MAODirectionGroup, then shows and enables
                    // SecondaryMAODirection. A value of 47 hides SecondaryMAODirection alone, and
                    // a value of 2 changes nothing.
                    EnableDisableControl(svV, sv1);
                    break;
                case "TertiaryMAOSource":// Access the widget control name TertiaryMAODirection 
                    IControl tv1 = _DeviceWidget.GetControl("TertiaryMAODirection");
                    EnumDataItem tvDirection = (EnumDataItem)item;
                    if (tvDirection == null || tvDirection.CurrentEnumDataValue == null || tvDirection.CurrentEnumDataValue.Value == null)
                    {
                        _Log.Error("MAODirectionMediatorV2 :: HandleDirection : tvDirection or tvDirection.CurrentEnumDataValue or tvDirection.CurrentEnumDataValue.Value  is NULL");
                        return;
                    }

                    int tvV = Convert.ToInt16(tvDirection.CurrentEnumDataValue.Value);
                    EnableDisableControl(tvV, tv1);
                    break;
            }
        }

        /// <summary>
        /// Method to show (with the direction group), hide or disable the control based on the event value
        /// </summary>
        /// <param name="eventType">event value</param>
        /// <param name="control">control to show, hide or disable</param>
        private void EnableDisableControl(int eventType, IControl control)
        {
            // The control is not null-checked here; the widget skips a null control.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAODirectionMediatorV2 :: EnableDisableControl : Verification value is NULL");
                return;
            }

            // Any code outside the three lists leaves both the control and the group as they were.
            switch (eventType)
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
                    // The group is shown before the control. The control is both shown and
                    // enabled, so a control disabled by an earlier code in the last list becomes
                    // usable again.
                    _DeviceWidget.ShowGroup("MAODirectionGroup");
                    _DeviceWidget.ShowControl(control);
                    _DeviceWidget.EnableControl(control);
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
                    // Hiding touches only this control. This code never hides MAODirectionGroup,
                    // so the group stays visible once shown, even if every direction control is
                    // hidden.
                    _DeviceWidget.HideControl(control);
                    break;
                // Codes 74, 79 and 205, which the flow cutoff mapping disables, are not listed
                // here, so they leave the direction control unchanged.
                case 1:
                case 210:
                case 211:
                case 212:
                    // Only DisableControl is called here; visibility is not set in this branch.
                    _DeviceWidget.DisableControl(control);
                    break;
            }
        }
    }
}
