using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Mediator for the event notification page. It shows or hides the event settings according to
    /// HART7EventNotifyControl, and it converts the three event timing items between device counts
    /// and seconds in both directions.
    /// </summary>
    internal class EventNotificationMediator : WidgetMediatorBase
    {
        public EventNotificationMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// ShoworHideInfo
        /// </summary>
        /// <param name="condition"></param>
        private void ShoworHideInfo(bool condition)
        {
            if (_DeviceWidget == null|| _DeviceWidget.Device == null)
            {
                _Log.Error("EventNotificationMediator :: ShoworHideInfo : verification value is NULL");
                return;
            }

            //Checks if the controls are not NULL and Hides them
            string[] infocontrols = { "SelctAlarttoTriggerInfo","AdjustTrigger",  "AdjustTriggerInterval", "AdjustRetryTime" };
            foreach (string val in infocontrols)
            {
                IControl control = _DeviceWidget.GetControl(val);
                if (control != null)
                {
                    StaticTextBlock textBlock = control as StaticTextBlock;
                    if (textBlock != null)
                    {
                        textBlock.Visible = condition;
                    }
                }
            }
        }

        /// <summary>
        /// Device Value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            //Checks if the HART7EventNotifyControl ReadOnly value is TRUE or FALSE. If it is true Display everything.
            // Otherwise hide all the sub Options.
            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                // A value of 0 turns notification off: the trigger groups, the timing fields and
                // the info texts are all hidden. Any non-zero value shows them. Convert.ToInt16
                // throws if the value is not numeric.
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

            //Checks if the EventDebounceInterval ReadOnlyItem value exist in the ReadResponse and it is not NULL
            //if it is not Null. Get the itemValue convert it for display and Store in Device Widget
            if (eventArgs.Item.Name == "EventDebounceInterval")
            {
                // The changed value is read back from the device so the display can be filled with
                // the converted seconds. The lambda runs later and may run after the widget has
                // gone, which is why the widget is checked again inside it.
                ItemCollection it = new ItemCollection();
                it.Add(new Item("EventDebounceInterval"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, it, (ReadResponse readResponse) =>
                    {
                        if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        {
                            return;
                        }
                        else
                        {
                            if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("EventDebounceInterval") && readResponse.ResultCollection["EventDebounceInterval"].Value != null)
                            {
                                DataItem devicedataItem = _DeviceWidget.GetItem(eventArgs.Item.Name);
                                if (devicedataItem != null)
                                {
                                    devicedataItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["EventDebounceInterval"].Value));
                                    // Clearing IsHot after SetValue keeps the converted display
                                    // value from being treated as a pending user edit.
                                    devicedataItem.IsHot = false;
                                }
                            }
                            else
                            {
                                _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                            }
                        }
                    });
            }


            //Checks if the EventNotificationretryTime ReadOnlyItem value exist in the ReadResponse and it is not NULL
            //if it is not Null. Get the itemValue convert it for display and Store in Device Widget
            if (eventArgs.Item.Name == "EventNotificationretryTime")
            {
                ItemCollection it = new ItemCollection();
                it.Add(new Item("EventNotificationretryTime"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, it, (ReadResponse readResponse) =>
                    {
                        if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        {
                            return;
                        }
                        else
                        {
                            if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("EventNotificationretryTime") && readResponse.ResultCollection["EventNotificationretryTime"].Value != null)
                            {
                                DataItem devicedataItem = _DeviceWidget.GetItem(eventArgs.Item.Name);
                                if (devicedataItem != null)
                                {
                                    devicedataItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["EventNotificationretryTime"].Value));
                                    devicedataItem.IsHot = false;
                                }
                            }
                            else
                            {
                                _Log.Error("EventNotificationMediator :: Failed to get Event Notification retry Time Value");
                            }
                        }
                    });
            }


            //Checks if the MaximumUpdatedTime ReadOnlyItem value exist in the ReadResponse and it is not NULL
            //if it is not Null. Get the itemValue convert it for display and Store in Device Widget
            if (eventArgs.Item.Name == "MaximumUpdatedTime")
            {
                ItemCollection it = new ItemCollection();
                it.Add(new Item("MaximumUpdatedTime"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, it, (ReadResponse readResponse) =>
                    {
                        if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        {
                            return;
                        }
                        else
                        {
                            if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("MaximumUpdatedTime") && readResponse.ResultCollection["MaximumUpdatedTime"].Value != null)
                            {
                                DataItem devicedataItem = _DeviceWidget.GetItem(eventArgs.Item.Name);
                                if (devicedataItem != null)
                                {
                                    devicedataItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["MaximumUpdatedTime"].Value));
                                    devicedataItem.IsHot = false;
                                }
                            }
                            else
                            {
                                _Log.Error("EventNotificationMediator :: Failed to get Maximum Update Time Value");
                            }
                        }
                    });
            }
        }


        /// <summary>
        /// User Value Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            //Checks if the HART7EventNotifyControl ReadOnly value is TRUE or FALSE. If it is true Display everything.
            // Otherwise hide all the sub Options.
            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                // This follows the same rule as in DeviceValueChanged, so the user's choice is
                // reflected before anything is written.
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    EnableorDisableItems(false);
                    //used to Hide or Show Label infomation
                    ShoworHideInfo(false);

                }
                else
                {
                    EnableorDisableItems(true);
                    //used to Hide or Show Label infomation
                    ShoworHideInfo(true);
                }
            }
        }


        /// <summary>
        /// Get Converted Value To Display
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetConvertedValueToDisplay(object value)
        {
            string result = string.Empty;
            try
            {
                UInt32 uintvalue;
                // A value that does not parse as UInt32 (negative, fractional or non-numeric)
                // leaves the result as an empty string rather than throwing. A null value throws
                // on ToString, and the catch logs it.
                if (UInt32.TryParse(value.ToString(), out uintvalue))
                {
                    // Device counts are 1/32000 s, so 0.00003125 turns counts into seconds for
                    // display. For example, 64000 counts shows as "2". This must stay the exact
                    // inverse of the factor 32000 in GetConvertedValue.
                    result = (uintvalue * 0.00003125).ToString();
                }
            }
            catch (Exception e)
            {
                _Log.Exception("EventNotificationMediator :: GetConvertedValueToDisplay: Exception Captured", e);
            }
            return result;
        }

        /// <summary>
        /// Enable or disable Items
        /// </summary>
        /// <param name="condition"></param>
        private void EnableorDisableItems(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("EventNotificationMediator :: EnableorDisableItems : verification value is NULL");
                return;
            }

            //Checks if the controls are not NULL and shows or Hides them
            string[] alertGroupControls = {"Failed", "MaintenanceReuired",   "FunctionCheck", "OutOfSpec"};
            foreach (string val in alertGroupControls)
            {
                IControl control = _DeviceWidget.GetControl(val);
                if (control != null)
                {
                    GroupBoxLayout groupBoxLayout = control as GroupBoxLayout;
                    if (groupBoxLayout != null)
                    {
                        groupBoxLayout.Visible = condition;
                    }
                }
            }

            string[] Timecontrols = { "EventDebounceInterval", "EventNotificationretryTime", "MaximumUpdatedTime" };
            foreach (string val in Timecontrols)
            {
                IControl control = _DeviceWidget.GetControl(val);
                if (control != null)
                {
                    control.Visible = condition;
                }
            }
        }

        /// <summary>
        /// Write Items
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // Returning early here leaves the values in seconds, and they would then be written
            // as-is.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("EventNotificationMediator :: BeforeWriteItems : verification value is NULL");
                return;
            }

            if (eventArgs == null || eventArgs.ItemValueCollection == null)
            {
                _Log.Error("EventNotificationMediator :: BeforeWriteItems : verification value is NULL");
                return;
            }

            //to Coverted the Value and store it on DD Value variable 

            if (eventArgs.ItemValueCollection.Contains("EventNotificationretryTime"))
            {
                // The item holds seconds entered by the user, but the device expects counts. The
                // value is replaced just before the write, so the display value never reaches the
                // device.
                eventArgs.ItemValueCollection["EventNotificationretryTime"].Value = GetConvertedValue("EventNotificationretryTime");
            }
            if (eventArgs.ItemValueCollection.Contains("EventDebounceInterval"))
            {
                eventArgs.ItemValueCollection["EventDebounceInterval"].Value = GetConvertedValue("EventDebounceInterval");
            }
            if (eventArgs.ItemValueCollection.Contains("MaximumUpdatedTime"))
            {
                eventArgs.ItemValueCollection["MaximumUpdatedTime"].Value = GetConvertedValue("MaximumUpdatedTime");
            }
            // A time with no device count is not written.
            foreach (string name in new[] { "EventNotificationretryTime", "EventDebounceInterval", "MaximumUpdatedTime" })
            {
                if (eventArgs.ItemValueCollection.Contains(name) && eventArgs.ItemValueCollection[name].Value == null)
                {
                    eventArgs.ItemValueCollection.Remove(name);
                }
            }
        }

        /// <summary>
        /// member value conversion
        /// Method to get the Value and Return the Converted Value to HART DD 
        /// </summary>
        /// <param name="ItemName"></param>
        /// <returns></returns>
        public uint? GetConvertedValue(string ItemName)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return 0;
            }
            else
            {
                try
                {
                    // This reverses the display conversion: seconds times 32000 gives device
                    // counts, so 2.5 s becomes 80000. The cast truncates any fraction toward zero.
                    // A missing item, a non-numeric text or a time out of the count's range
                    // (negative or too large) lands in the catch, and the method then returns null.
                    return checked((UInt32)(Convert.ToDouble(_DeviceWidget.GetItem(ItemName).Value) * 32000));
                }
                catch (Exception)
                {
                    _Log.Error(" Error while executing Event notification's Methods");
                }
            }
            return null;
        }
    }
}
