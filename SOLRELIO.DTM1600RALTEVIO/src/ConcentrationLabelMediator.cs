/*
 * Keeps the CONCUNITSTRING item enabled only when the CONCUNITCODE item holds 253 or 255 and the
 * device's EnableLockedEDCurves value is not 1. The check runs once after subscription and again
 * whenever the device reports a new CONCUNITCODE value. Both paths let the base class handle the
 * event first, then call the same private helper.
 */
using NLog;
using System;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO 
{
    class ConcentrationLabelMediator : WidgetMediatorBase
    {
        public ConcentrationLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only changes to the unit code re-evaluate the string item; other items get only the
            // base handling.
            if(eventArgs.Item.Name == "CONCUNITCODE")
            {
                EnableDisableItems("CONCUNITCODE");
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Sets the initial state from the current unit code, without waiting for the first
            // change.
            EnableDisableItems("CONCUNITCODE");
        }

        private void EnableDisableItems(string name)
        {
            if(_DeviceWidget==null)
            {
                return;
            }
            // The lock flag is read on every call, before the unit code is inspected.
            var enableLockedEDCurves = _DeviceWidget.Device.ReadValue<UInt16>("EnableLockedEDCurves");
            // The cast gives null when the item is not an EnumDataItem, and then nothing is
            // changed.
            DataItem item = _DeviceWidget.GetItem(name) as EnumDataItem;

            // A missing item or null value leaves the string item's current state as it is.
            if (item != null && item.Value != null)
            {      
                // Codes are compared as text. For example, code 253 with flag 0 enables
                // CONCUNITSTRING, code 253 with flag 1 disables it, and any other code disables
                // it.
                if
                    (
                 item.Value.ToString() == "253"
                 ||
                 item.Value.ToString() == "255"
                    )
                {
                    if(enableLockedEDCurves!=1)
                    {
                        _DeviceWidget.EnableItems(new string[] { "CONCUNITSTRING" });
                    }else
                    {
                        _DeviceWidget.DisableItems(new string[] { "CONCUNITSTRING" });
                    }
                }
                else
                {                
                    _DeviceWidget.DisableItems(new string[] { "CONCUNITSTRING" });
                }
            }
        }
    }
}
