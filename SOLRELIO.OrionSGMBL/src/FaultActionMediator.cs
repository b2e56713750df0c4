/*
 * Enables or disables the primary and secondary mA output fault setting controls according to
 * their fault code items. Both device and user changes pass the changed item, cast to
 * EnumDataItem, into HandleFaultAction. HandleFaultAction ignores null or unnamed items and does
 * nothing when the widget or its device is missing. It maps PrimaryOutputFaultCode to
 * PrimaryMaOutputFaultSetting and SecondaryOutputFaultCode to SecondaryMaOutputFaultSetting, then
 * passes the converted code to EnableDisableControl.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;


    #endregion
    internal class FaultActionMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public FaultActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item is not null)
            {
                // A non-enum item becomes null through as, and HandleFaultAction ignores it.
                HandleFaultAction(item as EnumDataItem);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // Unlike DeviceValueChanged, this does not pre-check the item, and relies on
            // HandleFaultAction's null guard.
            HandleFaultAction(item as EnumDataItem);
        }

        private void HandleFaultAction(EnumDataItem item)
        {
            if (item is null || item.Name is null)
            {
                return;
            }

            // The widget and its Device are checked before any control lookup, and
            // EnableDisableControl repeats this check because it reads _DeviceWidget again.
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            // Only the two fault code names are handled; any other enum item passes through with
            // no effect.
            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    {
                        IControl control = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                        if (control is null)
                        {
                            _Log.Error("FaultActionMediator :: HandleFaultAction : PrimaryMaOutputFaultSetting control is NULL. return NULL");
                            // A missing control logs an error and breaks out of the switch, so the
                            // code is not converted and no control changes.
                            break;
                        }
                        // This reads the current enum value through CurrentEnumDataValue without a
                        // null check. Convert.ToInt16 throws if the value is outside the Int16
                        // range.
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        // For example, a primary fault code of 240 disables
                        // PrimaryMaOutputFaultSetting, and a code of 0 or 1 enables it.
                        EnableDisableControl(eventType, control);
                    }
                    break;

                case "SecondaryOutputFaultCode":
                    {
                        IControl control = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                        if (control is null)
                        {
                            _Log.Error("FaultActionMediator :: HandleFaultAction : SecondaryMaOutputFaultSetting control is NULL. return NULL");
                            break;
                        }
                        // The secondary code goes through the same conversion and mapping as the
                        // primary one, but acts on SecondaryMaOutputFaultSetting.
                        int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                        EnableDisableControl(eventType, control);
                    }
                    break;
            }
        }

        /// <summary>
        /// Codes 0 and 1 enable the fault setting control, and 240 and 251 disable it. Any other
        /// code leaves the control state unchanged.
        /// </summary>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }

            // A control stays in whatever state the widget gave it until a code of 0, 1, 240 or
            // 251 arrives; for example, a code of 5 matches no case.
            switch (eventType)
            {
                case 0:
                    _DeviceWidget.EnableControl(control);
                    break;

                case 1:
                    _DeviceWidget.EnableControl(control);
                    break;

                case 240:
                case 251:
                    {
                        _DeviceWidget.DisableControl(control);
                    }
                    break;
            }
        }
    }
}
