/*
 * Locks or unlocks the clock date, clock time and time zone controls according to the device's
 * write-protect code. On each device value change, it reads byWriteProtectCode and passes one
 * enabled flag to EnableOrDisableControl for each of the four controls.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using NLog;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Enables or disables the clock and time zone controls depending on the write protect code.
    /// </summary>
    class EnableDayLightInSecureModeMediator : WidgetMediatorBase
    {
        public EnableDayLightInSecureModeMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            var writeProtectCode = _DeviceWidget.GetItem("byWriteProtectCode");
            // A missing item or a null value ends the call, so the four controls keep whatever
            // enabled state they had.
            if (writeProtectCode == null || writeProtectCode.Value == null)
            {
                _Log.Error(string.Format("{0} :: DeviceValueChanged : writeProtect or writeProtect value is Null", GetType().Name));
                return;
            }


            // Only the exact text "1" disables the four controls. Any other non-null value, such
            // as "0" or "2", enables them.
            if (writeProtectCode.Value.ToString() == "1")
            {
                EnableOrDisableControl("last_clock_date", false);
                EnableOrDisableControl("last_clock_time", false);
                EnableOrDisableControl("TimeZone", false);
                EnableOrDisableControl("special_time_zone", false);
            }
            else
            {
                EnableOrDisableControl("last_clock_date", true);
                EnableOrDisableControl("last_clock_time", true);
                EnableOrDisableControl("TimeZone", true);
                EnableOrDisableControl("special_time_zone", true);
            }
        }
        private void EnableOrDisableControl(string controlName, bool value)
        {
            // A missing control is logged and skipped. The return only leaves this helper, so the
            // caller still updates the remaining controls.
            var setControl = _DeviceWidget.GetControl(controlName);
            if (setControl == null || _DeviceWidget == null)
            {
                _Log.Error(string.Format("{0} :: EnableOrDisableControl : control or _DeviceWidget is NULL", GetType().Name));
                return;
            }
            setControl.Enabled = value;
        }
    }
}
