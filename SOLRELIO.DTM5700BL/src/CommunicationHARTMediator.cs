using System;
using System.Linq;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Display;
using SOLRELIO.DeviceUI.Mediators;             
namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Every override here calls the WidgetMediatorBase handler first and only then adds its own
    /// handling.
    /// </summary>
    internal class CommunicationHartMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Burst command code that, in the per-set methods, leaves all eight BurstMessageVariable
        /// items of that set enabled; TriggerOptions also counts it among the commands that enable
        /// UpdateRateGroupTable.
        /// </summary>
        private const int BurstCommandNine = 9;
        /// <summary>
        /// Burst command code that leaves only variables 0 to 3 of a set enabled and disables 4 to
        /// 7; like 9, it is also in the TriggerOptions set.
        /// </summary>
        private const int BurstCommandThirtyThree = 33;

        public CommunicationHartMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)            
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Keeps the logger for this class's own error, debug and exception messages; the same
            // logger also goes to the base constructor.
            _Log = logger;
        }

        /// <summary>
        /// Runs before values are written and rewrites the six update-time items in place, so the
        /// device receives the scaled integer rather than the value entered in the widget.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            foreach (ItemValue item in eventArgs.ItemValueCollection)
            {
                // Only the three update-time and three max-update-time items are scaled; every
                // other item in the collection is written unchanged.
                if (item.Name == "BurstMessageUpdateTimeIndex0" || item.Name=="BurstMessageUpdateTimeIndex1" || 
                    item.Name == "BurstMessageUpdateTimeIndex2"  || item.Name == "BurstMessageMaxUpdateTimeIndex0" ||
                    item.Name == "BurstMessageMaxUpdateTimeIndex1" || item.Name == "BurstMessageMaxUpdateTimeIndex2")
                {
                    int value;
                    // Scales by 1000 * 32 = 32000 and keeps the result only if its string parses
                    // as an int: 0.5 becomes 16000 and is stored, but 0.00001 becomes 0.32, whose
                    // string does not parse, so the item keeps its original value. A product
                    // outside the int range also fails to parse and is left as it was.
                    if (Int32.TryParse((Convert.ToDouble(item.Value) * 1000 * 32).ToString(), out value))
                    {
                        // Replaces the value with an int; GetConvertedValueToDisplay applies the
                        // inverse division when the value is read back.
                        item.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// After any read, re-evaluates the EventNotificationOperation control when the response
        /// includes one of the three burst control items, since that control depends only on those
        /// three values.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Matches by item name in the response; a read of other items leaves the control's
            // state as it was.
            if (eventArgs.Response.ResultCollection.Contains("BurstControlIndex0") || eventArgs.Response.ResultCollection.Contains("BurstControlIndex1") || eventArgs.Response.ResultCollection.Contains("BurstControlIndex2"))
            {
                EnableDisableSet4();
            }
        }
        
        /// <summary>
        /// Handles values arriving from the device in two independent steps: first it refreshes
        /// enable states, then, for the six update-time items, it reads that item again and shows
        /// it in display form.
        /// </summary>
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Unlike UserValueChanged, this list also includes HartUniversalMode, which
            // VariableAssignments reads, and it also runs EnableDisableSet4.
            if (eventArgs.Item.Name == "BurstControlIndex0" || eventArgs.Item.Name == "BurstControlIndex1" ||
                eventArgs.Item.Name == "BurstControlIndex2" || eventArgs.Item.Name == "BurstCommandIndex0" || 
                eventArgs.Item.Name == "BurstCommandIndex1" || eventArgs.Item.Name == "BurstCommandIndex2" || 
                eventArgs.Item.Name == "BurstMessageTriggerModeIndex0" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex1" || 
                eventArgs.Item.Name == "BurstMessageTriggerModeIndex2" || eventArgs.Item.Name=="HartUniversalMode")
            {
                // The two calls touch different targets, so their order does not change the
                // result: EnableDisableControls sets item states and EnableDisableSet4 sets only
                // the EventNotificationOperation control.
                EnableDisableControls();
                EnableDisableSet4();
            }

            // This else-if chain runs whether or not the enable step above ran; each branch
            // differs only in the item name it reads back.
            if (eventArgs.Item.Name == "BurstMessageUpdateTimeIndex0")
            {
                // Builds a one-item read request for the same item that changed.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("BurstMessageUpdateTimeIndex0"));
                // The read is asynchronous, so the callback can run after the widget has lost its
                // device; the lambda captures eventArgs and uses its item name to find the control
                // item.
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items, readResponse =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        //If there is no longer any device attached to the widget, we don't need to process
                        // this callback.
                        return;
                    }

                    // Only a response that holds the item with a non-null value is converted; a
                    // missing collection, missing item or null value is logged as an error
                    // instead.
                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageUpdateTimeIndex0") &&
                        readResponse.ResultCollection["BurstMessageUpdateTimeIndex0"].Value != null)
                    {
                        // Looks up by eventArgs.Item.Name, which equals the name read in this
                        // branch.
                        var controlItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if (controlItem != null)
                        {
                            // Shows the raw device value divided by 32000 with three decimals,
                            // e.g. 16000 shows as "0.500"; a value that does not parse as a float
                            // shows as an empty string.
                            controlItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageUpdateTimeIndex0"].Value));
                            // Clears IsHot once the displayed value has been set from the device.
                            controlItem.IsHot = false;
                        }
                    }
                    else
                    {
                        // A failed read leaves the displayed value and its IsHot flag unchanged.
                        _Log.Error("EventNotificationMediator :: Failed to get Event Debounce Interval Value");
                    }


                });

            }
            else if (eventArgs.Item.Name == "BurstMessageUpdateTimeIndex1")
            {
                // Same read-back as the branch above, for BurstMessageUpdateTimeIndex1.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("BurstMessageUpdateTimeIndex1"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items, readResponse =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        //If there is no longer any device attached to the widget, we don't need to process
                        // this callback.
                        return;
                    }

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageUpdateTimeIndex1") &&
                        readResponse.ResultCollection["BurstMessageUpdateTimeIndex1"].Value != null)
                    {
                        // Again the changed item's name, here BurstMessageUpdateTimeIndex1.
                        var controlItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if (controlItem != null)
                        {
                            // Same 32000 scale and three-decimal format as for index 0.
                            controlItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageUpdateTimeIndex1"].Value));
                            controlItem.IsHot = false;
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
                // Same read-back for BurstMessageUpdateTimeIndex2.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("BurstMessageUpdateTimeIndex2"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items, readResponse =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        //If there is no longer any device attached to the widget, we don't need to process
                        // this callback.
                        return;
                    }

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageUpdateTimeIndex2") &&
                        readResponse.ResultCollection["BurstMessageUpdateTimeIndex2"].Value != null)
                    {
                        var controlItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if (controlItem != null)
                        {
                            // Same conversion as the other update-time branches.
                            controlItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageUpdateTimeIndex2"].Value));
                            controlItem.IsHot = false;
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
                // Read-back for the max-update-time items; they use the same 32000 scale as the
                // update-time items.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("BurstMessageMaxUpdateTimeIndex0"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items, readResponse =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        //If there is no longer any device attached to the widget, we don't need to process
                        // this callback.
                        return;
                    }

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageMaxUpdateTimeIndex0") &&
                        readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex0"].Value != null)
                    {
                        var controlItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if (controlItem != null)
                        {
                            // Example: a raw 32000 shows as "1.000".
                            controlItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex0"].Value));
                            controlItem.IsHot = false;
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
                // Same read-back for BurstMessageMaxUpdateTimeIndex1.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("BurstMessageMaxUpdateTimeIndex1"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items, readResponse =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        //If there is no longer any device attached to the widget, we don't need to process
                        // this callback.
                        return;
                    }

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageMaxUpdateTimeIndex1") &&
                        readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex1"].Value != null)
                    {
                        var controlItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if (controlItem != null)
                        {
                            controlItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex1"].Value));
                            controlItem.IsHot = false;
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
                // Same read-back for BurstMessageMaxUpdateTimeIndex2, the last branch of the
                // chain; any other item name does nothing here.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("BurstMessageMaxUpdateTimeIndex2"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, items, readResponse =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        //If there is no longer any device attached to the widget, we don't need to process
                        // this callback.
                        return;
                    }

                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("BurstMessageMaxUpdateTimeIndex2") &&
                        readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex2"].Value != null)
                    {
                        var controlItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if (controlItem != null)
                        {
                            controlItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["BurstMessageMaxUpdateTimeIndex2"].Value));
                            controlItem.IsHot = false;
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
        /// Turns a raw device value back into display text: parses it as a float, divides by 32 and
        /// then by 1000, and formats with exactly three decimals. Example: 16000 / 32 = 500, / 1000
        /// = 0.5, giving "0.500"; 100 gives 0.003125, shown as "0.003". Callers pass only values
        /// they have already checked for null.
        /// </summary>
        private string GetConvertedValueToDisplay(object value)
        {
            string returnValue = string.Empty;
            try
            {
                float floatValue;
                // If parsing fails, returnValue stays empty and the empty string is returned.
                if (float.TryParse(value.ToString(), out floatValue))
                {
                    // Division is done in float, left to right; the multiplication by 1 does not
                    // change the value.
                    floatValue = floatValue / 32 * 1 / 1000;
                    // The custom format "0.000" always gives three decimals and at least one digit
                    // before the point.
                    returnValue = string.Format("{0:0.000}", floatValue);
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                _Log.Exception("CommunicationHartMediator :: GetConvertedValueToDisplay: Exception Captured", ex);
                // On an exception, the raw value's own string is returned instead of the scaled
                // text.
                returnValue = value.ToString();
            }
            return returnValue;
            
        }

        /// <summary>
        /// Handles edits made by the user in the widget; it recalculates item enable states for the
        /// three sets but, unlike DeviceValueChanged, does not rerun EnableDisableSet4 and ignores
        /// HartUniversalMode.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);            
            if (eventArgs.Item.Name == "BurstControlIndex0" || eventArgs.Item.Name == "BurstControlIndex1" ||
               eventArgs.Item.Name == "BurstControlIndex2" || eventArgs.Item.Name == "BurstCommandIndex0" ||
               eventArgs.Item.Name == "BurstCommandIndex1" || eventArgs.Item.Name == "BurstCommandIndex2" ||
               eventArgs.Item.Name == "BurstMessageTriggerModeIndex0" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex1" ||
               eventArgs.Item.Name == "BurstMessageTriggerModeIndex2")
            {
                EnableDisableControls();
            }
        }

        /// <summary>
        /// Applies all item enable rules in a fixed order; later calls overwrite states set by
        /// earlier ones on shared items. Example: with set 0 at BurstModes.other and command 33,
        /// TriggerOptions disables BurstMessageVariable0Index0 to 7Index0, then EnableDisableSet1
        /// enables all eight and disables 4 to 7, leaving 0 to 3 enabled.
        /// </summary>
        public void EnableDisableControls()
        {            
            // TriggerOptions goes first so that the per-set methods decide the final state of each
            // set's variables and trigger fields.
            TriggerOptions();
            EnableDisableSet1();
            EnableDisableSet2();
            EnableDisableSet3();             
            // VariableAssignments goes last; it only enables the five variable code items, and
            // none of the earlier calls disables them.
            VariableAssignments();

        }

        /// <summary>
        /// Sets enable states for set 0 from BurstControlIndex0, BurstCommandIndex0 and
        /// BurstMessageTriggerModeIndex0. When the control is BurstModes.other it first enables
        /// every set-0 field and then narrows by command; any other control value, or a missing
        /// one, disables the command and all twelve dependent set-0 items.
        /// </summary>
        public void EnableDisableSet1()
        {
            // Returns before any lookup when no device is attached, leaving current states as they
            // are.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationHartMediator :: EnableDisableSet1 : verification value is NULL");
                return;
            }
            var burstCommand0 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var burstMessageTriggerMode0 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex0");
            var burstControl0 = _DeviceWidget.GetItem("BurstControlIndex0");
            // Convert.ToInt16 on the stored value lets the comparison work whether the value is
            // held as a number or a numeric string.
            if (burstControl0 != null && burstControl0.Value != null && Convert.ToInt16(burstControl0.Value) == ((int)BurstModes.other))
            {
                _DeviceWidget.EnableItem("BurstCommandIndex0");

                // Broad enable first; the command checks below then disable what the command does
                // not use.
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0",
                    "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex0", "BurstMessageTriggerValueIndex0", "BurstMessageUpdateTimeIndex0", "BurstMessageMaxUpdateTimeIndex0");
                // If the command value is missing, the broad enable above stands and only a debug
                // message is logged.
                if (burstCommand0 != null && burstCommand0.Value != null)
                {
                    // Command 9: all eight variables stay enabled.
                    if (Convert.ToInt16(burstCommand0.Value) == BurstCommandNine)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0",
                        "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                    }
                    else if (Convert.ToInt16(burstCommand0.Value) == BurstCommandThirtyThree)
                    {
                        // Command 33: variables 0 to 3 enabled, 4 to 7 disabled.
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0");
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                    }
                    else
                    {
                        // Any other command: none of the eight variables is editable.
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0",
                        "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                    }

                    // Independent of the variable rule above: command fortyEight disables all four
                    // timing and trigger items, even those the broad enable turned on.
                    if (Convert.ToInt16(burstCommand0.Value) == ((int)SetBurstCommandIndex.fortyEight))
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageUpdateTimeIndex0", "BurstMessageTriggerModeIndex0", "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0");                        
                    }
                    else
                    {
                        // Otherwise update time is always enabled, and max update time and trigger
                        // value follow the trigger mode.
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageUpdateTimeIndex0");
                        // Continuous mode disables max update time and trigger value; any other
                        // mode, or a missing trigger mode, enables them.
                        if (burstMessageTriggerMode0 != null && burstMessageTriggerMode0.Value != null && Convert.ToInt16(burstMessageTriggerMode0.Value) == ((int)BurstTriggerModes.Continuous))
                        {
                            _DeviceWidget.EnableOrDisableItems(false, "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0");
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0");
                        }
                    }


                }
                else
                {
                    _Log.Debug("CommunicationHartMediator :: EnableDisableSet1 : Failed to get BurstCommandIndex0 value ");
                }

            }
            else
            {
                // Control not at other: the command and all its dependent fields are disabled,
                // whatever their values.
                _DeviceWidget.DisableItem("BurstCommandIndex0");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0",
                    "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex0", "BurstMessageTriggerValueIndex0", "BurstMessageUpdateTimeIndex0", "BurstMessageMaxUpdateTimeIndex0");
            }


        }

        /// <summary>
        /// Same rules as EnableDisableSet1 for set 1, except that a missing BurstCommandIndex1
        /// value is not logged.
        /// </summary>
        public void EnableDisableSet2()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationHartMediator :: EnableDisableSet2 : verification value is NULL");
                return;
            }
            var burstCommand1 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var burstMessageTriggerMode1 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex1");

            var burstControl1 = _DeviceWidget.GetItem("BurstControlIndex1");

            // Only BurstModes.other opens the set for editing; any other or missing control value
            // goes to the disabling branch.
            if (burstControl1 != null && burstControl1.Value != null && Convert.ToInt16(burstControl1.Value) == ((int)BurstModes.other))
            {
                _DeviceWidget.EnableItem("BurstCommandIndex1");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1",
                    "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex1", "BurstMessageTriggerValueIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1");
                // As for set 0, a missing command leaves the broad enable in place.
                if (burstCommand1 != null && burstCommand1.Value != null)
                {
                    if (Convert.ToInt16(burstCommand1.Value) == BurstCommandNine)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1",
                        "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                    }
                    else if (Convert.ToInt16(burstCommand1.Value) == BurstCommandThirtyThree)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1");
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1",
                        "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                    }

                    // Command fortyEight overrides the broad enable of the four timing and trigger
                    // items.
                    if (Convert.ToInt16(burstCommand1.Value) == ((int)SetBurstCommandIndex.fortyEight))
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageUpdateTimeIndex1", "BurstMessageTriggerModeIndex1", "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageUpdateTimeIndex1");
                        // Continuous mode turns off max update time and trigger value for set 1.
                        if (burstMessageTriggerMode1 != null && burstMessageTriggerMode1.Value != null && Convert.ToInt16(burstMessageTriggerMode1.Value) == ((int)BurstTriggerModes.Continuous))
                        {
                            _DeviceWidget.EnableOrDisableItems(false, "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1");
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1");
                        }
                    }


                }

            }
            else
            {
                // Disables the command and all twelve dependent set-1 items.
                _DeviceWidget.DisableItem("BurstCommandIndex1");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1",
                    "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex1", "BurstMessageTriggerValueIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1");
            }
        }

        /// <summary>
        /// Same rules for set 2, also without a log when the command value is missing.
        /// </summary>
        public void EnableDisableSet3()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationHartMediator :: EnableDisableSet3 : verification value is NULL");
                return;
            }
            var burstCommand2 = _DeviceWidget.GetItem("BurstCommandIndex2");
            var burstMessageTriggerMode2 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex2");
            var burstControl2 = _DeviceWidget.GetItem("BurstControlIndex2");

            // Only BurstModes.other opens set 2 for editing.
            if (burstControl2 != null && burstControl2.Value != null && Convert.ToInt16(burstControl2.Value) == ((int)BurstModes.other))
            {
                _DeviceWidget.EnableItem("BurstCommandIndex2");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2",
                    "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex2", "BurstMessageTriggerValueIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2");
                if (burstCommand2 != null && burstCommand2.Value != null)
                {
                    if (Convert.ToInt16(burstCommand2.Value) == BurstCommandNine)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2",
                        "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                    }
                    else if (Convert.ToInt16(burstCommand2.Value) == BurstCommandThirtyThree)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2");
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2",
                        "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                    }

                    // Command fortyEight disables the four set-2 timing and trigger items.
                    if (Convert.ToInt16(burstCommand2.Value) == ((int)SetBurstCommandIndex.fortyEight))
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageUpdateTimeIndex2", "BurstMessageTriggerModeIndex2", "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageUpdateTimeIndex2");
                        // Continuous mode turns off max update time and trigger value for set 2.
                        if (burstMessageTriggerMode2 != null && burstMessageTriggerMode2.Value != null && Convert.ToInt16(burstMessageTriggerMode2.Value) == ((int)BurstTriggerModes.Continuous))
                        {
                            _DeviceWidget.EnableOrDisableItems(false, "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2");
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2");
                        }
                    }


                }

            }
            else
            {
                // Disables the command and all twelve dependent set-2 items.
                _DeviceWidget.DisableItem("BurstCommandIndex2");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2",
                    "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex2", "BurstMessageTriggerValueIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2");
            }
        }

        /// <summary>
        /// Enables the EventNotificationOperation control when at least one of the three burst
        /// control items equals BurstModes.other and disables it otherwise.
        /// </summary>
        public void EnableDisableSet4()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationHartMediator :: EnableDisableSet4 : verification value is NULL");
                return;
            }
            var burstControl0 = _DeviceWidget.GetItem("BurstControlIndex0");
            var burstControl1 = _DeviceWidget.GetItem("BurstControlIndex1");
            var burstControl2 = _DeviceWidget.GetItem("BurstControlIndex2");

            // The control is looked up once and passed to EnableControl or DisableControl.
            var controlInstance = _DeviceWidget.GetControl("EventNotificationOperation");
            // Convert.ToInt16 turns a null Value into 0, which is then compared like any other
            // number.
            if ((Convert.ToInt16(burstControl0.Value) == ((int)BurstModes.other)) || (Convert.ToInt16(burstControl1.Value) == ((int)BurstModes.other)) || (Convert.ToInt16(burstControl2.Value) == ((int)BurstModes.other)))
            {
                _DeviceWidget.EnableControl(controlInstance);
            }
            else
            {
                _DeviceWidget.DisableControl(controlInstance);
            }
        }

        /// <summary>
        /// Decides whether the five variable code items (PrimaryMAOVariableCode,
        /// SecondaryVariableCodeHART, TertiaryMAOSource, FreqPulseOutputVariableCode,
        /// QuaternaryVariableCodeHART) are enabled. It only ever enables them: when any set is at
        /// BurstModes.other, or when HartUniversalMode equals UniversalMode.fiveMode; in every
        /// other case their current state is left unchanged.
        /// </summary>
        public void VariableAssignments()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationHartMediator :: VariableAssignments : verification value is NULL");
                return;
            }
            var burstControl0 = _DeviceWidget.GetItem("BurstControlIndex0");
            var burstControl1 = _DeviceWidget.GetItem("BurstControlIndex1");
            var burstControl2 = _DeviceWidget.GetItem("BurstControlIndex2");
            var burstCommand0 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var burstCommand1 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var burstCommand2 = _DeviceWidget.GetItem("BurstCommandIndex2");


            // Each set is checked for a null item and value before conversion, so a missing set
            // simply does not count.
            if ((burstControl0 != null && burstControl0.Value != null && Convert.ToInt16(burstControl0.Value) == ((int)BurstModes.other)) ||
                (burstControl1 != null && burstControl1.Value != null && Convert.ToInt16(burstControl1.Value) == ((int)BurstModes.other)) ||
                 (burstControl2 != null && burstControl2.Value != null && Convert.ToInt16(burstControl2.Value) == ((int)BurstModes.other)))
            {
                // Enabled unconditionally in this branch, so the command checks below cannot
                // change the outcome.
                _DeviceWidget.EnableItem("PrimaryMAOVariableCode");
                _DeviceWidget.EnableItem("SecondaryVariableCodeHART");
                _DeviceWidget.EnableItem("FreqPulseOutputVariableCode");     
                _DeviceWidget.EnableItem("QuaternaryVariableCodeHART"); 
                _DeviceWidget.EnableItem("TertiaryMAOSource");              
                // All three command values must be present; otherwise the further checks are
                // skipped.
                if (burstCommand0 != null && burstCommand0.Value != null && burstCommand1 != null && burstCommand1.Value != null && burstCommand2 != null && burstCommand2.Value != null)
                {
                    var command0 = Convert.ToInt16(burstCommand0.Value);
                    var command1 = Convert.ToInt16(burstCommand1.Value);
                    var command2 = Convert.ToInt16(burstCommand2.Value);
                    // Any set using command three enables the five items again.
                    if ((command0 == ((int)SetBurstCommandIndex.three)) ||
                    (command1 == ((int)SetBurstCommandIndex.three)) ||
                    (command2 == ((int)SetBurstCommandIndex.three)))
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART");                       
                    }
                    else
                    {
                        var hartUniversalMode = _DeviceWidget.GetItem("HartUniversalMode");
                        // Compared as strings: the stored value's ToString must equal the enum's
                        // integer value written in digits, so a stored int or a string of the same
                        // digits both match.
                        if (hartUniversalMode != null && hartUniversalMode.Value != null && hartUniversalMode.Value.ToString() == ((int)UniversalMode.fiveMode).ToString())
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "PrimaryMAOVariableCode", "TertiaryMAOSource", "SecondaryVariableCodeHART", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART");                            
                        }
                    }
                }
            }
            else
            {
                // No set at other: only universal fiveMode enables the five items; otherwise
                // nothing is changed here.
                var hartUniversalMode = _DeviceWidget.GetItem("HartUniversalMode");
                if (hartUniversalMode != null && hartUniversalMode.Value != null && hartUniversalMode.Value.ToString() == ((int)UniversalMode.fiveMode).ToString())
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
        /// Chooses, from the three burst commands, whether UpdateRateGroupTable is enabled, and
        /// sets the trigger-dependent fields of all three sets. The commands one, two, three, 9, 33
        /// and fortyEight count as matching; sets are tested in order 0, 1, 2 and only the first
        /// matching set has its eight BurstMessageVariable items disabled.
        /// </summary>
        public void TriggerOptions()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CommunicationHartMediator :: TriggerOptions : verification value is NULL");
                return;
            }
            var burstCommand0 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var burstCommand1 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var burstCommand2 = _DeviceWidget.GetItem("BurstCommandIndex2");

            var lowerTableControl = _DeviceWidget.GetControl("LowerTable");
            var updateRateGroupTableControl = _DeviceWidget.GetControl("UpdateRateGroupTable");

            var burstMessageTriggerMode0 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex0");
            var burstMessageTriggerMode1 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex1");
            var burstMessageTriggerMode2 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex2");

            // All three command values must be present; if any is missing the method changes
            // nothing, including the trigger-mode part below.
            if (burstCommand0 != null && burstCommand0.Value != null && burstCommand1 != null && burstCommand1.Value != null && burstCommand2 != null && burstCommand2.Value != null)
            {
                // Example: command0 = 33 matches here, so set 0's variables are disabled and sets
                // 1 and 2 are not examined even if they also match.
                if ((Convert.ToInt16(burstCommand0.Value) == ((int)SetBurstCommandIndex.one) || Convert.ToInt16(burstCommand0.Value) == ((int)SetBurstCommandIndex.two) ||
                    Convert.ToInt16(burstCommand0.Value) == ((int)SetBurstCommandIndex.three) || Convert.ToInt16(burstCommand0.Value) == BurstCommandThirtyThree ||
                    Convert.ToInt16(burstCommand0.Value) == BurstCommandNine ||
                    Convert.ToInt16(burstCommand0.Value) == ((int)SetBurstCommandIndex.fortyEight)))
                {
                    // The five variable code items are enabled in every branch of this chain.
                    _DeviceWidget.EnableOrDisableItems(true, "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART");                    
                    _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0",
                        "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0",
                         "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                    // Any matching set enables the update rate table.
                    _DeviceWidget.EnableControl(updateRateGroupTableControl);
                }
                else if ((Convert.ToInt16(burstCommand1.Value) == ((int)SetBurstCommandIndex.one) || Convert.ToInt16(burstCommand1.Value) == ((int)SetBurstCommandIndex.two) ||
                Convert.ToInt16(burstCommand1.Value) == ((int)SetBurstCommandIndex.fortyEight) || Convert.ToInt16(burstCommand1.Value) == ((int)SetBurstCommandIndex.three) ||
                Convert.ToInt16(burstCommand1.Value) == BurstCommandThirtyThree ||
                Convert.ToInt16(burstCommand1.Value) == BurstCommandNine))
                {
                    // Reached only when set 0 does not match.
                    _DeviceWidget.EnableOrDisableItems(true, "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART");                    
                    _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1",
                        "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1",
                         "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                    _DeviceWidget.EnableControl(updateRateGroupTableControl);
                }
                else if ((Convert.ToInt16(burstCommand2.Value) == ((int)SetBurstCommandIndex.one) || Convert.ToInt16(burstCommand2.Value) == ((int)SetBurstCommandIndex.two) ||
                Convert.ToInt16(burstCommand2.Value) == ((int)SetBurstCommandIndex.fortyEight) || Convert.ToInt16(burstCommand2.Value) == ((int)SetBurstCommandIndex.three) ||
                Convert.ToInt16(burstCommand2.Value) == BurstCommandThirtyThree ||
                Convert.ToInt16(burstCommand2.Value) == BurstCommandNine))
                {
                    // Reached only when neither set 0 nor set 1 matches.
                    _DeviceWidget.EnableOrDisableItems(true, "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART");                    
                    _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2",
                        "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2",
                         "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                    _DeviceWidget.EnableControl(updateRateGroupTableControl);
                }
                else
                {
                    // No set matches: the table is disabled and no set's variables are touched.
                    _DeviceWidget.EnableOrDisableItems(true, "PrimaryMAOVariableCode", "SecondaryVariableCodeHART", "TertiaryMAOSource", "FreqPulseOutputVariableCode", "QuaternaryVariableCodeHART");                    
                    _DeviceWidget.DisableControl(updateRateGroupTableControl);
                }


                // Same trigger-mode rule as in the per-set methods, applied to all three sets
                // regardless of burst control; when run through EnableDisableControls, the per-set
                // methods run afterwards and overwrite these two items for every set.
                if (burstMessageTriggerMode0 != null && burstMessageTriggerMode0.Value != null && Convert.ToInt16(burstMessageTriggerMode0.Value) == ((int)BurstTriggerModes.Continuous))
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex0");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex0");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex0");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex0");
                }
                // Set 1: continuous disables, any other or missing mode enables.
                if (burstMessageTriggerMode1 != null && burstMessageTriggerMode1.Value != null && Convert.ToInt16(burstMessageTriggerMode1.Value) == ((int)BurstTriggerModes.Continuous))
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex1");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex1");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex1");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex1");
                }
                // Set 2: continuous disables, any other or missing mode enables.
                if (burstMessageTriggerMode2 != null && burstMessageTriggerMode2.Value != null && Convert.ToInt16(burstMessageTriggerMode2.Value) == ((int)BurstTriggerModes.Continuous))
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
        /// After a write that included one of the burst control items, re-evaluates the
        /// EventNotificationOperation control so it matches the new burst control values.
        /// </summary>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            // Matches by name in the item result collection; writes of other items leave the
            // control as it was.
            if (eventArgs.ItemResultCollection.Contains("BurstControlIndex0") || eventArgs.ItemResultCollection.Contains("BurstControlIndex1") || eventArgs.ItemResultCollection.Contains("BurstControlIndex2"))
            {
                EnableDisableSet4();
            }
        }
        
    }
}
