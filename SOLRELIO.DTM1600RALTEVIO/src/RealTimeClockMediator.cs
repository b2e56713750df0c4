/*
 * Links the device's RTCDate counter, a count of seconds from 1970-01-01, to separate date and
 * time fields on the widget. It also shows the special_time_zone control only for one time zone
 * code. After subscribing, it fills current_date and current_time with the local clock. Each
 * device change of RTCDate is decoded into last_clock_date and last_clock_time. Before a write,
 * edits to those two fields are merged with the device time, removed from the write and replaced
 * by one RTCDate value. An RTCDate write result then clears both fields as hot items.
 */
using SOLRELIO.DeviceUI.Mediators;
using NLog;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Client;
using System.Collections.Generic;
using System;
namespace SOLRELIO.DTM1600RALTEVIO
{
    class RealTimeClockMediator : WidgetMediatorBase
    {
        public RealTimeClockMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Both items get DateTime.Now from the machine running the UI, not a device value.
            // Each item is skipped silently if the widget lacks it.
            DataItem lastClockDateItem = _DeviceWidget.GetItem("current_date");
            if (lastClockDateItem != null)
            {
                lastClockDateItem.SetDeviceValue(
                    new ItemValueResult
                    {
                        Name = "current_date",
                        Value = DateTime.Now
                    }
                );
            }

            DataItem lastClockTimeItem = _DeviceWidget.GetItem("current_time");
            if (lastClockTimeItem != null)
            {
                lastClockTimeItem.SetDeviceValue(
                    new ItemValueResult
                    {
                        Name = "current_date",
                        Value = DateTime.Now
                    });
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {

            base.DeviceValueChanged(sender, eventArgs);
            // Only RTCDate is decoded. Every other device change goes straight to the time zone
            // visibility update.
            if (eventArgs.Item.Name == "RTCDate")
            {
                if (_DeviceWidget == null || eventArgs.Item.DeviceValue == null)
                {
                    return;
                }

                DateTime epochDate = new DateTime(1970, 1, 1);
                // RTCDate is read as whole seconds from 1970-01-01 with no time zone conversion;
                // for example, 90061 gives 1970-01-02 01:01:01. Convert.ToUInt32 throws if the
                // value is negative or not a number.
                epochDate = epochDate.AddSeconds(Convert.ToUInt32(eventArgs.Item.DeviceValue));

                // Both items receive the same full DateTime, so each holds the date and the time
                // of day together.
                DataItem lastClockDateItem = _DeviceWidget.GetItem("last_clock_date");
                if (lastClockDateItem != null)
                {
                    lastClockDateItem.SetDeviceValue(
                        new ItemValueResult
                        {
                            Name = "last_clock_date",
                            Value = epochDate
                        });
                }

                DataItem lastClockTimeItem = _DeviceWidget.GetItem("last_clock_time");
                if (lastClockTimeItem != null)
                {
                    lastClockTimeItem.SetDeviceValue(
                        new ItemValueResult
                        {
                            Name = "last_clock_time",
                            Value = epochDate
                        });
                }
            }
            // This runs after every device value change, not only RTCDate ones, so the special
            // time zone control follows TimeZone as soon as it arrives.
            ShowHideTimeZone();
        }

        private void ShowHideTimeZone()
        {
            if (_DeviceWidget == null)
            {
                _Log.Error(string.Format("{0} :: ShowHideTimeZone : DeviceWidget is Null", GetType().Name));
                return;
            }
            DataItem timeZoneItem = _DeviceWidget.GetItem("TimeZone");
            if (timeZoneItem == null)
            {
                _Log.Error("RealTimeClockMediator :: ShowHideTimeZone : DataItem is NULL ");
                return;
            }
            SOLRELIO.UI.IControl specialTimeControl = _DeviceWidget.GetControl("special_time_zone");
            if (specialTimeControl == null)
            {
                _Log.Error("RealTimeClockMediator :: ShowHideTimeZone : special_time_zone Value is NULL ");
                return;
            }
            // A null TimeZone value leaves visibility unchanged. Otherwise the control is visible
            // only when the text is exactly "33".
            if (timeZoneItem.Value != null)
            {
                specialTimeControl.Visible = (timeZoneItem.Value.ToString() == "33");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {

            base.UserValueChanged(sender, eventArgs);
            // Visibility is also worked out again on user edits, so choosing a time zone in the UI
            // shows or hides special_time_zone before anything is written.
            ShowHideTimeZone();
        }
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // A pending date edit becomes one RTCDate write. The edited date part is joined with
            // the device's current time of day, and then a pending time edit, if present, replaces
            // the hour, minute and second. Example: RTCDate 90061 (1970-01-02 01:01:01), date edit
            // 1970-01-05 and no time edit give 1970-01-05 01:01:01, written as 349261.
            if (eventArgs.ItemValueCollection.Contains("last_clock_date"))
            {
                DataItem rtcItem = _DeviceWidget.GetItem("RTCDate");
                DateTime epochDate = new DateTime(1970, 1, 1);
                epochDate = epochDate.AddSeconds(Convert.ToUInt32(rtcItem.DeviceValue));


                DateTime lastClockDate;
                if (eventArgs.ItemValueCollection.Contains("last_clock_date")
                    && eventArgs.ItemValueCollection["last_clock_date"].Value != null)
                {
                    lastClockDate =
                        Convert.ToDateTime(eventArgs.ItemValueCollection["last_clock_date"].Value).Date + epochDate.TimeOfDay;
                    // The display item is removed, so only the computed RTCDate value reaches the
                    // device.
                    eventArgs.ItemValueCollection.Remove("last_clock_date");
                }
                else
                {
                    lastClockDate = epochDate;
                }

                if (eventArgs.ItemValueCollection.Contains("last_clock_time")
                    && eventArgs.ItemValueCollection["last_clock_time"].Value != null)
                {
                    DateTime clockTime = Convert.ToDateTime(eventArgs.ItemValueCollection["last_clock_time"].Value);
                    lastClockDate = new DateTime(
                        lastClockDate.Year,
                        lastClockDate.Month,
                        lastClockDate.Day,
                        clockTime.Hour,
                        clockTime.Minute,
                        clockTime.Second);
                    eventArgs.ItemValueCollection.Remove("last_clock_time");
                }

                // Each component takes the edited value when it differs from the device value, and
                // otherwise keeps the device value. The device value is then equal to the edited
                // one, so the result matches lastClockDate to the second.
                int paramDay = epochDate.Day;
                int paramMonth = epochDate.Month;
                int paramYear = epochDate.Year;
                int paramHour = epochDate.Hour;
                int paramMinute = epochDate.Minute;
                int paramSecond = epochDate.Second;

                if (epochDate.Day != lastClockDate.Day)
                {
                    paramDay = lastClockDate.Day;
                }

                if (epochDate.Month != lastClockDate.Month)
                {
                    paramMonth = lastClockDate.Month;
                }

                if (epochDate.Year != lastClockDate.Year)
                {
                    paramYear = lastClockDate.Year;
                }

                if (epochDate.Hour != lastClockDate.Hour)
                {
                    paramHour = lastClockDate.Hour;
                }

                if (epochDate.Minute != lastClockDate.Minute)
                {
                    paramMinute = lastClockDate.Minute;
                }

                if (epochDate.Second != lastClockDate.Second)
                {
                    paramSecond = lastClockDate.Second;
                }

                DateTime dateTime = new DateTime(
                    paramYear,
                    paramMonth,
                    paramDay,
                    paramHour,
                    paramMinute,
                    paramSecond);

                DateTime minDate = new DateTime(1970, 1, 1);

                TimeSpan timeSpan = dateTime - minDate;

                // Convert.ToUInt32 rounds TotalSeconds to the nearest whole number. It throws
                // OverflowException for a date before 1970-01-01 or past the UInt32 range.
                UInt32 dateDiff = System.Convert.ToUInt32(timeSpan.TotalSeconds);

                ItemValue writeItem = new ItemValue
                {
                    Name = rtcItem.Name,
                    Value = dateDiff
                };

                // The new item takes rtcItem's name, so AfterWriteItems finds RTCDate in the
                // result and clears the two display items.
                eventArgs.ItemValueCollection.Add(writeItem);
            }

            // This block handles a time edit on its own. It is entered only while last_clock_time
            // is still in the collection, so a time edit already merged and removed above is not
            // applied again. Example: RTCDate 90061 with a time edit of 12:30:00 gives 1970-01-02
            // 12:30:00, written as 131400.
            if (eventArgs.ItemValueCollection.Contains("last_clock_time"))
            {
                DataItem rtcItem = _DeviceWidget.GetItem("RTCDate");
                DateTime epochDate = new DateTime(1970, 1, 1);
                epochDate = epochDate.AddSeconds(Convert.ToUInt32(rtcItem.DeviceValue));

                DateTime lastClockDate;
                if (eventArgs.ItemValueCollection.Contains("last_clock_date")
                    && eventArgs.ItemValueCollection["last_clock_date"].Value != null)
                {
                    lastClockDate =
                        Convert.ToDateTime(eventArgs.ItemValueCollection["last_clock_date"].Value);
                    eventArgs.ItemValueCollection.Remove("last_clock_date");
                }
                else
                {
                    lastClockDate = epochDate;
                }

                if (eventArgs.ItemValueCollection.Contains("last_clock_time")
                    && eventArgs.ItemValueCollection["last_clock_time"].Value != null)
                {
                    DateTime clockTime = Convert.ToDateTime(eventArgs.ItemValueCollection["last_clock_time"].Value);
                    lastClockDate = new DateTime(
                        lastClockDate.Year,
                        lastClockDate.Month,
                        lastClockDate.Day,
                        clockTime.Hour,
                        clockTime.Minute,
                        clockTime.Second);
                    // Removing the display item leaves the computed RTCDate value as the only
                    // clock item in the write.
                    eventArgs.ItemValueCollection.Remove("last_clock_time");
                }

                int paramDay = epochDate.Day;
                int paramMonth = epochDate.Month;
                int paramYear = epochDate.Year;
                int paramHour = epochDate.Hour;
                int paramMinute = epochDate.Minute;
                int paramSecond = epochDate.Second;

                if (epochDate.Day != lastClockDate.Day)
                {
                    paramDay = lastClockDate.Day;
                }

                if (epochDate.Month != lastClockDate.Month)
                {
                    paramMonth = lastClockDate.Month;
                }

                if (epochDate.Year != lastClockDate.Year)
                {
                    paramYear = lastClockDate.Year;
                }

                if (epochDate.Hour != lastClockDate.Hour)
                {
                    paramHour = lastClockDate.Hour;
                }

                if (epochDate.Minute != lastClockDate.Minute)
                {
                    paramMinute = lastClockDate.Minute;
                }

                if (epochDate.Second != lastClockDate.Second)
                {
                    paramSecond = lastClockDate.Second;
                }

                DateTime dateTime = new DateTime(
                    paramYear,
                    paramMonth,
                    paramDay,
                    paramHour,
                    paramMinute,
                    paramSecond);

                DateTime minDate = new DateTime(1970, 1, 1);

                TimeSpan timeSpan = dateTime - minDate;

                UInt32 dateDiff = System.Convert.ToUInt32(timeSpan.TotalSeconds);

                ItemValue writeItem = new ItemValue
                {
                    Name = rtcItem.Name,
                    Value = dateDiff
                };

                eventArgs.ItemValueCollection.Add(writeItem);
            }
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            // BeforeWriteItems replaced both display items with RTCDate, so an RTCDate result is
            // the signal to clear their hot state.
            if (eventArgs.ItemResultCollection.Contains("RTCDate"))
            {
                _DeviceWidget.ClearHotItem("last_clock_date");
                _DeviceWidget.ClearHotItem("last_clock_time");
            }
        }
    }
}
