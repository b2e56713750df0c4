/*
 * Enables the fixed overshoot compensation control according to the AOCCompensationMode value
 * received at subscription. It also clears all hot items on every device value change.
 * AfterSubscribe reads the mode from the subscription response and passes one flag to
 * EnableOrDisableControl. DeviceValueChanged works through the sender cast to WidgetController.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Implements a the show/hide functionalities.
    /// </summary>
    class SetupDiscreteBatcherMediator : WidgetMediatorBase
    {
        public SetupDiscreteBatcherMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // An error status is treated like a missing response: it is logged, and the control
            // keeps its current state.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null ||
                   StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : Response Value is NULL ", GetType().Name));
                return;
            }
            // A response without AOCCompensationMode, or with a null value, returns quietly and
            // leaves the control as it was.
            if (!eventArgs.Response.ResultCollection.Contains("AOCCompensationMode") || eventArgs.Response.ResultCollection["AOCCompensationMode"].Value == null)
            {
                return;
            }
            // Only the exact text "1" enables FixedOvershootComp. Any other value, for example "0"
            // or "2", disables it.
            if (eventArgs.Response.ResultCollection["AOCCompensationMode"].Value.ToString() == "1")
            {
                EnableOrDisableControl("FixedOvershootComp", true);
                _Log.Debug(string.Format("{0} :: AfterSubscribe : FixedAOCValue Value is TRUE", GetType().Name));
            }
            else
            {
                EnableOrDisableControl("FixedOvershootComp", false);
                _Log.Debug(string.Format("{0} :: AfterSubscribe : FixedAOCValue Value is FALSE", GetType().Name));
            }
        }
        private void EnableOrDisableControl(string controlName, bool value)
        {
            var control = _DeviceWidget.GetControl(controlName);
            // A missing control only logs an error, so the enabled state stays as it was.
            if (control == null)
            {
                _Log.Error(string.Format("{0} :: EnableOrDisableControl : Verification Value is NULL ", GetType().Name));
                return;
            }
            control.Enabled = value;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Hot items are cleared through the sender, not _DeviceWidget. A sender that is not a
            // WidgetController only produces an error log.
            SOLRELIO.UI.WidgetController dataConfig = sender as SOLRELIO.UI.WidgetController;
            if (dataConfig == null || dataConfig.Device == null)
            {
                _Log.Error(string.Format("{0} :: DeviceValueChanged : Verification Value is NULL", GetType().Name));
                return;
            }
            // This runs on every device value change, whichever item changed.
            dataConfig.ClearAllHotItems();
        }
    }
}
