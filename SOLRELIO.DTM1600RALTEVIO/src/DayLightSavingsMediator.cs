/*
 * Shows or hides the DayLight control whenever a device value changes, based on the device's
 * TimeZone item. DeviceValueChanged runs the base handling first, reads TimeZone, matches its text
 * against a fixed set of codes and passes the result to ShowHideDayLight. ShowHideDayLight looks
 * up the control and sets its visibility. Nothing is kept between calls, so each device change
 * works out the visibility again from the current TimeZone value.
 */
using SOLRELIO.DeviceUI.Mediators;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Manages Daylight Saving mechanism 
    /// </summary>
    class DayLightSavingsMediator : WidgetMediatorBase
    {
        public DayLightSavingsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// This function is called when device value has changed.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">RealTime value change series</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(string.Format("{0} :: DeviceValueChanged : Verification value is NULL", GetType().Name));
                return;
            }

            // TimeZone is read on every device change, whichever item raised the event. A missing
            // item or a null value logs an error and leaves the DayLight control as it was.
            DataItem timeZonedataItem = _DeviceWidget.GetItem("TimeZone");
            if (timeZonedataItem == null || timeZonedataItem.Value == null)
            {
                _Log.Error(string.Format("{0} :: DeviceValueChanged : Verification Value is NULL ", GetType().Name));
                return;
            }
            // The match is on the value's string form, so only these exact texts count. For
            // example, a value whose text is "3" shows the control, while "11" or "33" hides it,
            // and so would a text such as "03".
            if (timeZonedataItem.Value.ToString() == "3" || timeZonedataItem.Value.ToString() == "4" || timeZonedataItem.Value.ToString() == "5" || timeZonedataItem.Value.ToString() == "6" || timeZonedataItem.Value.ToString() == "7" || timeZonedataItem.Value.ToString() == "8" || timeZonedataItem.Value.ToString() == "9" || timeZonedataItem.Value.ToString() == "10" || timeZonedataItem.Value.ToString() == "12" || timeZonedataItem.Value.ToString() == "14" || timeZonedataItem.Value.ToString() == "15" || timeZonedataItem.Value.ToString() == "17" || timeZonedataItem.Value.ToString() == "18" || timeZonedataItem.Value.ToString() == "28" || timeZonedataItem.Value.ToString() == "29" || timeZonedataItem.Value.ToString() == "31" || timeZonedataItem.Value.ToString() == "32")
            {
                ShowHideDayLight(true);

            }
            else
            {
                ShowHideDayLight(false);
            }
        }

        /// <summary>
        /// Show or Hide DayLight Control based on timezone values
        /// </summary>
        /// <param name="condition">condition for visible property of DayLight Control</param>
        private void ShowHideDayLight(bool condition)
        {
            // ShowHideDayLight repeats the widget check on its own instead of relying on the
            // caller.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(string.Format("{0} :: ShowHideDayLight : Verification value is NULL", GetType().Name));
                return;
            }
            var DayLight = _DeviceWidget.GetControl("DayLight");
            // If the widget has no DayLight control, the call only logs and returns, so visibility
            // never changes.
            if (DayLight == null)
            {
                _Log.Error(string.Format("{0} :: ShowHideDayLight : Control is NULL", GetType().Name));
                return;
            }
            DayLight.Visible = condition;
        }
    }
}
