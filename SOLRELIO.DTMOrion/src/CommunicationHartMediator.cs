/*
 * Scales the burst-message update times for three burst slots (names ending Index0 to Index2)
 * between seconds shown in the widget and whole units written to the device, and keeps the
 * widget's enabled items in step with the burst settings. Before a write, BeforeWriteItems
 * multiplies each update time by 32000. When the device reports a new update time,
 * DeviceValueChanged reads it again and GetConvertedValueToDisplay divides it by 32000 for
 * display. A change to a burst control, burst command or trigger mode value runs
 * EnableDisableControls, which calls TriggerOptions, EnableDisableSet1 to EnableDisableSet3 and
 * VariableAssignments in that order, so later calls can override earlier ones. All of this acts
 * through the shared _DeviceWidget, and errors are reported through _Log.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTMOrion
{
	/// <summary>
	/// The CommunicationHartMediator class provides the SOLRELIO Widget data binding to the client
	/// device DTM API. The mediator contains methods that are invoked from SOLRELIO Widget Framework
	/// when specific events occur such as device UI activation and data item interaction. The
	/// mediator is configured to be used with the SOLRELIO.Common.WidgetDefinition derived widget
	/// implementation.
	/// </summary>
	internal class CommunicationHartMediator : WidgetMediatorBase, IWidgetMediator
	{
		/// <summary>
		/// Initialization Constructor for the CommunicationHartMediator.
		/// </summary>
		/// <param name="name">Name of the mediator.</param>
		/// <param name="dataConfiguration">The SOLRELIO Widget Controller.</param>
		/// <param name="widgetDefinition">Reference to the widget data mediation is provided for.</param>
		public CommunicationHartMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
			: base(name, dataConfiguration, widgetDefinition, logger)
		{
			// The logger goes to the base class and is also kept in _Log. The read callbacks,
			// EnableDisableControls and GetConvertedValueToDisplay report errors and exceptions
			// through _Log.
			_Log = logger;
		}

		#region Mediator Methods

		/// <summary>
		/// The BeforeWriteItems implementation is provided so the widget data can be
		/// modified before being written. The widget data modification is defined through
		/// the SOLRELIO Widget Configuration file.
		/// </summary>
		/// <param name="source">SOLRELIO.Client.WriteCommand</param>
		/// <param name="eventArgs">SOLRELIO.Client.WriteItemsEventArgs</param>
		public override void BeforeWriteItems(Object source, WriteItemsEventArgs eventArgs)
		{
			// The base implementation runs first, so the scaling below applies to the values it
			// leaves in the collection.
			base.BeforeWriteItems(source, eventArgs);

			// Each pending item is matched by name. Items that are not one of the six update-time
			// names are written unchanged.
			foreach (ItemValue item in eventArgs.ItemValueCollection)
			{
                // The six names are the update time and the max update time of burst slots 0, 1
                // and 2. In the widget they hold seconds. The device takes them multiplied by
                // 32000, the factor GetConvertedValueToDisplay divides by when reading back.
                if (item.Name == "BurstMessageUpdateTimeIndex0" || item.Name == "BurstMessageUpdateTimeIndex1" || item.Name == "BurstMessageUpdateTimeIndex2" || item.Name == "BurstMessageMaxUpdateTimeIndex0" || item.Name == "BurstMessageMaxUpdateTimeIndex1" || item.Name == "BurstMessageMaxUpdateTimeIndex2")
				{
                    Int32 intValue;
                    Double doubleValue = Convert.ToDouble(item.Value) * 1000d * 32d;//(2^5)
                    // The product is rounded to the nearest whole unit and parsed back through its
                    // string form, so it is written only if that text is a valid Int32. A value
                    // above Int32.MaxValue (about 67108 s at this scale) fails to parse, and in
                    // that case the item keeps its original seconds value.
                    var succeded = int.TryParse(Math.Round(doubleValue).ToString(), out intValue);
                    // On success the item's Value is replaced by an Int32 count, so 2.5 s is sent
                    // as 80000 and not as the seconds figure.
                    if (succeded)
                        item.Value = intValue;
				}
			}
		}

		/// <summary>
		/// The AfterReadItems method provides the consuming application a method interface so operations
		/// can be performed after a set of data items that are contained in the device are read. The return
		/// values are provided through the eventArgs parameter.
		/// The SOLRELIO.DeviceUI assembly provides a base implementation.
		/// </summary>
		/// <param name="source">SOLRELIO.Client.WriteCommand</param>
		/// <param name="eventArgs">SOLRELIO.Client.ResultValueItemsEventArgs</param>
		public override void AfterReadItems(Object source, ResultValueItemsEventArgs eventArgs)
		{
			// Reads are left entirely to the base. The scaled update-time values are turned back
			// into seconds for display in DeviceValueChanged, not here.
			base.AfterReadItems(source, eventArgs);
		}

		/// <summary>
		/// The DeviceValueChanged provides notification that a data item's device value changed. The eventArgs
		/// provides the SOLRELIO.Data.ReadonlyDataItem. Note: SOLRELIO.Data.ReadonlyDataItem is only a read-only representation
		/// of the SOLRELIO.Data.DataItem . This method provides the appropriate data mediation for the mediator's associated
		/// SOLRELIO.UI.Widget.
		/// </summary>
		/// <param name="sender">SOLRELIO.Data.ReadonlyDataItem</param>
		/// <param name="eventArgs">SOLRELIO.Client.ResultValueItemsEventArgs</param>
		public override void DeviceValueChanged(Object sender, DataItemEventArgs eventArgs)
		{
			// The base mediation runs before any of the handling below.
			base.DeviceValueChanged(sender, eventArgs);
            // HartUniversalMode is in this list but not in the one in UserValueChanged. A change
            // to it from the device side re-evaluates the enabled items, while a change the user
            // makes to it does not.
            if (eventArgs.Item.Name == "BurstControlIndex0" || eventArgs.Item.Name == "BurstControlIndex1" || eventArgs.Item.Name == "BurstControlIndex2" || eventArgs.Item.Name == "BurstCommandIndex0" || eventArgs.Item.Name == "BurstCommandIndex1" || eventArgs.Item.Name == "BurstCommandIndex2" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex0" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex1" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex2" || eventArgs.Item.Name == "HartUniversalMode")
            {
                // The whole enable state for all three slots is recomputed, not just the slot
                // whose value changed.
                EnableDisableControls();
            }
            // The six branches below are exclusive and differ only in the item name. Each one
            // reads back only the update-time item that changed, converts the raw device units to
            // seconds and puts the result into the widget's item.
            if (eventArgs.Item.Name == "BurstMessageUpdateTimeIndex0")
            {
                // A one-item collection keeps the read limited to the value that changed.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("BurstMessageUpdateTimeIndex0"));

                // ReadAsync returns before the response arrives and the delegate runs later. The
                // delegate captures eventArgs, so the item name it uses is the one from this
                // notification.
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                {
                    // By the time the response arrives the widget or its device may no longer be
                    // set. In that case, or with no response at all, the callback does nothing and
                    // no error is logged.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    // All three checks must pass: a result collection, an entry for this name, and
                    // a non-null value. A null Value here would otherwise make
                    // GetConvertedValueToDisplay fail on ToString.
                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageUpdateTimeIndex0") && readResponse.ResultCollection["BurstMessageUpdateTimeIndex0"].Value != null)
                    {
                        // The item is looked up again from the widget by the notification's name,
                        // which in this branch is the same name that was read.
                        DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (item != null)
                        {
                            // Example: a device value of 80000 is shown as 80000 / 32 / 1000 =
                            // "2.500". A value that does not parse as a float sets an empty
                            // string.
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageUpdateTimeIndex0"].Value));
                            // IsHot is set to false only after the converted value is in place.
                            item.IsHot = false;
                        }
                    }
                    else
                    {
                        // On this path only a log entry is made. The item keeps whatever value it
                        // had before the read.
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }
            else if (eventArgs.Item.Name == "BurstMessageUpdateTimeIndex1")
            {
                // Same read, convert and set sequence as the Index0 branch, applied to the update
                // time of slot 1.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("BurstMessageUpdateTimeIndex1"));

                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageUpdateTimeIndex1") && readResponse.ResultCollection["BurstMessageUpdateTimeIndex1"].Value != null)
                    {
                        DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (item != null)
                        {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageUpdateTimeIndex1"].Value));
                            item.IsHot = false;
                        }
                    }
                    else
                    {
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }
            else if (eventArgs.Item.Name == "BurstMessageUpdateTimeIndex2")
            {
                // Same sequence for the update time of slot 2.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("BurstMessageUpdateTimeIndex2"));

                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageUpdateTimeIndex2") && readResponse.ResultCollection["BurstMessageUpdateTimeIndex2"].Value != null)
                    {
                        DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (item != null)
                        {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageUpdateTimeIndex2"].Value));
                            item.IsHot = false;
                        }
                    }
                    else
                    {
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }
            else if (eventArgs.Item.Name == "BurstMessageMaxUpdateTimeIndex0")
            {
                // Same sequence for the max update time of slot 0. For example, a raw value of
                // 16000 is shown as "0.500".
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("BurstMessageMaxUpdateTimeIndex0"));

                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageMaxUpdateTimeIndex0") && readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex0"].Value != null)
                    {
                        DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (item != null)
                        {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex0"].Value));
                            item.IsHot = false;
                        }
                    }
                    else
                    {
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }
            else if (eventArgs.Item.Name == "BurstMessageMaxUpdateTimeIndex1")
            {
                // Same sequence for the max update time of slot 1.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("BurstMessageMaxUpdateTimeIndex1"));

                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageMaxUpdateTimeIndex1") && readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex1"].Value != null)
                    {
                        DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (item != null)
                        {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex1"].Value));
                            item.IsHot = false;
                        }
                    }
                    else
                    {
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }
            else if (eventArgs.Item.Name == "BurstMessageMaxUpdateTimeIndex2")
            {
                // Same sequence for the max update time of slot 2.
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("BurstMessageMaxUpdateTimeIndex2"));

                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemCollection, delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageMaxUpdateTimeIndex2") && readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex2"].Value != null)
                    {
                        DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                        if (item != null)
                        {
                            item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex2"].Value));
                            item.IsHot = false;
                        }
                    }
                    else
                    {
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }
                });
            }
		}

		/// <summary>
		/// The UserValueChanged method provides notification so the mediator can modify the data for
		/// the SOLRELIO Widget. The eventArgs contains a SOLRELIO.Data.ReadonlyDataItem which is intended to be
		/// modified by the mediator.
		/// </summary>
		/// <param name="sender">SOLRELIO.Data.ReadonlyDataItem</param>
		/// <param name="eventArgs">SOLRELIO.Client.DataItemEventArgs</param>
		public override void UserValueChanged(Object sender, DataItemEventArgs eventArgs)
		{
			// The base mediation runs first, then the enable state is recomputed for the burst
			// fields.
			base.UserValueChanged(sender, eventArgs);
            // Same names as in DeviceValueChanged except HartUniversalMode. The user's changes to
            // update times need no read-back here, because BeforeWriteItems scales them on write.
            if (eventArgs.Item.Name == "BurstControlIndex0" || eventArgs.Item.Name == "BurstControlIndex1" || eventArgs.Item.Name == "BurstControlIndex2" || eventArgs.Item.Name == "BurstCommandIndex0" || eventArgs.Item.Name == "BurstCommandIndex1" || eventArgs.Item.Name == "BurstCommandIndex2" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex0" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex1" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex2")
            {
                // This uses the widget's current values, so the user's new choice is already part
                // of the evaluation.
                EnableDisableControls();
            }
		}

        /// <summary>
        /// Recomputes which burst and variable items are enabled. The later per-slot methods set
        /// the burst-message variable and trigger items of their own slot again, so their result is
        /// the one that stays for those items. VariableAssignments only ever enables items, so it
        /// can add to the earlier steps but never undo an enable.
        /// </summary>
        public void EnableDisableControls()
        {
            // All five steps share one try block. An exception in any of them skips the steps
            // after it and leaves the items partly updated.
            try
            {
                #region EnableDisableControls

                //code snippet for Burst Mode Changes

                TriggerOptions();

                // EnableDisableSet1 runs after TriggerOptions and, with the same null guard, sets
                // every slot-0 variable and trigger item again. For those items its outcome
                // replaces the one TriggerOptions set.
                EnableDisableSet1();

                EnableDisableSet2();

                EnableDisableSet3();

                // This step runs last and only enables items, so the variable-code items enabled
                // by TriggerOptions stay enabled.
                VariableAssignments();

                #endregion
            }
            catch (Exception ex)
            {
                // Convert.ToInt16 on a value it cannot convert or that is out of Int16 range is
                // one way to get here. The exception is logged and not passed on.
                _Log.Exception("Exception captured while performing burst mode operation", ex);
            }
        }

        /// <summary>
        /// Decides the enabled state of slot 0 from its burst control, burst command and trigger
        /// mode values. The whole set is enabled first and then narrowed by the command. Example:
        /// control 1, command 33 and trigger mode 0 leave variables 0 to 3 enabled and variables 4
        /// to 7 disabled, with trigger mode and update time enabled and max update time and trigger
        /// value disabled.
        /// </summary>
        public void EnableDisableSet1()
        {
            // Without a widget and device there are no items to change, so the method returns
            // without touching anything.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            var burstCommand = _DeviceWidget.GetItem("BurstCommandIndex0");
            var triggerMode = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex0");
            var burstControl = _DeviceWidget.GetItem("BurstControlIndex0");

            // Only a control value of exactly 1 turns the slot on. A missing item, a null value or
            // any other number takes the else branch, which disables everything in the slot.
            if ((burstControl != null && burstControl.Value != null && System.Convert.ToInt16(burstControl.Value) == 1))
            {
                // Everything is enabled before the command checks below. If the command item or
                // its value is missing, the slot therefore stays fully enabled.
                _DeviceWidget.EnableItem("BurstCommandIndex0");
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" });
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageTriggerModeIndex0", "BurstMessageTriggerValueIndex0", "BurstMessageUpdateTimeIndex0", "BurstMessageMaxUpdateTimeIndex0" });
                if (burstCommand != null && burstCommand.Value != null)
                {
                    // Command 9 keeps all eight variable items enabled.
                    if (System.Convert.ToInt16(burstCommand.Value) == 9)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" });
                    }
                    else if (System.Convert.ToInt16(burstCommand.Value) == 33)
                    {
                        // Command 33 allows only the first four variable items.
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0" });
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" });
                    }
                    else
                    {
                        // Any other command disables all eight variable items.
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" });
                    }
                    // This is a separate check, not part of the chain above, so the trigger items
                    // are decided independently of the variable items.
                    if (System.Convert.ToInt16(burstCommand.Value) == 48)
                    {
                        // Command 48 disables all four trigger and update-time items, whatever the
                        // trigger mode is.
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageTriggerModeIndex0", "BurstMessageUpdateTimeIndex0", "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0" });
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageTriggerModeIndex0", "BurstMessageUpdateTimeIndex0" });
                        // A trigger mode of 0 disables max update time and trigger value. A
                        // missing or null trigger mode counts as non-zero and leaves both enabled.
                        if (triggerMode != null && triggerMode.Value != null && System.Convert.ToInt16(triggerMode.Value) == 0)
                        {
                            _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0" });
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0" });
                        }
                    }
                }
            }
            else
            {
                // Slot 0 is off: the command, all variables and all trigger and update-time items
                // are disabled.
                _DeviceWidget.DisableItem("BurstCommandIndex0");
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" });
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageTriggerModeIndex0", "BurstMessageTriggerValueIndex0", "BurstMessageUpdateTimeIndex0", "BurstMessageMaxUpdateTimeIndex0" });

            }
        }

        /// <summary>
        /// Applies the same rules as EnableDisableSet1 to slot 1, using BurstControlIndex1,
        /// BurstCommandIndex1 and BurstMessageTriggerModeIndex1 and the items ending in Index1.
        /// </summary>
        public void EnableDisableSet2()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            var burstCommand = _DeviceWidget.GetItem("BurstCommandIndex1");
            var triggerMode = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex1");
            var burstControl = _DeviceWidget.GetItem("BurstControlIndex1");
            // As with slot 0, only a control value of 1 enables the slot. Any other value, or no
            // value, disables it.
            if (burstControl != null && burstControl.Value != null && System.Convert.ToInt16(burstControl.Value) == 1)
            {
                _DeviceWidget.EnableItem("BurstCommandIndex1");
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1" });
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageTriggerModeIndex1", "BurstMessageTriggerValueIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1" });
                if (burstCommand != null && burstCommand.Value != null)
                {
                    // The command thresholds are the same as for slot 0: 9 allows all eight
                    // variables, 33 allows four, and anything else allows none.
                    if (System.Convert.ToInt16(burstCommand.Value) == 9)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1" });
                    }
                    else if (System.Convert.ToInt16(burstCommand.Value) == 33)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1" });
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1" });
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1" });
                    }
                    // Command 48 turns off every trigger and update-time item of slot 1.
                    if (System.Convert.ToInt16(burstCommand.Value) == 48)
                    {
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageTriggerModeIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1" });
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageTriggerModeIndex1", "BurstMessageUpdateTimeIndex1" });
                        // Trigger mode 0 disables max update time and trigger value for slot 1
                        // only.
                        if (triggerMode != null && triggerMode.Value != null && System.Convert.ToInt16(triggerMode.Value) == 0)
                        {
                            _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1" });
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1" });
                        }
                    }
                }
            }
            else
            {
                // Slot 1 off: its command, variables and trigger items are disabled.
                _DeviceWidget.DisableItem("BurstCommandIndex1");
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1" });
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageTriggerModeIndex1", "BurstMessageTriggerValueIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1" });
            }
        }

        /// <summary>
        /// Applies the same rules as EnableDisableSet1 to slot 2, using the items ending in Index2.
        /// </summary>
        public void EnableDisableSet3()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            var burstCommand = _DeviceWidget.GetItem("BurstCommandIndex2");
            var triggerMode = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex2");
            var burstControl = _DeviceWidget.GetItem("BurstControlIndex2");
            // Only a control value of 1 enables slot 2.
            if (burstControl != null && burstControl.Value != null && System.Convert.ToInt16(burstControl.Value) == 1)
            {
                _DeviceWidget.EnableItem("BurstCommandIndex2");
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2" });
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageTriggerModeIndex2", "BurstMessageTriggerValueIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2" });
                if (burstCommand != null && burstCommand.Value != null)
                {
                    if (System.Convert.ToInt16(burstCommand.Value) == 9)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2" });
                    }
                    else if (System.Convert.ToInt16(burstCommand.Value) == 33)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2" });
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2" });
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2" });
                    }
                    // Command 48 turns off every trigger and update-time item of slot 2.
                    if (System.Convert.ToInt16(burstCommand.Value) == 48)
                    {
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageTriggerModeIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2" });
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageTriggerModeIndex2", "BurstMessageUpdateTimeIndex2" });
                        // Trigger mode 0 disables max update time and trigger value for slot 2.
                        if (triggerMode != null && triggerMode.Value != null && System.Convert.ToInt16(triggerMode.Value) == 0)
                        {
                            _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2" });
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, new string[] { "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2" });
                        }
                    }
                }
            }
            else
            {
                // Slot 2 off: its command, variables and trigger items are disabled.
                _DeviceWidget.DisableItem("BurstCommandIndex2");
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2" });
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageTriggerModeIndex2", "BurstMessageTriggerValueIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2" });
            }
        }

        /// <summary>
        /// Enables the five variable-code items when any slot's burst control is 1, or when
        /// HartUniversalMode is "5". It never disables anything, so when neither holds these items
        /// keep the state the earlier steps left.
        /// </summary>
        public void VariableAssignments()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            var burstCommand0 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var burstCommand1 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var burstCommand2 = _DeviceWidget.GetItem("BurstCommandIndex2");
            var burstControl0 = _DeviceWidget.GetItem("BurstControlIndex0");
            var burstControl1 = _DeviceWidget.GetItem("BurstControlIndex1");
            var burstControl2 = _DeviceWidget.GetItem("BurstControlIndex2");

            // A single slot with control 1 is enough. A missing or null control counts as off.
            if ((burstControl0 != null && burstControl0.Value != null && System.Convert.ToInt16(burstControl0.Value) == 1) || (burstControl1 != null && burstControl1.Value != null && System.Convert.ToInt16(burstControl1.Value) == 1) || (burstControl2 != null && burstControl2.Value != null && System.Convert.ToInt16(burstControl2.Value) == 1))
            {
                // The five items are enabled here without any condition on the commands. The
                // command checks below can only enable the same items again.
                _DeviceWidget.EnableItem("PrimaryMAOVariableCode");
                _DeviceWidget.EnableItem("SecondaryVariableCodeHART");
                _DeviceWidget.EnableItem("FreqPulseOutputVariableCode");
                _DeviceWidget.EnableItem("QuaternaryVariableCodeHART");
                _DeviceWidget.EnableItem("TertiaryMAOSource");

                // The command checks run only when all three burst command values are present.
                if (burstCommand0 != null && burstCommand0.Value != null && burstCommand1 != null && burstCommand1.Value != null && burstCommand2 != null && burstCommand2.Value != null)
                {
                    var cmd = System.Convert.ToInt16(burstCommand0.Value);
                    var cmd1 = System.Convert.ToInt16(burstCommand1.Value);
                    var cmd2 = System.Convert.ToInt16(burstCommand2.Value);

                    // Command 3 in any slot enables the same five items.
                    if (cmd == 3 || cmd1 == 3 || cmd2 == 3)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART" });
                    }
                    else if (_DeviceWidget.GetItem("HartUniversalMode") != null && _DeviceWidget.GetItem("HartUniversalMode").Value != null && _DeviceWidget.GetItem("HartUniversalMode").Value.ToString() == "5")
                    {
                        // HartUniversalMode is compared as text, so its value must print exactly
                        // as "5". A value that prints as "5.0" does not match.
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "PrimaryMAOVariableCode", "TertiaryMAOSource", "SecondaryVariableCodeHART", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART" });
                    }
                }
            }
            else
            {
                // With no slot turned on, only a HartUniversalMode value of "5" enables the five
                // items.
                if (_DeviceWidget.GetItem("HartUniversalMode") != null && _DeviceWidget.GetItem("HartUniversalMode").Value != null && _DeviceWidget.GetItem("HartUniversalMode").Value.ToString() == "5")
                {

                    _DeviceWidget.EnableItem("PrimaryMAOVariableCode");
                    _DeviceWidget.EnableItem("SecondaryVariableCodeHART");
                    _DeviceWidget.EnableItem("FreqPulseOutputVariableCode");
                    _DeviceWidget.EnableItem("QuaternaryVariableCodeHART");
                    _DeviceWidget.EnableItem("TertiaryMAOSource");
                }
            }
        }

        /// <summary>
        /// Enables the variable-code items and the UpdateRateGroupTable control for the first slot
        /// whose command is 1, 2 or 48, and disables that slot's eight variable items. It then sets
        /// max update time and trigger value for each slot from its trigger mode. The per-slot
        /// methods that run afterwards set those burst items again.
        /// </summary>
        public void TriggerOptions()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;

            var burstCommand0 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var burstCommand1 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var burstCommand2 = _DeviceWidget.GetItem("BurstCommandIndex2");
            var lowerTable = _DeviceWidget.GetControl("LowerTable");
            // The control is looked up by name and is only ever enabled here.
            var updateRateGroupTable = _DeviceWidget.GetControl("UpdateRateGroupTable");
            var triggerMode0 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex0");
            var triggerMode1 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex1");
            var triggerMode2 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex2");

            // Nothing happens unless all three burst command values are present.
            if ((burstCommand0 != null && burstCommand0.Value != null && burstCommand1 != null && burstCommand1.Value != null && burstCommand2 != null && burstCommand2.Value != null))
            {
                // The checks form an else-if chain, so only the first matching slot is handled.
                // Example: commands 9, 1 and 48 act on slot 1 only.
                if (System.Convert.ToInt16(burstCommand0.Value) == 1 || System.Convert.ToInt16(burstCommand0.Value) == 2 || System.Convert.ToInt16(burstCommand0.Value) == 48)
                {
                    _DeviceWidget.EnableOrDisableItems(true, new string[] { "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART" });
                    _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0" });
                    _DeviceWidget.EnableControl(updateRateGroupTable);
                }
                else if (System.Convert.ToInt16(burstCommand1.Value) == 1 || System.Convert.ToInt16(burstCommand1.Value) == 2 || System.Convert.ToInt16(burstCommand1.Value) == 48)
                {
                    // Reached only when slot 0's command is not 1, 2 or 48.
                    _DeviceWidget.EnableOrDisableItems(true, new string[] { "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART" });
                    _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1" });
                    _DeviceWidget.EnableControl(updateRateGroupTable);
                }
                else if (System.Convert.ToInt16(burstCommand2.Value) == 1 || System.Convert.ToInt16(burstCommand2.Value) == 2 || System.Convert.ToInt16(burstCommand2.Value) == 48)
                {
                    // Reached only when neither slot 0 nor slot 1 matched.
                    _DeviceWidget.EnableOrDisableItems(true, new string[] { "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART" });
                    _DeviceWidget.EnableOrDisableItems(false, new string[] { "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2" });
                    _DeviceWidget.EnableControl(updateRateGroupTable);
                }

                // The trigger-mode checks run for every slot, whatever happened in the command
                // chain. A missing or null trigger mode enables both items.
                if (triggerMode0 != null && triggerMode0.Value != null && System.Convert.ToInt16(triggerMode0.Value) == 0)
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex0");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex0");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex0");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex0");
                }

                // Same rule for slot 1.
                if (triggerMode1 != null && triggerMode1.Value != null && System.Convert.ToInt16(triggerMode1.Value) == 0)
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex1");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex1");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex1");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex1");
                }

                // Same rule for slot 2.
                if (triggerMode2 != null && triggerMode2.Value != null && System.Convert.ToInt16(triggerMode2.Value) == 0)
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex2");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex2");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex2");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex2");
                }
            }
        }

        /// <summary>
        /// Turns a raw device update-time count into seconds as text with three decimals. It is the
        /// inverse of the scaling in BeforeWriteItems.
        /// </summary>
        private string GetConvertedValueToDisplay(Object value)
        {
            // The empty string is what the caller receives when the value does not parse as a
            // float.
            string itemValue = string.Empty;
            try
            {
                float convertedValue;
                // The parse uses the current culture. Text the parse rejects falls through and
                // returns an empty string, with no log entry.
                if (float.TryParse(value.ToString(), out convertedValue))
                {
                    // Dividing by 32 and then by 1000 undoes the multiplication by 32000. Example:
                    // 80000 gives 2.5.
                    convertedValue = convertedValue / 32f * 1f / 1000f;
                    // The format rounds to three decimals, so 16001 gives 0.50003 and is shown as
                    // "0.500".
                    itemValue = string.Format("{0:0.000}", convertedValue);
                }
                return itemValue;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the value's own text is then used as the display
                // value.
                _Log.Exception("CommunicationHartMediator :: GetConvertedValueToDisplay: Exception Captured", ex);
                itemValue = value.ToString();
            }
            return itemValue;
        }

		
        #endregion
	}
}
