/*
 * Sets the enabled state of the StartTotals, StopTotals and ResetAllInterories controls from the
 * write-protect code: text equal to "1" disables all three, and any other value enables them. Only
 * AfterSubscribe is overridden, so the state is set once per subscription and not on later device
 * changes. The base AfterSubscribe is not called.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class DisableTotalandInvInSecureModeMediator : WidgetMediatorBase
    {
        public DisableTotalandInvInSecureModeMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            if ((_DeviceWidget == null) || (_DeviceWidget.Device == null))
            {
                _Log.Error("DisableTotalandInvInSecureModeMediator :: DeviceValueChanged : _DeviceWidget or Device value is Null");
                return;
            }
            DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
            if (writeProtect?.Value == null)
            {
                _Log.Error("DisableTotalandInvInSecureModeMediator :: DeviceValueChanged : writeProtect or writeProtect value is Null");
                return;
            }
            // The test compares the value's text form, so any value whose text is exactly "1"
            // counts as protected. A null value has already returned above with nothing changed.
            if (writeProtect.Value.ToString() == "1")
            {
                EnableOrDisableControl("StartTotals", false);
                EnableOrDisableControl("StopTotals", false);
                EnableOrDisableControl("ResetAllInterories", false);
            }
            else
            {
                EnableOrDisableControl("StartTotals", true);
                EnableOrDisableControl("StopTotals", true);
                EnableOrDisableControl("ResetAllInterories", true);
            }
        }
        /// <summary>
        /// Each control is looked up separately, so a missing one is logged and skipped while the
        /// other two are still set.
        /// </summary>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl control = _DeviceWidget.GetControl(controlName);
            if ((control == null) || (_DeviceWidget == null))
            {
                _Log.Error("DisableTotalandInvInSecureModeMediator :: EnableOrDisableControl : control or _DeviceWidget is NULL");
                return;
            }
            control.Enabled = value;
        }
    }

}
