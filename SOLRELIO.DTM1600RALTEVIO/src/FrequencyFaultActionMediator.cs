/*
 * Keeps the frequency-output page consistent with two device settings. When
 * FrequencyOutputScalingMethod changes, the value read back from the widget decides which of four
 * scaling items are editable. Then, for every changed item, HandleFreqFaultAction checks whether
 * it is FrequencyOutputFaultCode or FreqPulseOutputVariableCode1. If so, it enables or disables
 * the FrequencyOutputFault control according to that item's current enum code. The device and user
 * handlers do the same work in the same order, so a change to one block should be mirrored in the
 * other.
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
    internal class FrequencyFaultActionMediator : WidgetMediatorBase, IWidgetMediator
    {
        public FrequencyFaultActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Stores the logger used by the error paths of both private methods.
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "FrequencyOutputScalingMethod")
            {
                // The value is taken from the widget's copy of the item, looked up by name, rather
                // than from the event arguments.
                DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                if (item != null && item.Value != null)
                {
                    // Method 0 enables FrequencyInputFrequency and FrequencyOutputFlowrate and
                    // disables both per-pulse items. Method 1 leaves only
                    // FrequencyOutputPulsesPerUnit enabled, and method 2 leaves only
                    // FrequencyOutputUnitsPerPulse enabled.
                    if (Convert.ToInt16(item.Value) == 0)
                    {
                        _DeviceWidget.EnableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate" });
                        _DeviceWidget.DisableItems(new string[] { "FrequencyOutputPulsesPerUnit", "FrequencyOutputUnitsPerPulse" });
                    }
                    else if (Convert.ToInt16(item.Value) == 1)
                    {
                        _DeviceWidget.DisableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate", "FrequencyOutputUnitsPerPulse" });
                        _DeviceWidget.EnableItems(new string[] { "FrequencyOutputPulsesPerUnit" });
                    }
                    else if (Convert.ToInt16(item.Value) == 2)
                    {
                        _DeviceWidget.DisableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate", "FrequencyOutputPulsesPerUnit" });
                        _DeviceWidget.EnableItems(new string[] { "FrequencyOutputUnitsPerPulse" });
                    }
                    else
                    {
                        // Any other method, for example 3, enables all four items and disables
                        // none.
                        _DeviceWidget.EnableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate", "FrequencyOutputPulsesPerUnit", "FrequencyOutputUnitsPerPulse" });
                    }
                }
            }

            DataItem eventItem = eventArgs.Item;
            if (eventItem != null)
            {
                // Fault handling runs for every changed item, not only the scaling method; items
                // that are not an EnumDataItem reach it as null and are logged as errors.
                HandleFreqFaultAction(eventItem as EnumDataItem);
            }           
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Same branching as in DeviceValueChanged: method 0, 1, 2 or any other value selects
            // the same enabled and disabled items.
            if (eventArgs.Item.Name == "FrequencyOutputScalingMethod")
            {
                DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                if (item != null && item.Value != null)
                {
                    if (Convert.ToInt16(item.Value) == 0)
                    {
                        _DeviceWidget.EnableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate" });
                        _DeviceWidget.DisableItems(new string[] { "FrequencyOutputPulsesPerUnit", "FrequencyOutputUnitsPerPulse" });
                    }
                    else if (Convert.ToInt16(item.Value) == 1)
                    {
                        _DeviceWidget.DisableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate", "FrequencyOutputUnitsPerPulse" });
                        _DeviceWidget.EnableItems(new string[] { "FrequencyOutputPulsesPerUnit" });
                    }
                    else if (Convert.ToInt16(item.Value) == 2)
                    {
                        _DeviceWidget.DisableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate", "FrequencyOutputPulsesPerUnit" });
                        _DeviceWidget.EnableItems(new string[] { "FrequencyOutputUnitsPerPulse" });
                    }
                    else
                    {
                        _DeviceWidget.EnableItems(new string[] { "FrequencyInputFrequency", "FrequencyOutputFlowrate", "FrequencyOutputPulsesPerUnit", "FrequencyOutputUnitsPerPulse" });
                    }
                }
            }
            DataItem eventItem = eventArgs.Item;
            // Here the item is passed without a null check; a null or non-enum item becomes null
            // and is logged by HandleFreqFaultAction.
            HandleFreqFaultAction(eventItem as EnumDataItem);
        }

        /// <summary>
        /// Method to handle the frequency output fault action.
        /// </summary>
        /// <param name="item"></param>
        private void HandleFreqFaultAction(EnumDataItem item)
        {
            if (item == null || item.Name == null)
            {
                _Log.Error("FrequencyFaultActionMediator :: HandleFreqFaultAction : Verification value is NULL");
                return;
            }
            // Both checks log the same message, so the log text alone does not tell which one
            // failed.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FrequencyFaultActionMediator :: HandleFreqFaultAction : Verification value is NULL");
                return;
            }
            switch (item.Name)
            {
                // Both item names drive the one FrequencyOutputFault control, so whichever of them
                // changed last decides its state.
                case "FrequencyOutputFaultCode":
                {
                    IControl controlValue = _DeviceWidget.GetControl("FrequencyOutputFault");
                    // The current enum value is converted to Int16 and used as the code; for
                    // example, FrequencyOutputFaultCode at 3 disables the control and at 0 enables
                    // it.
                    int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(eventType, controlValue);
                    break;
                }
                case "FreqPulseOutputVariableCode1":
                {
                    IControl controlValue = _DeviceWidget.GetControl("FrequencyOutputFault");
                    int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(eventType, controlValue);
                    break;
                }
                default:
                    break;
            }
        }
        /// <summary>
        /// Main Method to enable or disable controls. Based on the event type do corresponding action
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="control">Control</param>
        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FrequencyFaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }
            // Codes 0 and 239 enable the control, codes 1, 3 and 4 disable it, and code 2 or any
            // unlisted code leaves it as it is.
            switch (eventType)
            {
                case 3:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 4:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 0:
                    _DeviceWidget.EnableControl(control);
                    break;
                case 1:
                    _DeviceWidget.DisableControl(control);
                    break;
                case 239:
                    _DeviceWidget.EnableControl(control);
                    break;
                case 2:
                    break;
                default:
                    break;
            }
        }
    }
}
