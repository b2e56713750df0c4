/*
 * Enables the FixedAOCValue control only when the BatchCompensationMode value in a subscription
 * response is 1. After every device value change it also clears the controller's hot items.
 * AfterSubscribe returns with an error log on a missing widget, device, response or result
 * collection, or on an error status. It returns without logging when the response has no
 * BatchCompensationMode value.
 */
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    class SetupDiscreteBatcherMediator : WidgetMediatorBase
    {
        public SetupDiscreteBatcherMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("SetupDiscreteBatcherMediator :: AfterSubscribe : Response Value is NULL ");
                return;
            }

            // If BatchCompensationMode is absent or has a null value, FixedAOCValue keeps its
            // current enabled state.
            if (!eventArgs.Response.ResultCollection.Contains("BatchCompensationMode") || eventArgs.Response.ResultCollection["BatchCompensationMode"].Value == null)
            {
                return;
            }
            // The comparison is on the value's text, so anything whose ToString is not exactly
            // "1", such as 0 or 2, disables the control.
            if (eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() == "1")
            {
                EnableOrDisableControl("FixedAOCValue", true);
                _Log.Debug("SetupDiscreteBatcherMediator :: AfterSubscribe : FixedAOCValue Value is TRUE");
            }
            else
            {
                EnableOrDisableControl("FixedAOCValue", false);
                _Log.Debug("SetupDiscreteBatcherMediator :: AfterSubscribe : FixedAOCValue Value is FALSE");
            }
        }
        /// <summary>
        /// A control that cannot be found is logged as an error and left unchanged.
        /// </summary>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("SetupDiscreteBatcherMediator :: EnableOrDisableControl : Verification Value is NULL ");
                return;
            }
            control.Enabled = value;
        }

        /// <summary>
        /// Acts only when the sender is a WidgetController that has a device. The as-cast gives
        /// null for any other sender, and that case is logged as an error.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            WidgetController wc = sender as WidgetController;
            if (wc == null || wc.Device == null)
            {
                _Log.Error("SetupDiscreteBatcherMediator :: DeviceValueChanged : Verification Value is NULL");
                return;
            }
            // Clears all hot items on every device update, whichever item changed.
            wc.ClearAllHotItems();
        }
    }
}
