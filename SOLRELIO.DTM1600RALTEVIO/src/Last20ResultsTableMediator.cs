/*
 * Fills a table of the last 20 run records from a 20-slot ring buffer of device items, putting the
 * oldest stored run in row X0 and the newest in the highest row. After subscription,
 * AfterSubscribe reads the index of the latest slot and the run number stored there, then chooses
 * the start slot and the number of rows. For each row it copies the run number, the two normalized
 * values, the abort code, a derived state at abort and the start time from source items named with
 * a _Bit suffix to widget items named with a _BitX suffix. setValue and setDate each write one
 * value into a widget item, and FromUnixTime converts seconds since 1970 to a DateTime.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// MediatorClass for Last20ResultsTableWidget
    /// </summary>   
    class Last20ResultsTableMediator : WidgetMediatorBase
    {

        #region constructor
        #region public Last20ResultsTableMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
        /// <summary>
        /// This is the constructor for Last20ResultsTableMediator class.
        /// The widget data configuration should be passed as a required parameter to constructor.
        /// The WidgetMediatorBase class calls IWidgetController.
        /// </summary>
        /// <param name="name">It stores the name of the control class to be set as mediator's name properties.</param>
        /// <param name="dataConfiguration">It is an argument which sets datacofiguration from IWidgetController.</param>
        /// <param name="widgetDefinition">It is an argument which sets widgetDefinition.</param>
        /// <param name="logger">It is an argument which sets NLog Logger Instance.</param>
        public Last20ResultsTableMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The logger is kept in _Log as well as passed to the base class.
            _Log = logger;
        }

        #endregion
        #endregion constructor

        #region public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        /// <summary>
        /// This method is called after the device item subscriptions have been completed.
        /// Write your code here to call a method to handle any special processing needed after
        /// device item subscriptions for the widget have been subscribed.
        /// The eventArgs.Response.ResultCollection will contain the DeviceItemResult collection.
        /// </summary>
        /// <param name="sender">It is an argument which sets sender of AfterSubscribe.</param>
        /// <param name="eventArgs">It is an argument which sets passed SubscriptionEvent</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs first. The cast on the next line throws InvalidCastException
            // if the event is not a ResultValueItemsEventArgs.
            base.AfterSubscribe(sender, eventArgs);
            ItemValueResultCollection itemResults = ((ResultValueItemsEventArgs)eventArgs).Response.ResultCollection;

            // With no results there is nothing to copy, so the table rows keep their previous
            // values.
            if (itemResults == null || itemResults.Count == 0)
            {
                return;
            }

            // Slot index of the most recent run, from 0 to 19 in the ring. It stays 0 when the
            // index item is missing.
            int lastMVRunNum = 0;
            int allItemsCount = 0;
            // The default of 20 rows applies when the buffer has wrapped. It is lowered below when
            // fewer runs exist.
            int itemCount = 20;

            if (itemResults.Contains("LastMVRunIndexNumber") && (itemResults["LastMVRunIndexNumber"].Value != null))
            {
                // Convert.ToInt32 throws if the value is not numeric.
                lastMVRunNum = Convert.ToInt32(itemResults["LastMVRunIndexNumber"].Value);
            }

            if (itemResults.Contains("FCFVDatalog_RunNumber_Bit" + lastMVRunNum) && (itemResults["FCFVDatalog_RunNumber_Bit" + lastMVRunNum].Value != null))
            {
                // The run number stored in the latest slot doubles as the total count of runs so
                // far, and decides whether the ring has wrapped.
                allItemsCount = Convert.ToInt32(itemResults["FCFVDatalog_RunNumber_Bit" + lastMVRunNum].Value);
            }

            // When there are 20 runs or fewer, the slots fill from 0 without wrapping. Starting at
            // -1 makes the first increment read slot 0. For example, a run number of 7 copies
            // slots 0 to 6 into rows X0 to X6. A run number of 0, or a missing item, gives no rows
            // at all.
            if (allItemsCount <= 20)
            {
                lastMVRunNum = -1;
                itemCount = allItemsCount;
            }

            // In the wrapped case the walk starts one slot after the latest, which is the oldest
            // record. For example, latest slot 5 with run number 37 reads slots 6 to 19 and then 0
            // to 5, so row X0 gets slot 6 and row X19 gets slot 5.
            for (int i = 0; i < itemCount; i++)
            {
                lastMVRunNum += 1;
                // Wraps the slot index from 19 back to 0 so the walk stays inside the 20 slots.
                if (lastMVRunNum > 19)
                {
                    lastMVRunNum = 0;
                }
                string itemNameSource = string.Format("{0}{1}", "FCFVDatalog_RunNumber_Bit", lastMVRunNum);
                if (itemResults.Contains(itemNameSource) && (itemResults[itemNameSource].Value != null))
                {
                    setValue(("FCFVDatalog_RunNumber_BitX" + i), itemResults[itemNameSource]);
                }

                itemNameSource = string.Format("{0}{1}", "FCFVDatalog_LPONormalizedData_Bit", lastMVRunNum);
                if (itemResults.Contains(itemNameSource) && (itemResults[itemNameSource].Value != null))
                {
                    setValue(("FCFVDatalog_LPONormalizedData_BitX" + i), itemResults[itemNameSource]);
                }

                itemNameSource = string.Format("{0}{1}", "FCFVDatalog_RPONormalizedData_Bit", lastMVRunNum);
                if (itemResults.Contains(itemNameSource) && (itemResults[itemNameSource].Value != null))
                {
                    setValue(("FCFVDatalog_RPONormalizedData_BitX" + i), itemResults[itemNameSource]);
                }

                itemNameSource = string.Format("{0}{1}", "FCFVDatalog_AbortCode_Bit", lastMVRunNum);
                if (itemResults.Contains(itemNameSource) && (itemResults[itemNameSource].Value != null))
                {
                    setValue(("FCFVDatalog_AbortCode_BitX" + i), itemResults[itemNameSource]);
                }

                // The abort code is read back from the row item just written, not from
                // itemResults. If this pass had no abort code for the slot, the row's earlier
                // value decides the outcome.
                bool isSuccessful = false;

                DataItem resultCodeItem = _DeviceWidget.GetItem("FCFVDatalog_AbortCode_BitX" + i);
                if(resultCodeItem != null && resultCodeItem.Value != null)
                {
                    // A nonzero abort code marks the run as successful here, and this forces the
                    // state at abort to 1 further down.
                    if (Convert.ToInt16(resultCodeItem.Value) != 0)
                    {
                        isSuccessful = true;
                    }
                }

                itemNameSource = string.Format("{0}{1}", "FCFVDatalog_StateAtAbort_Bit", lastMVRunNum);
                if (itemResults.Contains(itemNameSource) && (itemResults[itemNameSource].Value != null))
                {
                    ItemValueResult result = itemResults[itemNameSource];
                    if (isSuccessful == true)
                    {
                        // The value is overwritten on the source result object before it is copied
                        // to the row.
                        result.Value = 1; // StateAtAbort_FVCompleted 1
                        setValue(("FCFVDatalog_StateAtAbort_BitX" + i), result);
                    }

                    else
                    {
                        string itemPostFix1 = string.Format("{0}{1}", "FCFVDatalog_StiffnessOutOfLimitsLPO_Bit", lastMVRunNum);
                        string itemPostFix2 = string.Format("{0}{1}", "FCFVDatalog_StiffnessOutOfLimitsRPO_Bit", lastMVRunNum);

                        int abortState = 0;
                        // If parsing fails, abortState stays 0, so the stiffness override below
                        // does not apply.
                        int.TryParse(result.Value.ToString(), out abortState);

                        if (itemResults.Contains(itemPostFix1) && itemResults.Contains(itemPostFix2))
                        {
                            // State 16 is changed to 0 only when both stiffness flags are present
                            // and at least one of them is nonzero. Otherwise the device's state is
                            // copied unchanged.
                            if (abortState == 16 && (Convert.ToInt32(itemResults[itemPostFix1].Value) != 0 || Convert.ToInt32(itemResults[itemPostFix2].Value) != 0))
                            {
                                result.Value = 0; // StateAtAbort_SensorStiffnessTestIsAborted 0
                            }
                        }

                        setValue(("FCFVDatalog_StateAtAbort_BitX" + i), result);
                    }
                }

                itemNameSource = string.Format("{0}{1}", "FCFVDatalog_TimeInitiated_Bit", lastMVRunNum);
                if (itemResults.Contains(itemNameSource) && (itemResults[itemNameSource].Value != null))
                {
                    // This holds whenever any of the twenty start-time items Bit0 to Bit19 is
                    // present. For a slot index from 0 to 19, the outer check has already
                    // confirmed one of them, so the value is converted to a date. The raw copy in
                    // the else branch happens only for an index outside that range.
                    if (itemResults.Contains("FCFVDatalog_TimeInitiated_Bit0")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit1")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit2")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit3")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit4")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit5")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit6")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit7")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit8")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit9")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit10")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit11")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit12")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit13")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit14")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit15")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit16")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit17")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit18")
                        || itemResults.Contains("FCFVDatalog_TimeInitiated_Bit19"))
                    {
                        long time;
                        // If the value does not parse, time stays 0 and the row shows 1970-01-01
                        // 00:00:00.
                        long.TryParse(itemResults[itemNameSource].Value.ToString(), out time);
                        DateTime dateTime = FromUnixTime(time);
                        setDate(("FCFVDatalog_TimeInitiated_BitX" + i), dateTime);
                    }
                    else
                    {
                        setValue(("FCFVDatalog_TimeInitiated_BitX" + i), itemResults[itemNameSource]);
                    }
                }
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Writes to the row only when the widget has an item with the destination name. A new
        /// result named after the destination carries just the source Value, so the source name is
        /// not passed on.
        /// </summary>
        private void setValue(string desName, ItemValueResult itemValue)
        {
            DataItem item = _DeviceWidget.GetItem(desName);
            if (item != null)
            {
                DataItem postfixdataItem = item;
                ItemValueResult itemResult = new ItemValueResult();
                itemResult.Name = desName;
                itemResult.Value = itemValue.Value;
                postfixdataItem.SetDeviceValue(itemResult);
            }
        }

        /// <summary>
        /// Adds whole seconds to midnight on 1970-01-01, with DateTimeKind left unspecified. For
        /// example, 86400 gives 1970-01-02 00:00:00. Values outside the DateTime range make
        /// AddSeconds throw ArgumentOutOfRangeException.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Same lookup and write as setValue, but the value stored is the converted DateTime rather
        /// than a device result.
        /// </summary>
        private void setDate(string desName, DateTime itemValue)
        {
            DataItem item = _DeviceWidget.GetItem(desName);
            if (item != null)
            {
                DataItem postfixdataItem = item;
                ItemValueResult itemResult = new ItemValueResult();
                itemResult.Name = desName;
                itemResult.Value = itemValue;
                postfixdataItem.SetDeviceValue(itemResult);
            }
        }
        #endregion
    }
}
