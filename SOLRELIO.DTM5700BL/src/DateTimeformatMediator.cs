/*
 * Fills twenty display rows with run number, abort code and start time from the instrument's
 * datalog slots, handling one slot per subscription callback. The first callback that carries
 * LastMVRunIndexNumber reads the newest run's number synchronously and picks the starting display
 * row. Each later callback copies the slot at lastIndex into the row at currentIndex, then
 * advances both. Start times arrive as Unix seconds and are converted to DateTime. Each converted
 * time is also written into all twenty source TimeInitiated Bit items, and the newest run's item
 * gets its own time back when slot 19 is handled. All progress lives in instance fields, so the
 * output depends on the order and count of callbacks.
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
    /// Same slot-walking scheme as Last20ResultsTableMediator, limited to run number, abort code
    /// and start time. The start time is written both to the source Bit items and to the BitX row.
    /// </summary>
    internal class DateTimeformatMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Zero means the newest run number is not yet known. While it stays zero, every callback
        /// with LastMVRunIndexNumber repeats the setup read, and any other callback returns early,
        /// because lastIndex &gt;= 0.
        /// </summary>
        private int LastRunNumber;
        /// <summary>
        /// Taken from LastMVRunIndexNumber and used to build the setup read and the wrap offset.
        /// After setup it is only incremented and wrapped, never read on the data path.
        /// </summary>
        private int LastRunNumberIndex;
        /// <summary>
        /// Slot of the newest run, kept after LastRunNumberIndex is reset so its time can be
        /// restored at the end.
        /// </summary>
        private int LastRunIndex;
        /// <summary>
        /// Source slot read on the next data callback. It only increases, so with more than 20 runs
        /// it passes 19, and slots Bit20 and above are then looked up.
        /// </summary>
        private int lastIndex = 0;
        /// <summary>
        /// Display row for the current slot, wrapping from 19 back to 0.
        /// </summary>
        private int currentIndex = 0;
        private int previousIndex = 0;
        /// <summary>
        /// Time of the slot at LastRunIndex, saved during the pass and written back once slot 19 is
        /// processed.
        /// </summary>
        private DateTime _DateTimelast;
       
        public DateTimeformatMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Setup and data handling are exclusive per callback, so the callback that establishes the
        /// run number copies no slot data.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // The cast assumes this event type, and any other SubscriptionEvent subclass throws
            // InvalidCastException here.
            ItemValueResultCollection responses = ((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection;

            if (responses == null || responses.Count == 0)
            {
                // An empty callback is only logged. Since the indexes do not advance, no slot is
                // skipped.
                _Log.Error("DateTimeformatMediator :: AfterSubscribe : responses is null.");
                return;
            }

            // Setup runs only while LastRunNumber is zero and the callback carries a non-null
            // newest slot index.
            if (LastRunNumber == 0 && responses.Contains("LastMVRunIndexNumber") && responses["LastMVRunIndexNumber"].Value != null)
            {
                LastRunNumberIndex = Convert.ToInt32(responses["LastMVRunIndexNumber"].Value);
                DiagnosticInfoCollection diagnostics = null;
                ItemCollection items = new ItemCollection();
                string ItemStr = "FCFVDatalog_RunNumber_Bit" + LastRunNumberIndex;
                items.Add(new Item { Name = ItemStr });
                // Blocking high-priority read, so the offset is fixed before the next callback is
                // handled.
                ItemValueResultCollection readResults = base.Device.ReadSync(new OperationContext { Priority = OperationPriority.High }, items, out diagnostics);

                // If this read fails, LastRunNumber stays zero and LastRunIndex keeps its default
                // of 0, so setup is tried again on a later callback.
                if (readResults != null && readResults.Contains(ItemStr))
                {
                    LastRunNumber = Convert.ToInt32(readResults[ItemStr].Value);
                    LastRunIndex = LastRunNumberIndex;
                }
                // Up to 20 runs means the log has not wrapped, so slot N maps straight to row N.
                if (LastRunNumber <= 20)
                {
                    LastRunNumberIndex = 0;
                    currentIndex = 0;
                    previousIndex = 0;
                }
                else
                {
                    // After a wrap, the rows are offset so runs line up by age. For example,
                    // newest slot 3 gives currentIndex 16: slot 0 lands on row 16, slot 3 on row
                    // 19 and slot 4 on row 0.
                    currentIndex = 19 - LastRunNumberIndex;
                }
            }
            else
            {
                // Stops once every logged run has been shown, and the indexes stop advancing. For
                // example, with 5 runs, lastIndex stops at 5, so slot 19 is never reached and the
                // restore at the end of a pass never runs. Every Bit item then keeps slot 4's
                // time.
                if (LastRunNumber <= 20 && lastIndex >= LastRunNumber)
                    return;
                
                string key = string.Format("{0}{1}", "FCFVDatalog_RunNumber_Bit", lastIndex.ToString());

                if (responses.Contains(key) && responses[key].Value != null)
                {
                    // RunNumber and AbortCode are copied before the time check, so they are
                    // already written when the time branch later returns early.
                    setValue("FCFVDatalog_RunNumber_BitX" + currentIndex.ToString(), responses[key]);
                }

                key = string.Format("{0}{1}", "FCFVDatalog_AbortCode_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    setValue("FCFVDatalog_AbortCode_BitX" + currentIndex.ToString(), responses[key]);
                }

                key = string.Format("{0}{1}", "FCFVDatalog_TimeInitiated_Bit", lastIndex.ToString());
                if (responses.Contains(key) && responses[key].Value != null)
                {
                    // Whenever lastIndex is 0 to 19, the key checked above is one of these twenty,
                    // so this condition holds.
                    if (responses.Contains("FCFVDatalog_TimeInitiated_Bit0") || responses.Contains("FCFVDatalog_TimeInitiated_Bit1") || responses.Contains("FCFVDatalog_TimeInitiated_Bit2") || responses.Contains("FCFVDatalog_TimeInitiated_Bit3") || responses.Contains("FCFVDatalog_TimeInitiated_Bit4")
                    || responses.Contains("FCFVDatalog_TimeInitiated_Bit5") || responses.Contains("FCFVDatalog_TimeInitiated_Bit6") || responses.Contains("FCFVDatalog_TimeInitiated_Bit7") || responses.Contains("FCFVDatalog_TimeInitiated_Bit8") || responses.Contains("FCFVDatalog_TimeInitiated_Bit9")
                    || responses.Contains("FCFVDatalog_TimeInitiated_Bit10") || responses.Contains("FCFVDatalog_TimeInitiated_Bit11") || responses.Contains("FCFVDatalog_TimeInitiated_Bit12") || responses.Contains("FCFVDatalog_TimeInitiated_Bit13") || responses.Contains("FCFVDatalog_TimeInitiated_Bit14")
                    || responses.Contains("FCFVDatalog_TimeInitiated_Bit15") || responses.Contains("FCFVDatalog_TimeInitiated_Bit16") || responses.Contains("FCFVDatalog_TimeInitiated_Bit17") || responses.Contains("FCFVDatalog_TimeInitiated_Bit18") || responses.Contains("FCFVDatalog_TimeInitiated_Bit19"))
                    {
                        // All twenty source items must exist before any is written. If one is
                        // missing, the whole slot is abandoned without advancing lastIndex.
                        DataItem timeInitiatedItem1 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit0");
                        DataItem timeInitiatedItem2 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit1");
                        DataItem timeInitiatedItem3 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit2");
                        DataItem timeInitiatedItem4 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit3");
                        DataItem timeInitiatedItem5 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit4");
                        DataItem timeInitiatedItem6 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit5");
                        DataItem timeInitiatedItem7 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit6");
                        DataItem timeInitiatedItem8 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit7");
                        DataItem timeInitiatedItem9 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit8");
                        DataItem timeInitiatedItem10 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit9");
                        DataItem timeInitiatedItem11 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit10");
                        DataItem timeInitiatedItem12 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit11");
                        DataItem timeInitiatedItem13 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit12");
                        DataItem timeInitiatedItem14 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit13");
                        DataItem timeInitiatedItem15 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit14");
                        DataItem timeInitiatedItem16 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit15");
                        DataItem timeInitiatedItem17 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit16");
                        DataItem timeInitiatedItem18 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit17");
                        DataItem timeInitiatedItem19 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit18");
                        DataItem timeInitiatedItem20 = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated_Bit19");

                        if (timeInitiatedItem1 == null || timeInitiatedItem2 == null || timeInitiatedItem3 == null || timeInitiatedItem4 == null || timeInitiatedItem5 == null || timeInitiatedItem6 == null || timeInitiatedItem7 == null || timeInitiatedItem8 == null || timeInitiatedItem9 == null || timeInitiatedItem10 == null
                            ||timeInitiatedItem11 == null || timeInitiatedItem12 == null || timeInitiatedItem13 == null || timeInitiatedItem14 == null || timeInitiatedItem15 == null || timeInitiatedItem16 == null || timeInitiatedItem17 == null || timeInitiatedItem18 == null || timeInitiatedItem19 == null || timeInitiatedItem20 == null)
                        {
                            _Log.Error("DateTimeformatMediator :: AfterSubscribe : Verification value is null.");
                            // Returning here skips the index advance, so the same slot is tried on
                            // the next callback and its RunNumber and AbortCode rows are written
                            // again.
                            return;
                        }
                        long unixTime;
                        // A value that does not parse leaves unixTime at 0, which shows the 1970
                        // epoch.
                        long.TryParse(responses[key].Value.ToString(), out unixTime);
                        DateTime dt = FromUnixTime(unixTime);

                        // Keeps the newest run's time so it can be written again after slot 19 is
                        // reached.
                        if (LastRunIndex == lastIndex)
                        {
                            _DateTimelast = FromUnixTime(unixTime);
                        }
                        // Every source Bit item gets this slot's date, so after each callback all
                        // twenty hold the most recently processed time.
                        timeInitiatedItem1.Value = dt;
                        timeInitiatedItem2.Value = dt;
                        timeInitiatedItem3.Value = dt;
                        timeInitiatedItem4.Value = dt;
                        timeInitiatedItem5.Value = dt;
                        timeInitiatedItem6.Value = dt;
                        timeInitiatedItem7.Value = dt;
                        timeInitiatedItem8.Value = dt;
                        timeInitiatedItem9.Value = dt;
                        timeInitiatedItem10.Value = dt;
                        timeInitiatedItem11.Value = dt;
                        timeInitiatedItem12.Value = dt;
                        timeInitiatedItem13.Value = dt;
                        timeInitiatedItem14.Value = dt;
                        timeInitiatedItem15.Value = dt;
                        timeInitiatedItem16.Value = dt;
                        timeInitiatedItem17.Value = dt;
                        timeInitiatedItem18.Value = dt;
                        timeInitiatedItem19.Value = dt;
                        timeInitiatedItem20.Value = dt;

                        // Like the other fields, the time row is indexed by currentIndex, so it
                        // follows the wrap offset.
                        setDate("FCFVDatalog_TimeInitiated_BitX" + currentIndex.ToString(), dt);
                        // Slot 19 is the last write of the pass. The newest run's own Bit item is
                        // then set back to its saved time, because the loop above left every Bit
                        // item holding slot 19's time.
                        if (lastIndex == 19)
                        {
                            // With more than 20 runs, lastIndex passes 19 only once, so this
                            // restore happens once per mediator instance.
                            setDate("FCFVDatalog_TimeInitiated_Bit" + LastRunIndex.ToString(), _DateTimelast);
                        }
                    }
                    else
                    {
                        setValue("FCFVDatalog_TimeInitiated_Bit19" + currentIndex.ToString(), responses[key]);
                    }


                }

                // The indexes advance even when the time key was absent.
                lastIndex++;
                // The wrap below keeps this field in 0 to 19 while it advances in step with
                // lastIndex.
                LastRunNumberIndex++;


                if (LastRunNumberIndex > 19)
                {
                    LastRunNumberIndex = 0;
                }

                // Wraps the display row, so after a wrap offset, rows after 19 continue from row
                // 0.
                currentIndex++;
                if (currentIndex > 19)
                {
                    currentIndex = 0;
                }
            }

           
        }

        /// <summary>
        /// Copies only the response's value into a fresh result named after the target row. A
        /// target the widget does not define, or a missing widget, is skipped silently.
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
        /// Adds the seconds to 1970-01-01 with Kind left Unspecified, so no time zone conversion is
        /// made. For example, 3600 gives 1970-01-01 01:00.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Writes a DateTime built here, rather than a value taken from a response. A row name the
        /// widget does not define is skipped.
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
