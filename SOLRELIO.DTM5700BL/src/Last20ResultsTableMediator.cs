/*
 * Fills a 20-row results table on the device widget from subscription callbacks that carry the
 * instrument's datalog slots. The first useful callback supplies the slot of the latest run; a
 * blocking read of that slot's run number then fixes the starting display row. Each later callback
 * copies one source slot into one display row and then advances the shared counters, so rows
 * depend on callback order and count. For a state-at-abort value of 16 with no abort code, an
 * index write and a stiffness read run asynchronously before that row is set. Time stamps are
 * turned from Unix seconds into a DateTime.
 */
using System;
using System.Linq;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700BL
{
	/// <summary>
	/// Copies the instrument's datalog slots (suffix Bit0..Bit19) into display rows (suffix
	/// BitX0..BitX19), one slot per subscription callback. Once the last run number is known, each
	/// callback is treated as the next slot in sequence, so the result depends on the order and
	/// count of callbacks.
	/// </summary>
	internal class Last20ResultsTableMediator : WidgetMediatorBase, IWidgetMediator
	{
        /// <summary>
        /// Zero until the start-up read succeeds, so a zero value both keeps the start-up branch
        /// open and, in the other branch, makes every callback return early.
        /// </summary>
        private int LastRunNumber;
        /// <summary>
        /// Slot of the latest run as reported by the device; wrapped to 0..19 as it advances.
        /// </summary>
        private int LastRunNumberIndex;
        /// <summary>
        /// Source slot number used to build the Bit key names; unlike the other counters it is
        /// never wrapped, so it also counts how many slots have been handled.
        /// </summary>
        private int lastIndex = 0;
        /// <summary>
        /// Display row written next; wrapped to 0..19.
        /// </summary>
        private int currentIndex = 0;

        public Last20ResultsTableMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
		{
			_Log = logger;
		}

		/// <summary>
		/// Until the last run number is known, a callback's LastMVRunIndexNumber sets the starting
		/// row; after that each callback fills one row from its slot and advances the indexes.
		/// </summary>
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			// The cast below throws InvalidCastException if the event arguments are of another
			// type.
			base.AfterSubscribe(sender, eventArgs);

			ItemValueResultCollection responses = ((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection;

			if(responses == null || responses.Count == 0)
			{
				return;
			}

			// Runs again on later callbacks as long as LastRunNumber stays 0, for instance when
			// the read below fails or returns 0.
			if(LastRunNumber == 0 && responses.Contains("LastMVRunIndexNumber") && responses["LastMVRunIndexNumber"].Value != null)
			{
                LastRunNumberIndex = Convert.ToInt32(responses["LastMVRunIndexNumber"].Value);
                DiagnosticInfoCollection diagnostics = null;
                ItemCollection items =new ItemCollection();
                string ItemStr = "FCFVDatalog_RunNumber_Bit" + LastRunNumberIndex;
                items.Add(new Item { Name = ItemStr });
                // Blocking read of the run number stored in the latest slot; the diagnostics are
                // not examined.
                ItemValueResultCollection icol = base.Device.ReadSync(new OperationContext { Priority = OperationPriority.High }, items, out diagnostics);

                if (icol != null && icol.Contains(ItemStr))
                {
                    LastRunNumber = Convert.ToInt32(icol[ItemStr].Value);
                }
                // With 20 or fewer runs the slots are copied in order from row 0.
                if (LastRunNumber <= 20)
                {
                    LastRunNumberIndex = 0;
                    currentIndex = 0;
                }
                else
                {
                    // With more than 20 runs the start row mirrors the slot, e.g. slot 5 gives row
                    // 14.
                    currentIndex = 19 - LastRunNumberIndex;
                }
			}
			else
			{
                // Stops once every recorded run has been shown, e.g. with 7 runs slots 0..6 fill
                // rows 0..6 and the eighth callback returns without writing or advancing.
                if (LastRunNumber <= 20 && lastIndex >= LastRunNumber)
                    return;

                // Each field is copied only when its key is present with a non-null value, so a
                // missing field leaves that row's earlier value in place.
                string key = string.Format("{0}{1}", "FCFVDatalog_RunNumber_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    setValue("FCFVDatalog_RunNumber_BitX" + currentIndex.ToString(), responses[key]);
                }

                key = string.Format("{0}{1}", "FCFVDatalog_LPONormalizedData_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    setValue("FCFVDatalog_LPONormalizedData_BitX" + currentIndex.ToString(), responses[key]);
                }

                key = string.Format("{0}{1}", "FCFVDatalog_RPONormalizedData_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    setValue("FCFVDatalog_RPONormalizedData_BitX" + currentIndex.ToString(), responses[key]);
                }

                key = string.Format("{0}{1}", "FCFVDatalog_AbortCode_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    setValue("FCFVDatalog_AbortCode_BitX" + currentIndex.ToString(), responses[key]);
                }

                bool isAbortDataDatalog = false;

                // The abort flag is taken from the display row just written, so when the abort
                // code was missing from this callback the value left in that row from before
                // decides it; a missing item or null value counts as no abort.
                var abortCodeItem = _DeviceWidget.GetItem("FCFVDatalog_AbortCode_BitX" + currentIndex.ToString());
                if (abortCodeItem != null && abortCodeItem.Value != null)
                {
                    if (Convert.ToInt16(abortCodeItem.Value) == 0)
                    {
                        isAbortDataDatalog = false;
                    }
                    else
                    {
                        isAbortDataDatalog = true;
                    }
                }
                key = string.Format("{0}{1}", "FCFVDatalog_StateAtAbort_Bit", lastIndex.ToString());

                if (responses.Contains(key) && responses[key].Value != null)
                {
                    // Resultvalue is the response object itself; the branches below may overwrite
                    // its Value before it is copied.
                    ItemValueResult Resultvalue = responses[key];
                    if (!isAbortDataDatalog)
                    {
                        if (Convert.ToInt32(Resultvalue.Value) == 16)
                        {
                            // Overspeed Condition
                            // Reset Index and Pointer back 
                            // The async callbacks below use the row captured here.
                            int stateRow = currentIndex;
                            ItemValueCollection staleRequestitems = new ItemValueCollection();
                            // The source slot number is written to the index register first; the
                            // stiffness flags are read only after that write reports a good
                            // status.
                            staleRequestitems.Add(new ItemValue("FCFVDatalog_Index_Modbus", lastIndex));
                            _DeviceWidget.AsyncIO.WriteAsync(new SOLRELIO.Common.OperationContext { Priority = OperationPriority.High }, staleRequestitems,
                            delegate(WriteResponse writeResponse)
                            {
                                if (_DeviceWidget != null && writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                                {
                                    ItemCollection items = new ItemCollection();
                                    items.Add(new Item { Name = "FCFVDatalog_StiffnessOutOfLimitsLPO" });
                                    items.Add(new Item { Name = "FCFVDatalog_StiffnessOutOfLimitsRPO" });

                                    _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { Priority = OperationPriority.High, SessionID = _DeviceWidget.SessionID },
                                    items, delegate(ReadResponse readResponsse)
                                    {
                                        if (readResponsse != null && readResponsse.ResultCollection != null)
                                        {
                                            if (readResponsse.ResultCollection.Contains("FCFVDatalog_StiffnessOutOfLimitsLPO")
                                                && readResponsse.ResultCollection.Contains("FCFVDatalog_StiffnessOutOfLimitsRPO"))
                                            {
                                                if (readResponsse.ResultCollection["FCFVDatalog_StiffnessOutOfLimitsLPO"].Value != null
                                                    && readResponsse.ResultCollection["FCFVDatalog_StiffnessOutOfLimitsRPO"].Value != null)
                                                {
                                                    Int16 LeftOutOfLimits = Convert.ToInt16(readResponsse.ResultCollection["FCFVDatalog_StiffnessOutOfLimitsLPO"].Value);
                                                    Int16 RightOutOfLimits = Convert.ToInt16(readResponsse.ResultCollection["FCFVDatalog_StiffnessOutOfLimitsRPO"].Value);

                                                    // Either side flagged out of limits replaces the
                                                    // state with 0; otherwise the state value passes
                                                    // through unchanged.
                                                    if (LeftOutOfLimits + RightOutOfLimits > 0)
                                                    {
                                                        Resultvalue.Value = 0; // Stiffnessout of limits     
                                                    }

                                                    setValue("FCFVDatalog_StateAtAbort_BitX" + stateRow.ToString(), Resultvalue);
                                                    return;
                                                }
                                                else
                                                    setValue("FCFVDatalog_StateAtAbort_BitX" + stateRow.ToString(), Resultvalue); //Overspeed Condition
                                            }
                                            else
                                                setValue("FCFVDatalog_StateAtAbort_BitX" + stateRow.ToString(), Resultvalue); // Overspeed Condition
                                        }
                                        else
                                            setValue("FCFVDatalog_StateAtAbort_BitX" + stateRow.ToString(), Resultvalue); //Overspeed Condition
                                    });
                                }
                                else
                                    setValue("FCFVDatalog_StateAtAbort_BitX" + stateRow.ToString(), Resultvalue); //Overspeed Condition
                            });
                        }
                        else
                        {
                            // Normal condition
                            setValue("FCFVDatalog_StateAtAbort_BitX" + currentIndex.ToString(), Resultvalue);
                        }
                    }
                    else
                    {
                        //abort case
                        Resultvalue.Value = 1;
                        // Any non-zero abort code forces the shown state to 1 regardless of the
                        // value the device reported.
                        setValue("FCFVDatalog_StateAtAbort_BitX" + currentIndex.ToString(), Resultvalue);
                    }
                }

                key = string.Format("{0}{1}", "FCFVDatalog_TimeInitiated_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    // While lastIndex is 0..19 the key checked just above is one of these names,
                    // so this test passes and the value is treated as Unix seconds; the raw copy
                    // below is reached only for larger slot numbers.
                    if(responses.Contains("FCFVDatalog_TimeInitiated_Bit0") || responses.Contains("FCFVDatalog_TimeInitiated_Bit1") || responses.Contains("FCFVDatalog_TimeInitiated_Bit2") || responses.Contains("FCFVDatalog_TimeInitiated_Bit3") || responses.Contains("FCFVDatalog_TimeInitiated_Bit4")
                    || responses.Contains("FCFVDatalog_TimeInitiated_Bit5") || responses.Contains("FCFVDatalog_TimeInitiated_Bit6") || responses.Contains("FCFVDatalog_TimeInitiated_Bit7") || responses.Contains("FCFVDatalog_TimeInitiated_Bit8") || responses.Contains("FCFVDatalog_TimeInitiated_Bit9")
                    || responses.Contains("FCFVDatalog_TimeInitiated_Bit10") || responses.Contains("FCFVDatalog_TimeInitiated_Bit11") || responses.Contains("FCFVDatalog_TimeInitiated_Bit12") || responses.Contains("FCFVDatalog_TimeInitiated_Bit13") || responses.Contains("FCFVDatalog_TimeInitiated_Bit14")
                    || responses.Contains("FCFVDatalog_TimeInitiated_Bit15") || responses.Contains("FCFVDatalog_TimeInitiated_Bit16") || responses.Contains("FCFVDatalog_TimeInitiated_Bit17") || responses.Contains("FCFVDatalog_TimeInitiated_Bit18") || responses.Contains("FCFVDatalog_TimeInitiated_Bit19"))
                    { 
                        
                        long unixTime;
                        // A value that fails to parse leaves unixTime at 0 and shows the 1970 epoch.
                        long.TryParse(responses[key].Value.ToString(), out unixTime);
                        // For example, 3600 becomes one hour after midnight at the start of the
                        // epoch.
                        DateTime dt = FromUnixTime(unixTime);
                        setDate("FCFVDatalog_TimeInitiated_BitX" + currentIndex.ToString(), dt);
                    }
                    else
                    {
                setValue("FCFVDatalog_TimeInitiated_BitX" + currentIndex.ToString(), responses[key]);
            }


            }

                // All three counters move once per callback that gets past the early return, even
                // when none of the fields were present.
                lastIndex++;
                LastRunNumberIndex++;
               

                if (LastRunNumberIndex > 19)
                {
                    LastRunNumberIndex = 0;
                }

                // Wraps after row 19, e.g. starting at row 14 the rows go 14..19 and then 0, 1 and
                // onwards.
                currentIndex++;
                if (currentIndex > 19)
                {
                    currentIndex = 0;
                }
            }
		}

        /// <summary>
        /// Copies only the Value into a new result named after the display item; nothing happens
        /// when the widget or that item is missing.
        /// </summary>
        private void setValue(string desName, ItemValueResult itemValue)
        {
            if (_DeviceWidget != null)
            {
                DataItem DesItem = _DeviceWidget.GetItem(desName);
                if (DesItem != null)
                {
                    DesItem.SetDeviceValue(new SOLRELIO.Data.ItemValueResult { Name = desName, Value = itemValue.Value });
                }
            }
        }

        #region Function for Date Time Format
        /// <summary>
        /// The epoch is built with Kind Unspecified, so no time-zone conversion is applied to the
        /// result.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Stores the DateTime object itself as the item value, not a formatted string; a missing
        /// item is skipped.
        /// </summary>
        private void setDate(string desName, DateTime itemValue)
        {
            DataItem DesItem = _DeviceWidget.GetItem(desName);
            if (DesItem != null)
            {
                DesItem.SetDeviceValue(new SOLRELIO.Data.ItemValueResult { Name = desName, Value = itemValue });
            }
        }
        #endregion
    }
}
