using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Widget Mediator for Event Notificattion Configuration
    /// </summary>
    internal class EventNotificationMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventNotificationMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public EventNotificationMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Dynamically Show/Hide Alarm info based on the Operation Control value
        /// </summary>
        /// <param name="condition">True to Show Infomation and False to Hide Information</param>
        private void ShoworHideInfo(bool condition)
        {
            if (null == _DeviceWidget || null == _DeviceWidget.Device)
            {
                return;
            }

            // Only controls that are StaticTextBlock instances are toggled; a name that resolves
            // to another control type is skipped.
            string[] lists = new string[] { "SelctAlarttoTriggerInfo", "AdjustTrigger", "AdjustTriggerInterval", "AdjustRetryTime" };
            foreach (string item in lists)
            {
                IControl myControl = _DeviceWidget.GetControl(item);
                if (myControl != null)
                {
                    StaticTextBlock statictextControl = myControl as StaticTextBlock;
                    if (statictextControl != null)
                        statictextControl.Visible = condition;
                }
            }
        }

        /// <summary>
        /// This method called when a device value has changed.
        /// </summary>
        /// <param name="eventArgs">Event arguments that passed with the event. </param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            //Enable/Disable the Items depending Operation Control selection
            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                // Any nonzero control value enables the settings; only zero disables them and
                // hides the info texts.
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    EnableorDisableItems(false);
                    ShoworHideInfo(false);
                }
                else
                {
                    EnableorDisableItems(true);
                    ShoworHideInfo(true);
                }
            }

            // Update the EventDebounceInterval value based on par value set in control
            if (eventArgs.Item.Name == "EventDebounceInterval")
            {
                // The device value is read back rather than taken from the event, so the field
                // shows the device's own count converted to seconds.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("EventDebounceInterval"));
                this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
                {
                    if ((null == this._DeviceWidget) || (null == this._DeviceWidget.Device) || (null == readResponse))
                    {
                        return;
                    }

                    if ((readResponse.ResultCollection != null) && readResponse.ResultCollection.Contains("EventDebounceInterval") && readResponse.ResultCollection["EventDebounceInterval"].Value != null)
                    {
                        // The item is looked up again inside the callback because the widget may
                        // have changed or been closed before the read completes.
                        DataItem myItem = this._DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (myItem != null)
                        {
                            // The device count becomes seconds for display, e.g. a count of 64000
                            // shows as 2.
                            myItem.SetValue(this.GetConvertedValueToDisplay(readResponse.ResultCollection["EventDebounceInterval"].Value));
                            // Clearing IsHot marks the converted value as not user-edited, so it
                            // is not treated as a pending change.
                            myItem.IsHot = false;
                        }
                    }
                    else
                    {
                        // A missing result leaves the displayed value unchanged and is only
                        // logged.
                        this._Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }

            // Update the Event Notification Retry Time value based on par value set in control
            if (eventArgs.Item.Name == "EventNotificationretryTime")
            {
                // Same read-back and conversion as the debounce interval, for the retry time.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("EventNotificationretryTime"));
                this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
                {
                    if ((null == this._DeviceWidget) || (null == this._DeviceWidget.Device) || (null == readResponse))
                    {
                        return;
                    }

                    if ((readResponse.ResultCollection != null) && readResponse.ResultCollection.Contains("EventNotificationretryTime") && readResponse.ResultCollection["EventNotificationretryTime"].Value != null)
                    {
                        DataItem myItem = this._DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (myItem != null)
                        {
                            myItem.SetValue(this.GetConvertedValueToDisplay(readResponse.ResultCollection["EventNotificationretryTime"].Value));
                            myItem.IsHot = false;
                        }
                    }
                    else
                    {
                        this._Log.Error("EventNotificationMediator :: Failed to get Event Notification retry Time Value");
                    }
                });
            }

            // Update the Maximum Update Time Interval value based on par value set in control
            if (eventArgs.Item.Name == "MaximumUpdatedTime")
            {
                // Same read-back and conversion as the debounce interval, for the maximum update
                // time.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("MaximumUpdatedTime"));
                this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
                {
                    if ((null == this._DeviceWidget) || (null == this._DeviceWidget.Device) || (null == readResponse))
                    {
                        return;
                    }

                    if ((readResponse.ResultCollection != null) && readResponse.ResultCollection.Contains("MaximumUpdatedTime") && readResponse.ResultCollection["MaximumUpdatedTime"].Value != null)
                    {
                        DataItem myItem = this._DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (myItem != null)
                        {
                            myItem.SetValue(this.GetConvertedValueToDisplay(readResponse.ResultCollection["MaximumUpdatedTime"].Value));
                            myItem.IsHot = false;
                        }
                    }
                    else
                    {
                        this._Log.Error("EventNotificationMediator :: Failed to get Maximum Update Time Value");
                    }
                });
            }
        }

        /// <summary>
        /// This method called when a user value has changed.
        /// </summary>
        /// <param name="eventArgs">Event arguments that passed with the event. </param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Enable or Disable Alarm items in subscription
        /// </summary>
        /// <param name="condition"> true to Enable and false to Disable</param>
        private void EnableorDisableItems(bool condition)
        {
            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                return;
            }

            // These are alarm-category group boxes; only GroupBoxLayout controls are toggled.
            string[] labels = new string[] { "Failed", "Maintenance", "Advisory" };
            foreach (string label in labels)
            {
                IControl myControl = this._DeviceWidget.GetControl(label);
                if (myControl != null)
                {
                    GroupBoxLayout groupboxControl = myControl as GroupBoxLayout;
                    if (groupboxControl != null)
                        groupboxControl.Visible = condition;
                }
            }

            // The three timing fields are hidden together with the alarm groups when notification
            // is off.
            string[] itemLists = new string[] { "EventDebounceInterval", "EventNotificationretryTime", "MaximumUpdatedTime" };
            foreach (string item in itemLists)
            {
                IControl myControl = this._DeviceWidget.GetControl(item);
                if (myControl != null)
                {
                    myControl.Visible = condition;
                }
            }
        }

        /// <summary>
        /// Converted Diaply Value into original value
        /// Multiple the Value with 32000
        /// </summary>
        /// <param name="source">Object Value</param>
        /// <param name="eventArgs">WriteItem Values</param> 
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                return;
            }

            if (null == eventArgs || null == eventArgs.ItemValueCollection)
            {
                _Log.Error("EventNotificationMediator :: BeforeWriteItems : eventArgs is NULl");
                return;
            }

            // The written value is rebuilt from the widget item, not from the value already in the
            // collection, and is replaced with device counts.
            if ((eventArgs.ItemValueCollection).Contains("EventNotificationretryTime"))
                eventArgs.ItemValueCollection["EventNotificationretryTime"].Value = GetConvertedValue("EventNotificationretryTime");

            if ((eventArgs.ItemValueCollection).Contains("EventDebounceInterval"))
                eventArgs.ItemValueCollection["EventDebounceInterval"].Value = GetConvertedValue("EventDebounceInterval");

            if ((eventArgs.ItemValueCollection).Contains("MaximumUpdatedTime"))
                eventArgs.ItemValueCollection["MaximumUpdatedTime"].Value = GetConvertedValue("MaximumUpdatedTime");

            // A time with no device count is not written.
            foreach (string name in new string[] { "EventNotificationretryTime", "EventDebounceInterval", "MaximumUpdatedTime" })
            {
                if ((eventArgs.ItemValueCollection).Contains(name) && null == eventArgs.ItemValueCollection[name].Value)
                    eventArgs.ItemValueCollection.Remove(name);
            }
        }

        /// <summary>
        /// Get Converted Value based on Item Name
        /// </summary>
        /// <param name="ItemName">Name of the Item</param>
        /// <returns>Converted Value, null when the value has no device count</returns>
        public uint? GetConvertedValue(string ItemName)
        {
            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                return 0;
            }

            try
            {
                double value = Convert.ToDouble(_DeviceWidget.GetItem(ItemName).Value);
                // Negative or very large results are outside the range of uint; the checked cast
                // raises an error for them.
                return checked((uint)(value * 32000));
            }
            catch (Exception ex)
            {
                _Log.Exception(" Error while executing Event notification's Methods", ex);
            }

            return null;
        }


        /// <summary>
        /// Convert the Device value into Display Value
        /// Devive Value / 32000
        /// </summary>
        /// <param name="value">object Device value</param>
        /// <returns>Converted Display Value in string</returns>
        private string GetConvertedValueToDisplay(object value)
        {
            string output = string.Empty;

            try
            {
                uint eventNotify;
                // A null value throws here; the exception is caught and logged, and an empty
                // string is returned.
                if (uint.TryParse(value.ToString(), out eventNotify))
                {
                    // The text uses the current culture's number format.
                    output = (eventNotify * 0.00003125).ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Exception("EventNotificationMediator :: GetConvertedValueToDisplay: Exception Captured", ex);
            }

            return output;
        }
    }
}
