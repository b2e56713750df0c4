/*
 * Enables or disables fault-setting controls on an output widget according to the current value of
 * related fault-code enum items. After subscription it applies the current state for six known
 * items found in the widget. Every later device or user change repeats the same handling for the
 * changed item. HandleFaultAction maps an item name to its settings control and passes the enum's
 * current value to one of two tables. EnableDisableControl serves the primary, secondary and
 * tertiary items; EnableDisableFOControl serves the FO2, frequency output and FO2 dummy items. The
 * tables differ on codes 1 and 239, so one code can enable one control but disable another.
 */
using System;
using Client = SOLRELIO.Client;
using Common = SOLRELIO.Common;
using DeviceUI = SOLRELIO.DeviceUI;
using Data = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using Util = SOLRELIO.Util;
using System.Diagnostics.CodeAnalysis;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Fault condition Mediator
    /// </summary>
    internal class OutputFaultActionMediator : WidgetMediatorBase
    {
        #region Constructors

        public OutputFaultActionMediator(string name, UI.IWidgetController dataConfiguration, Common.WidgetDefinition widgetDefinition,
                                      Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Device Value Changed event for Fault condition mediator
        /// </summary>
        public override void DeviceValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Any changed item is passed on; names not listed in HandleFaultAction fall to its
            // default case and change nothing.
            Data.DataItem item = eventArgs.Item;
            if (item != null)
            {
                // A non-enum item becomes null here, so HandleFaultAction logs an error and
                // returns.
                Data.EnumDataItem dataItem = item as Data.EnumDataItem;
                HandleFaultAction(dataItem);
            }
        }

        /// <summary>
        /// User Value Changed event for Fault condition mediator
        /// </summary>
        public override void UserValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // User edits follow the same path as device changes.
            Data.DataItem item = eventArgs.Item;
            if (item != null)
            {
                Data.EnumDataItem dataItem = item as Data.EnumDataItem;
                HandleFaultAction(dataItem);
            }
        }

        /// <summary>
        /// After Subscribe event for Fault condition mediator
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Applies the initial state for each of the six items after subscribing; an item the
            // widget does not contain is skipped.
            Data.DataItem item = _DeviceWidget.GetItem("PrimaryOutputFaultCode");
            if (item != null)
            {
                HandleFaultAction(item as Data.EnumDataItem);
            }

            Data.DataItem secondaryItem = _DeviceWidget.GetItem("SecondaryOutputFaultCode");
            if (secondaryItem != null)
            {
                HandleFaultAction(secondaryItem as Data.EnumDataItem);
            }
            Data.DataItem tertiaryItem = _DeviceWidget.GetItem("TertiaryMAOFaultIndication");
            if (tertiaryItem != null)
            {
                HandleFaultAction(tertiaryItem as Data.EnumDataItem);
            }
            Data.DataItem fo2item = _DeviceWidget.GetItem("FO2FaultIndication");
            if (fo2item != null)
            {
                HandleFaultAction(fo2item as Data.EnumDataItem);
            }
            Data.DataItem frequencyOutputItem = _DeviceWidget.GetItem("FrequencyOutputFaultCode");
            if (frequencyOutputItem != null)
            {
                HandleFaultAction(frequencyOutputItem as Data.EnumDataItem);
            }
            Data.DataItem fo2DummyItem = _DeviceWidget.GetItem("FO2FaultIndication_Dummy");
            if (fo2DummyItem != null)
            {
                HandleFaultAction(fo2DummyItem as Data.EnumDataItem);
            }
        }

        /// <summary>
        /// Passing Fault condintion values to enable and disable based on that value
        /// </summary>
        private void HandleFaultAction(Data.EnumDataItem item)
        {
            // Logs and returns when the item is null, was not an enum, or has no name.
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
            // Each case looks up its own settings control by name; if the control or the enum's
            // current value is missing, nothing changes.
            switch (item.Name)
            {
                case "PrimaryOutputFaultCode":
                    {
                        UI.IControl primryFaultsettingsControl = _DeviceWidget.GetControl("PrimaryMaOutputFaultSetting");
                        
                        Data.EnumDataItem faultItem = item;
                        
                        if (primryFaultsettingsControl != null && faultItem != null && faultItem.CurrentEnumDataValue != null && faultItem.CurrentEnumDataValue.Value != null)
                        {
                            // The enum's current value is read as a number, for example 240, and
                            // handed to the table that decides between enabling and disabling.
                            int eventType = Convert.ToInt16(faultItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(eventType, primryFaultsettingsControl);
                        }
                    }
                    break;
                case "SecondaryOutputFaultCode":
                    {
                        UI.IControl secFaultsettingsControl = _DeviceWidget.GetControl("SecondaryMaOutputFaultSetting");
                        
                        Data.EnumDataItem faultItem = item;
                        
                        if (secFaultsettingsControl != null && faultItem != null && faultItem.CurrentEnumDataValue != null && faultItem.CurrentEnumDataValue.Value != null)
                        {
                            int eventType = Convert.ToInt16(faultItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(eventType, secFaultsettingsControl);
                        }
                    }
                    break;

                case "TertiaryMAOFaultIndication":
                    {
                        UI.IControl terFaultsettingsControl = _DeviceWidget.GetControl("TertiaryMAOFaultSetting");
                        
                        Data.EnumDataItem faultItem = item;
                        
                        if (terFaultsettingsControl != null && faultItem != null && faultItem.CurrentEnumDataValue != null && faultItem.CurrentEnumDataValue.Value != null)
                        {
                            int eventType = Convert.ToInt16(faultItem.CurrentEnumDataValue.Value);
                            EnableDisableControl(eventType, terFaultsettingsControl);
                        }
                    }
                    break;
                // From here on the FO table is used, in which code 1 disables the control instead
                // of enabling it.
                case "FO2FaultIndication":
                    {
                        UI.IControl terFaultsettingsControl = _DeviceWidget.GetControl("FO2FaultSetting");
                        
                        Data.EnumDataItem faultItem = item;
                        
                        if (terFaultsettingsControl != null && faultItem != null && faultItem.CurrentEnumDataValue != null && faultItem.CurrentEnumDataValue.Value != null)
                        {
                            int eventType = Convert.ToInt16(faultItem.CurrentEnumDataValue.Value);
                            EnableDisableFOControl(eventType, terFaultsettingsControl);
                        }
                    }
                    break;
                case "FrequencyOutputFaultCode":
                    {
                        UI.IControl faultsettingsControl = _DeviceWidget.GetControl("FrequencyOutputFault");
                        
                        Data.EnumDataItem faultItem = item;
                        
                        if (faultsettingsControl != null && faultItem != null && faultItem.CurrentEnumDataValue != null && faultItem.CurrentEnumDataValue.Value != null)
                        {
                            int eventType = Convert.ToInt16(faultItem.CurrentEnumDataValue.Value);
                            EnableDisableFOControl(eventType, faultsettingsControl);
                        }
                    }
                    break;
                // This case checks the control before reading the value instead of in one combined
                // test; the outcome is the same.
                case "FO2FaultIndication_Dummy":
                    UI.IControl fo2DummyControl = _DeviceWidget.GetControl("FO2FaultSetting_Dummy");
                    if (fo2DummyControl != null)
                    {

                        Data.EnumDataItem faultItem = item;

                        if (faultItem != null && faultItem.CurrentEnumDataValue != null && faultItem.CurrentEnumDataValue.Value != null)
                        {
                            int eventType = Convert.ToInt16(faultItem.CurrentEnumDataValue.Value);
                            EnableDisableFOControl(eventType, fo2DummyControl);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Enable and Disable POD based on Fault condition values
        /// </summary>
        private void EnableDisableControl(int eventType, UI.IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }
            // Codes 0, 1 and 239 enable the control, 240 and 251 disable it, and any other code
            // leaves it as it is.
            switch (eventType)
            {
                case 0:
                    _DeviceWidget.EnableControl(control);
                    break;
                case 1:
                    _DeviceWidget.EnableControl(control);
                    break;
                case 239:
                    _DeviceWidget.EnableControl(control);
                    break;
                case 240:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 251:
                    _DeviceWidget.DisableControl(control);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Table for the FO-style items: code 0 enables the control, codes 1, 240 and 251 disable
        /// it, and every other code, including 239, leaves it unchanged.
        /// </summary>
        private void EnableDisableFOControl(int eventType, UI.IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }
            switch (eventType)
            {
                case 0:
                    _DeviceWidget.EnableControl(control);
                    break;
                case 1:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 240:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 251:
                    _DeviceWidget.DisableControl(control);
                    break;
                default:
                    break;
            }
        }


        #endregion Methods
    }
}
