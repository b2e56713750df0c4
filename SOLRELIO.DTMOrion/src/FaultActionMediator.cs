/*
 * Enables or disables the fault setting control of the primary or secondary output according to
 * the chosen fault action. Device-side and user-side changes both go to HandleFaultAction. It maps
 * PrimaryOutputFaultCode to the PrimaryMaOutputFaultSetting control and SecondaryOutputFaultCode
 * to SecondaryMaOutputFaultSetting, converts the item's current enum value to a number and passes
 * it to EnableDisableControl. That method disables the control for the held and disabled actions
 * and enables it for the tracking and maintain-last-measured actions. Any other value leaves the
 * control as it is.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Diagnostics;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SOLRELIO.DTMOrion
{
    internal class FaultActionMediator : WidgetMediatorBase
    {
        public FaultActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Devices the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // Non-enum items reach HandleFaultAction as null and are ignored there.
            if (item != null)
                HandleFaultAction(item as EnumDataItem);

        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // A null or non-enum item becomes null here, and HandleFaultAction returns at once.
            HandleFaultAction(item as EnumDataItem);
        }


        private void HandleFaultAction(EnumDataItem item)
        {
            // Unnamed items are ignored, and so is any item when the widget or its device is
            // absent.
            if (item == null || (item as EnumDataItem).Name == null)
                return;

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
            // Only the two fault code item names are handled; every other name returns without
            // touching any control.
            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    {
                        IControl primaryFaultSetting = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                        if (primaryFaultSetting == null)
                        {
                            _Log.Error("FaultActionMediator :: HandleFaultAction : PrimaryMaOutputFaultSetting control is NULL. return NULL");
                            return;
                        }
                        EnumDataItem primaryFaultAction = item;
                        // Convert.ToInt16 reads the current enum entry's raw value; a value
                        // outside the Int16 range throws OverflowException.
                        int pFaultAction = Convert.ToInt16(primaryFaultAction.CurrentEnumDataValue.Value);
                        EnableDisableControl(pFaultAction, primaryFaultSetting);
                        break;
                    }
                case "SecondaryOutputFaultCode":
                    {
                        IControl secondaryFaultSetting = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                        if (secondaryFaultSetting == null)
                        {
                            _Log.Error("FaultActionMediator :: HandleFaultAction : SecondaryMaOutputFaultSetting control is NULL. return NULL");
                            return;
                        }
                        EnumDataItem secondaryFaultAction = item;
                        // Same conversion as the primary branch, applied to the secondary output's
                        // current value.
                        int sFaultAction = Convert.ToInt16(secondaryFaultAction.CurrentEnumDataValue.Value);
                        EnableDisableControl(sFaultAction, secondaryFaultSetting);
                        break;
                    }
                default:
                    return;
            }

        }

        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
            // A value that matches none of the four listed actions leaves the control's enabled
            // state unchanged.
            switch (eventType)
            {
                case (int)DTMOrionProcessConstants.OutputFaultOption.OutputFaultAction_HART_HELD:
                case (int)DTMOrionProcessConstants.OutputFaultOption.OutputFaultAction_DISABLED:
                    _DeviceWidget.DisableControl(control);
                    break;
                case (int)DTMOrionProcessConstants.OutputFaultOption.OutputFaultAction_TrackingEnabled:
                case (int)DTMOrionProcessConstants.OutputFaultOption.OutputFaultAction_MAINTAINLASTMEASURED_OUTPUT:
                    _DeviceWidget.EnableControl(control);
                    break;
            }
        }


    }
}
