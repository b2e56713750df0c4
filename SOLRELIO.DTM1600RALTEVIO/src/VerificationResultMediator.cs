/*
 * Drives the verification result page of the device widget. When the subscription starts, the last
 * run index is read from the device and written back as FCFVDatalog_Index. Each subscription
 * callback then copies values from the response into screen items: the stiffness limit is scaled
 * by 100 and the start time is converted from Unix seconds. It also makes the passed, aborted or
 * failed panel visible from the abort code, the state at abort, the stiffness limit flags and the
 * run number. Panels are shown or hidden through EnableOrDisableItems.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class VerificationResultMediator : WidgetMediatorBase
     {
        public VerificationResultMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }
        /// <summary>
        /// Both the read and the write are asynchronous with priority 0. The read callback tests
        /// the widget and device again at the time it runs, and does nothing when either is null or
        /// the response is missing.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (this._DeviceWidget == null)
            {
                return;
            }
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("LastMVRunIndexNumber"));
            // Reads LastMVRunIndexNumber and, on a good status with a non-null value, writes that
            // value unchanged to FCFVDatalog_Index; e.g. a last run index of 12 writes 12.
            this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext { Priority = 0}, itemCollection, delegate (ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                {
                    return;
                }
                if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status))
                {
                    if(readResponse.ResultCollection.Contains("LastMVRunIndexNumber"))
                    {
                        ItemValueResult itemResult = readResponse.ResultCollection["LastMVRunIndexNumber"];
                        if (itemResult != null && itemResult.Value != null)
                        {
                            ItemValueCollection collection = new ItemValueCollection();
                            collection.Add(new ItemValue
                            {
                                Name = "FCFVDatalog_Index",
                                Value = itemResult.Value
                            });
                            // The write result is not inspected, so a failed write is neither
                            // reported nor retried here.
                            this._DeviceWidget.AsyncIO.WriteAsync(new OperationContext { Priority = 0}, collection, delegate(WriteResponse writeResponse)
                            {
                                return;
                            });
                        }
                    }
                }
            });
        }
        /// <summary>
        /// The event is cast to ResultValueItemsEventArgs on every call, so any other event type
        /// throws an InvalidCastException. Each value is handled only when its name is in the
        /// response, so a callback carrying a subset of the items updates only those.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // With no AbortCode in this response, isAborted stays false, and the state at abort
            // alone chooses the panel.
            bool isAborted = false;
            if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection != null)
            {
                if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("StiffnessLimitSetpoint"))
                {
                    // The raw setpoint goes to the _Screen item as text scaled by 100; e.g. 0.5
                    // becomes "50".
                    DataItem dataItem = _DeviceWidget.GetItem("StiffnessLimitSetpoint_Screen");
                    if (dataItem != null)
                    {
                        dataItem.SetValue(this.GetConvertedValueToDisplay(((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["StiffnessLimitSetpoint"].Value));
                    }
                }
                if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("FCFVDatalog_TimeInitiated"))
                {
                    DataItem dataItem = _DeviceWidget.GetItem("FCFVDatalog_TimeInitiated");
                    long ticks;
                    // The value is taken as whole seconds since the epoch used by FromUnixTime;
                    // e.g. 86400 gives one day after it. Text that does not parse as a long leaves
                    // the item unchanged.
                    if (dataItem != null && long.TryParse(Convert.ToString(((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["FCFVDatalog_TimeInitiated"].Value), out ticks))
                    {
                        DateTime dt = FromUnixTime(ticks);
                        dataItem.Value = dt;
                    }
                }
                if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("AbortCode"))
                {
                    if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["AbortCode"].Value != null)
                    {
                        // A non-zero abort code sets isAborted to true, which forces the aborted
                        // panel below. A null or zero code
                        // keeps it false.
                        if (Convert.ToInt16(((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["AbortCode"].Value) == 0)
                        {
                            isAborted = false;
                        }
                        else
                        {
                            isAborted = true;
                        }
                    }
                    else
                    {
                        isAborted = false;
                    }
                }
                if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("FCFVDatalog_StateAtAbort"))
                {
                    ItemValueResult stateAtAbort = (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["FCFVDatalog_StateAtAbort"]);
                    int state;
                    // state becomes 0 when the value is missing or not an integer. It is used only
                    // for the stiffness check below, while the switch reads the value's text
                    // itself.
                    int.TryParse(stateAtAbort != null && stateAtAbort.Value != null ? stateAtAbort.Value.ToString() : string.Empty, out state);
                    if (stateAtAbort != null && stateAtAbort.Value != null)
                    {
                        string enableOrDisableItemsonPassed = "FCFVDatalogStateAtPassed";
                        string enableOrDisableItemsOnAborted = "FCFVDatalogStateAtAborted";
                        string enableOrDisableItemsOnFailed  = "FCFVDatalogStateAtFailed";

                        // When both stiffness flags are present and either is non-zero, a state of
                        // 16 is overwritten with 0 in the response item itself. The switch below
                        // then takes the default branch: state 16 with LPO 1 and RPO 0 shows the
                        // failed panel instead of the passed one. A null flag value converts to 0.
                        if(((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("FCFVDatalog_StiffnessOutOfLimitsLPO") && ((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("FCFVDatalog_StiffnessOutOfLimitsRPO"))
                        {
                            int LPO = Convert.ToInt32((((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["FCFVDatalog_StiffnessOutOfLimitsLPO"]).Value);
                            int RPO = Convert.ToInt32((((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["FCFVDatalog_StiffnessOutOfLimitsRPO"]).Value);
                            if(LPO !=0 || RPO !=0)
                            {
                                if (state == 16)
                                {
                                    stateAtAbort.Value = 0;
                                }
                            }
                        }

                        // Exactly one of the three panels is made visible. 16 shows passed; 1, 4,
                        // 7 and 15 show aborted; every other value, including 0 from the stiffness
                        // check, shows failed. A non-zero abort code shows aborted whatever the
                        // state.
                        if (isAborted == false)
                        {
                            switch (stateAtAbort.Value.ToString())
                            {
                                case "16":
                                    this.EnableOrDisableItems(true, enableOrDisableItemsonPassed);
                                    this.EnableOrDisableItems(false, enableOrDisableItemsOnAborted, enableOrDisableItemsOnFailed);
                                    break;
                                case "1":
                                case "4":
                                case "7":
                                case "15":
                                    this.EnableOrDisableItems(true, enableOrDisableItemsOnAborted);
                                    this.EnableOrDisableItems(false, enableOrDisableItemsonPassed, enableOrDisableItemsOnFailed);
                                    break;
                                default:
                                    this.EnableOrDisableItems(true, enableOrDisableItemsOnFailed);
                                    this.EnableOrDisableItems(false, enableOrDisableItemsonPassed, enableOrDisableItemsOnAborted);
                                    break;
                            }
                        }
                        else
                        {
                            this.EnableOrDisableItems(true, enableOrDisableItemsOnAborted);
                            this.EnableOrDisableItems(false, enableOrDisableItemsonPassed, enableOrDisableItemsOnFailed);
                        }
                    }
                }
                // This runs after the state block, so a run number of "0" hides all three panels,
                // even one the state just made visible.
                if (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection.Contains("FCFVDatalog_RunNumber"))
                {
                    string enableOrDisableItemsonPassed = "FCFVDatalogStateAtPassed";
                    string enableOrDisableItemsOnAborted = "FCFVDatalogStateAtAborted";
                    string enableOrDisableItemsOnFailed = "FCFVDatalogStateAtFailed";

                    ItemValueResult RunNumber = (((ResultValueItemsEventArgs)(eventArgs)).Response.ResultCollection["FCFVDatalog_RunNumber"]);
                    if (RunNumber != null && RunNumber.Value != null && RunNumber.Value.ToString() == "0")
                    {
                        this.EnableOrDisableItems(false, enableOrDisableItemsonPassed);
                        this.EnableOrDisableItems(false, enableOrDisableItemsOnAborted);
                        this.EnableOrDisableItems(false, enableOrDisableItemsOnFailed);
                    }
                }
            }
        }
        /// <summary>
        /// Adds unixTime seconds to midnight of the epoch built below. The result's Kind is
        /// unspecified, so no time-zone conversion is applied, and a value beyond the DateTime
        /// range throws ArgumentOutOfRangeException.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return epoch.AddSeconds(unixTime);
        }
        /// <summary>
        /// Returns the value times 100 as text, e.g. 0.5 gives "50"; text that float.TryParse
        /// rejects gives an empty string.
        /// </summary>
        private string GetConvertedValueToDisplay(object value)
        {
            string convertedValue = string.Empty;
            float rawValue;
            if (float.TryParse(Convert.ToString(value), out rawValue))
            {
                // The float is multiplied before widening to double, so the display carries float
                // precision. A null value does not parse and yields an empty string.
                convertedValue = ((double)(rawValue * 100)).ToString();
            }
            return convertedValue;
        }
        /// <summary>
        /// Sets Visible, not the enabled state, on each named control, skipping null or empty
        /// names. The first name with no control is logged and ends the loop, so names after it
        /// keep their previous visibility.
        /// </summary>
        private void EnableOrDisableItems(bool value, params string[] enableOrDisableItems)
        {
            foreach (string item in enableOrDisableItems)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    IControl control = _DeviceWidget.GetControl(item);
                    if (control == null)
                    {
                        this._Log.Error("SetupMediator :: EnableOrDisableItems : Verification value is NULL");
                        return;
                    }
                    control.Visible = value;
                }
            }
        }
    }
}
