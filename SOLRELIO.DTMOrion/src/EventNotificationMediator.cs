/*
 * Mediator for the device's event notification settings: it ties the visibility of related
 * controls to a control item and converts three time items between seconds shown to the user and
 * device counts. When HART7EventNotifyControl changes, the alert group boxes, the three time
 * fields and their info texts are shown for a nonzero value and hidden for zero. When one of the
 * time items changes on the device, it is read again and its count is converted to seconds for
 * display. Before a write, BeforeWriteItems converts the seconds held in the widget items back to
 * counts, using the factor 32000 on the way out and its inverse 3.125e-05 on the way in.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion {

    internal class EventNotificationMediator : WidgetMediatorBase {
        public EventNotificationMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger) {
            _Log = logger;
        }

        /// <summary>
        /// Shows or hides the four info texts; a control that is missing or is not a
        /// StaticTextBlock is skipped.
        /// </summary>
        private void ShoworHideInfo(bool condition) {
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null) {
                return;
            }
            string[] controlNames = new string[] { "SelctAlarttoTriggerInfo", "AdjustTrigger", "AdjustTriggerInterval", "AdjustRetryTime" };
            foreach(string controlName in controlNames) {
                var control = _DeviceWidget.GetControl(controlName);
                if(control != null) {
                    var staticTextBlock = control as StaticTextBlock;
                    if(staticTextBlock != null) {
                        staticTextBlock.Visible = condition;
                    }
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs) {
            base.DeviceValueChanged(sender, eventArgs);
            // A value of 0 hides the alert groups, time fields and info texts; any other value,
            // such as 1 or 3, shows them.
            if(eventArgs.Item.Name == "HART7EventNotifyControl") {
                if(Convert.ToInt16(eventArgs.Item.Value) == 0) {
                    EnableorDisableItems(false);
                    ShoworHideInfo(false);
                } else {
                    EnableorDisableItems(true);
                    ShoworHideInfo(true);
                }

            }
            // The changed value is not used directly: the item is read again from the device, and
            // the callback overwrites the widget item with that value converted to seconds.
            if(eventArgs.Item.Name == "EventDebounceInterval") {
                ItemCollection eventDebounceInterval = new ItemCollection {
                    new Item("EventDebounceInterval")
                };
                this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), eventDebounceInterval, (readResponse) => {

                    if(this._DeviceWidget == null || this._DeviceWidget.Device == null || readResponse == null) {
                        return;
                    }

                    if(readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("EventDebounceInterval") && readResponse.ResultCollection["EventDebounceInterval"].Value != null) {
                        // Looked up by the name captured from the event, which is the same name
                        // that was read in this branch.
                        DataItem item = this._DeviceWidget.GetItem(eventArgs.Item.Name);
                        if(item != null) {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["EventDebounceInterval"].Value));
                            // Cleared after SetValue so the item is not left marked hot by a value
                            // that came from the device.
                            item.IsHot = false;
                        }
                    } else {
                        this._Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }

            // Same read, convert and reset sequence as above, here for the retry time.
            if(eventArgs.Item.Name == "EventNotificationretryTime") {
                ItemCollection eventRetryTime = new ItemCollection {
                    new Item("EventNotificationretryTime")
                };
                this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), eventRetryTime, (readResponse) => {

                    if(this._DeviceWidget == null || this._DeviceWidget.Device == null || readResponse == null) {
                        return;
                    }

                    if(readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("EventNotificationretryTime") && readResponse.ResultCollection["EventNotificationretryTime"].Value != null) {
                        DataItem item = this._DeviceWidget.GetItem(eventArgs.Item.Name);
                        if(item != null) {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["EventNotificationretryTime"].Value));
                            item.IsHot = false;
                        }
                    } else {
                        this._Log.Error("EventNotificationMediator :: Failed to get Event Notification retry Time Value");
                    }
                });
            }

            // Same sequence again, here for the maximum update time.
            if(eventArgs.Item.Name == "MaximumUpdatedTime") {
                ItemCollection maxUpdateTime = new ItemCollection {
                    new Item("MaximumUpdatedTime")
                };
                this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), maxUpdateTime, (readResponse) => {

                    if(this._DeviceWidget == null || this._DeviceWidget.Device == null || readResponse == null) {
                        return;
                    }

                    if(readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("MaximumUpdatedTime") && readResponse.ResultCollection["MaximumUpdatedTime"].Value != null) {
                        DataItem item = this._DeviceWidget.GetItem(eventArgs.Item.Name);
                        if(item != null) {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["MaximumUpdatedTime"].Value));
                            item.IsHot = false;
                        }
                    } else {
                        this._Log.Error("EventNotificationMediator :: Failed to get Maximum Update Time Value");
                    }
                });
            }
            return;
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs) {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Shows or hides the Failed, Maintenance and Advisory group boxes and the three time
        /// fields together; a group box is changed only when its control is a GroupBoxLayout.
        /// </summary>
        private void EnableorDisableItems(bool condition) {
            if(this._DeviceWidget == null || this._DeviceWidget.Device == null) {
                return;
            }

            string[] controlNames = new string[] { "Failed", "Maintenance", "Advisory" };
            foreach(string controlName in controlNames) {
                var control = _DeviceWidget.GetControl(controlName);
                if(control != null) {
                    var staticTextBlock = control as GroupBoxLayout;
                    if(staticTextBlock != null) {
                        staticTextBlock.Visible = condition;
                    }
                }
            }

            var eventNotificationretryTime = _DeviceWidget.GetControl("EventNotificationretryTime");
            if (eventNotificationretryTime != null) {
                eventNotificationretryTime.Visible = condition;
            }
            var eventDebounceInterval = _DeviceWidget.GetControl("EventDebounceInterval");
            if (eventDebounceInterval != null) {
                eventDebounceInterval.Visible = condition;
            }
            var maximumUpdatedTime = _DeviceWidget.GetControl("MaximumUpdatedTime");
            if (maximumUpdatedTime != null) {
                maximumUpdatedTime.Visible = condition;
            }
        }
        /// <summary>
        /// Runs before items are written: each time item present in the outgoing collection has its
        /// value replaced by the count computed from the widget item, not from the value already in
        /// the collection.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs) {
            base.BeforeWriteItems(source, eventArgs);

            if (_DeviceWidget == null ||
                    _DeviceWidget.Device == null) {
                return;
            }

            if (eventArgs == null || eventArgs.ItemValueCollection == null) {
                _Log.Error("EventNotificationMediator :: BeforeWriteItems : eventArgs is NULl");
                return;
            }

            if (eventArgs.ItemValueCollection.Contains("EventNotificationretryTime")) {
                ItemValue retryTimeItem = eventArgs.ItemValueCollection["EventNotificationretryTime"];
                // For example, 0.5 s in the widget item becomes 0.5 * 32000 = 16000 counts here; a
                // failed conversion stores null.
                retryTimeItem.Value = GetConvertedValue("EventNotificationretryTime");
            }
            if (eventArgs.ItemValueCollection.Contains("EventDebounceInterval")) {
                ItemValue retryTimeItem = eventArgs.ItemValueCollection["EventDebounceInterval"];
                retryTimeItem.Value = GetConvertedValue("EventDebounceInterval");
            }
            if (eventArgs.ItemValueCollection.Contains("MaximumUpdatedTime")) {
                ItemValue retryTimeItem = eventArgs.ItemValueCollection["MaximumUpdatedTime"];
                retryTimeItem.Value = GetConvertedValue("MaximumUpdatedTime");
            }
            // A time with no device count is not written.
            foreach (string name in new[] { "EventNotificationretryTime", "EventDebounceInterval", "MaximumUpdatedTime" }) {
                // This pass has to follow the conversions above, because a null value appears only
                // after GetConvertedValue has failed.
                if (eventArgs.ItemValueCollection.Contains(name) && eventArgs.ItemValueCollection[name].Value == null) {
                    eventArgs.ItemValueCollection.Remove(name);
                }
            }
        }

        /// <summary>
        /// Converts the seconds held in the item to device counts, for example 1.5 s gives 1.5 *
        /// 32000 = 48000. It returns 0 when there is no device, and null when the value is not
        /// numeric, is negative or exceeds uint range, because those cases throw and are logged.
        /// Convert.ToUInt32 rounds to the nearest count, so 0.00001 s gives 0.32, which becomes 0.
        /// </summary>
        public uint? GetConvertedValue(string ItemName) {
            if(this._DeviceWidget == null || this._DeviceWidget.Device == null) {
                return 0;
            }
            try {
                // A missing item leaves dataItem null, so the next line throws and the catch turns
                // that into a null result; a null Value instead converts to 0.0 and gives 0
                // counts.
                DataItem dataItem = _DeviceWidget.GetItem(ItemName);
                double seconds = Convert.ToDouble(dataItem.Value);
                return Convert.ToUInt32(seconds * 32000);
            } catch(Exception ex) {
                _Log.Exception(" Error while executing Event notification's Methods", ex);

            }
            return null;
        }

        /// <summary>
        /// Converts a device count to seconds, the inverse of GetConvertedValue: 48000 * 3.125e-05
        /// gives 1.5. Text that is not a whole number in uint range, such as "1.5" or "-1", fails
        /// TryParse and yields an empty string; a null value throws on ToString and also ends in an
        /// empty string.
        /// </summary>
        private string GetConvertedValueToDisplay(object value) {
            string output = string.Empty;
            try {
                uint number;
                bool success = UInt32.TryParse(value.ToString(), out number);
                if(success) {
                    output = (number * 3.125e-05).ToString();
                }
            } catch(Exception ex) {
                _Log.Exception("EventNotificationMediator :: GetConvertedValueToDisplay: Exception Captured", ex);
            }
            return output;
        }
    }
}
