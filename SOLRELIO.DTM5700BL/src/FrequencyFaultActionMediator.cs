/*
 * Enables or disables the fault-setting controls of the frequency outputs from the
 * FO2FaultIndication and FrequencyOutputFaultCode items. Device and user changes go through
 * HandleFreqFaultAction. AfterSubscribe also runs that handler once on each item's current value,
 * so the controls are set before any change arrives. The code table enables on 0 and 239 and
 * disables on 1, 240 and 251. FaultActionMediator handles the same two items and controls with a
 * table that leaves 239 unchanged.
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
    class FrequencyFaultActionMediator: WidgetMediatorBase, IWidgetMediator
    {
        #region Constructor

        public FrequencyFaultActionMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        #endregion Constructor

        #region Mediator Methods

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            if (item != null)
                HandleFreqFaultAction(item as EnumDataItem);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = eventArgs.Item;
            // The user path does not filter a null item; HandleFreqFaultAction logs it and
            // returns.
            HandleFreqFaultAction(item as EnumDataItem);
        }
        public override void AfterSubscribe(Object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // After subscription, the current values are read from the widget and applied; an item
            // that is not found is skipped.
            DataItem item = _DeviceWidget.GetItem("FO2FaultIndication");
            if (item != null)
                HandleFreqFaultAction(item as EnumDataItem);

             DataItem faultCodeItem = _DeviceWidget.GetItem("FrequencyOutputFaultCode");
            if (faultCodeItem != null)
                HandleFreqFaultAction(faultCodeItem as EnumDataItem);
        }
        #endregion Mediator Methods


        #region Private Methods

        private void HandleFreqFaultAction(EnumDataItem item)
        {
            if (item == null || item.Name == null)
            {
                _Log.Error("FrequencyFaultActionMediator :: HandleFreqFaultAction : Verification value is NULL");
                return;
            }

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FrequencyFaultActionMediator :: HandleFreqFaultAction : Verification value is NULL");
                return;
            }

            // Each of the two names maps to its own control; other item names are ignored.
            switch (item.Name)
            {
                case "FO2FaultIndication":
                    IControl FrequencyOutput2Setting = _DeviceWidget.GetControl("FO2FaultSetting");
                    // Convert.ToInt16 turns the enum value into the code; a value outside the
                    // Int16 range throws OverflowException.
                    int eventType = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(eventType, FrequencyOutput2Setting);
                break;
                case "FrequencyOutputFaultCode":
                    IControl FrequencyOutputSetting = _DeviceWidget.GetControl("FrequencyOutputFault");
                    int eventtype = Convert.ToInt16(item.CurrentEnumDataValue.Value);
                    EnableDisableControl(eventtype, FrequencyOutputSetting);
                break;

                default:
                    break;
            }
        }

        private void EnableDisableControl(int eventType, IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("FrequencyFaultActionMediator :: EnableDisableControl : Verification value is NULL");
                return;
            }

            // Example: FrequencyOutputFaultCode 239 enables FrequencyOutputFault and 1 disables
            // it, while code 2 matches no case and keeps the last state.
            switch (eventType)
            {
                case 0: //Primary Analog Output
                case 239://Addr. II Primary Analog Output
                    _DeviceWidget.EnableControl(control);
                    break;
                case 1: //Alternate Analog Output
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
