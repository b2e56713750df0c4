/*
 * Shows the result of the last verification run on a device widget. When the subscription starts,
 * it reads the index of the last run, shows the grid layout for that index (0 to 19), and then
 * reads that index's state item together with stiffness out-of-limits counts and an abort code.
 * From those it makes one of three image controls visible (passed, aborted or failed) and hides
 * the other two. Separately it reads the stiffness limit setpoint and writes it, multiplied by
 * 100, into a screen item when that item exists. Every device read is asynchronous, and each
 * callback checks the widget and device again before it touches the UI.
 */
namespace SOLRELIO.DTM5700BL
{
    using System;

    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Common;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.Data;
    using SOLRELIO.Client;

    /// <summary>
    /// Class of Verification Result Mediator
    /// </summary>
    class VerificationResultMediator : WidgetMediatorBase
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of VerificationResultMediator
        /// </summary>
        /// <param name="name">Name of the DeviceUI</param>
        /// <param name="dataConfiguration">DataConfiguration object</param>
        /// <param name="widgetDefinition">DeviceUI Definition</param>
        /// <param name="logger">logger</param>
        public VerificationResultMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Keeps the logger that GetConvertedValueToDisplay and EnableOrDisableItems write to
            // when conversion fails or a control cannot be found.
            _Log = logger;
        }
        #endregion Constructors

        #region Private Instance Methods
        /// <summary>
        /// Sets up events and initial values
        /// </summary>
        public override void InitializeSubscription()
        {
            // Base setup runs first. Everything after it depends on _DeviceWidget and its Device,
            // which are checked next.
            base.InitializeSubscription();

            // Without a widget or device no reads are issued at all, so neither the layout, the
            // abort images nor the setpoint value are set.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            // Only the run index is requested here. The callback looks it up again by the same
            // name in the result collection.
            ItemCollection collection = new ItemCollection();
            collection.Add(new Item("LastMVRunIndexNumber"));

            // The delegate runs when the response arrives. This method does not wait for it and
            // goes straight on to SetPointLimitValue. The widget's session ID is passed with the
            // read at normal priority.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal, SessionID = _DeviceWidget.SessionID }, collection,
                delegate(ReadResponse readResponse)
                {
                    // The widget or its device may have gone away between the request and the
                    // response, so both are checked again before any layout is shown.
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        return;
                    }

                    // A bad status, a missing result collection or a missing item leaves the
                    // current layout and images as they were.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) &&
                        readResponse.ResultCollection.Contains("LastMVRunIndexNumber"))
                    {
                        ItemValueResult result = readResponse.ResultCollection["LastMVRunIndexNumber"];

                        if (result != null && result.Value != null)
                        {
                            // The index is compared as text, so an integer 3 becomes "3", shows
                            // GridLayoutBit3 and passes "3" on to SetAbortStateImage, which
                            // switches on the same text again. Text such as "3.0", "-1" or "20"
                            // matches no case.
                            switch (result.Value.ToString())
                            {
                                case "0":
                                    _DeviceWidget.ShowLayout("GridLayoutBit0");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "1":
                                    _DeviceWidget.ShowLayout("GridLayoutBit1");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "2":
                                    _DeviceWidget.ShowLayout("GridLayoutBit2");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "3":
                                    _DeviceWidget.ShowLayout("GridLayoutBit3");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "4":
                                    _DeviceWidget.ShowLayout("GridLayoutBit4");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "5":
                                    _DeviceWidget.ShowLayout("GridLayoutBit5");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "6":
                                    _DeviceWidget.ShowLayout("GridLayoutBit6");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "7":
                                    _DeviceWidget.ShowLayout("GridLayoutBit7");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "8":
                                    _DeviceWidget.ShowLayout("GridLayoutBit8");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "9":
                                    _DeviceWidget.ShowLayout("GridLayoutBit9");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "10":
                                    _DeviceWidget.ShowLayout("GridLayoutBit10");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "11":
                                    _DeviceWidget.ShowLayout("GridLayoutBit11");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "12":
                                    _DeviceWidget.ShowLayout("GridLayoutBit12");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "13":
                                    _DeviceWidget.ShowLayout("GridLayoutBit13");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "14":
                                    _DeviceWidget.ShowLayout("GridLayoutBit14");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "15":
                                    _DeviceWidget.ShowLayout("GridLayoutBit15");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "16":
                                    _DeviceWidget.ShowLayout("GridLayoutBit16");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "17":
                                    _DeviceWidget.ShowLayout("GridLayoutBit17");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "18":
                                    _DeviceWidget.ShowLayout("GridLayoutBit18");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                case "19":
                                    _DeviceWidget.ShowLayout("GridLayoutBit19");
                                    SetAbortStateImage(result.Value.ToString());
                                    break;

                                // An index outside 0 to 19 or any non-integer text shows no layout
                                // and skips the abort-state images.
                                default:
                                    break;
                            }
                        }
                    }
                });

            // This read is started right after the index read is requested, so it does not depend
            // on whether the index read succeeds.
            SetPointLimitValue();
        }

        /// <summary>
        /// Method get Point limit value of device and set it to control
        /// </summary>
        private void SetPointLimitValue()
        {
            // The setpoint is read only when the screen item exists.
            DataItem item = _DeviceWidget.GetItem("StiffnessLimitSetpoint_Screen");

            if (item != null)
            {
                // The device is read under the name without the _Screen suffix. The converted
                // result is written back into the screen item found above, which the callback
                // captures.
                ItemCollection collection = new ItemCollection();
                collection.Add(new Item("StiffnessLimitSetpoint"));

                // Same asynchronous pattern as the index read. The callback runs later and writes
                // into the captured screen item.
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal, SessionID = _DeviceWidget.SessionID }, collection,
                    delegate(ReadResponse readResponse)
                    {
                        // The widget or device may be gone when the response arrives, so the item
                        // is not written in that case.
                        if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        {
                            return;
                        }

                        // If the status is bad or the setpoint is missing, the screen item keeps
                        // whatever value it already had.
                        if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) &&
                            readResponse.ResultCollection.Contains("StiffnessLimitSetpoint"))
                        {
                            ItemValueResult result = readResponse.ResultCollection["StiffnessLimitSetpoint"];

                            if (result != null && result.Value != null)
                            {
                                // The converter returns text. For example, a device value of 0.5
                                // is written as "50", and a value that does not parse is written
                                // as an empty string.
                                item.SetValue(GetConvertedValueToDisplay(result.Value));
                            }
                        }
                    });
            }
        }


        /// <summary>
        /// Convert Setpoint value of limits into 2 decimal format
        /// </summary>
        /// <param name="value">Setpoin value</param>
        /// <returns> converted value</returns>
        private string GetConvertedValueToDisplay(object value)
        {
            // Starts empty, so an unparseable value or a caught exception returns "" rather than
            // null.
            string convetedValue = string.Empty;
            try
            {
                float setPointValue;
                // float.TryParse uses the current culture and returns false, without throwing, on
                // non-numeric text. In that case the empty string is returned.
                if (float.TryParse(value.ToString(), out setPointValue))
                {
                    // The multiplication is done in float and the result is widened to double
                    // before formatting. No rounding to a fixed number of decimals is applied. For
                    // example, 0.5 becomes 50 and the text "50".
                    convetedValue = Convert.ToDouble(setPointValue * 100).ToString();
                }
            }
            catch (Exception ex)
            {
                // The caller passes only non-null values. Any exception raised while converting is
                // logged, and the empty string is returned to the caller.
                _Log.Exception("EventNotificationMediator :: GetConvertedValueToDisplay: Exception Captured", ex); ;
            }
            return convetedValue;
        }

        /// <summary>
        /// This method set the image to different DatalogState At Abort label line
        /// </summary>
        /// <param name="value">index value</param>
        private void SetAbortStateImage(string value)
        {
            // A widget with this exact name still gets its layout from the index read but never
            // has its passed, aborted or failed images changed.
            if (_DeviceWidget.Name == "SMVFailedWidget")
            {
                return;
            }

            // Null or empty text changes nothing.
            if (!string.IsNullOrEmpty(value))
            {
                // Each index n maps to the state item FCFVDatalog_StateAtAbort_Bitn and three
                // image controls with the same n suffix, passed in the order passed, aborted,
                // failed. For example, "7" reads FCFVDatalog_StateAtAbort_Bit7 and switches among
                // the three Bit7 images.
                switch (value)
                {
                    case "0":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit0", "FCFVDatalogStateAtPassedBit0", "FCFVDatalogStateAtAbortedBit0", "FCFVDatalogStateAtFailedBit0");
                        break;

                    case "1":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit1", "FCFVDatalogStateAtPassedBit1", "FCFVDatalogStateAtAbortedBit1", "FCFVDatalogStateAtFailedBit1");
                        break;

                    case "2":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit2", "FCFVDatalogStateAtPassedBit2", "FCFVDatalogStateAtAbortedBit2", "FCFVDatalogStateAtFailedBit2");
                        break;

                    case "3":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit3", "FCFVDatalogStateAtPassedBit3", "FCFVDatalogStateAtAbortedBit3", "FCFVDatalogStateAtFailedBit3");
                        break;

                    case "4":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit4", "FCFVDatalogStateAtPassedBit4", "FCFVDatalogStateAtAbortedBit4", "FCFVDatalogStateAtFailedBit4");
                        break;

                    case "5":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit5", "FCFVDatalogStateAtPassedBit5", "FCFVDatalogStateAtAbortedBit5", "FCFVDatalogStateAtFailedBit5");
                        break;

                    case "6":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit6", "FCFVDatalogStateAtPassedBit6", "FCFVDatalogStateAtAbortedBit6", "FCFVDatalogStateAtFailedBit6");
                        break;

                    case "7":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit7", "FCFVDatalogStateAtPassedBit7", "FCFVDatalogStateAtAbortedBit7", "FCFVDatalogStateAtFailedBit7");
                        break;

                    case "8":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit8", "FCFVDatalogStateAtPassedBit8", "FCFVDatalogStateAtAbortedBit8", "FCFVDatalogStateAtFailedBit8");
                        break;

                    case "9":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit9", "FCFVDatalogStateAtPassedBit9", "FCFVDatalogStateAtAbortedBit9", "FCFVDatalogStateAtFailedBit9");
                        break;

                    case "10":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit10", "FCFVDatalogStateAtPassedBit10", "FCFVDatalogStateAtAbortedBit10", "FCFVDatalogStateAtFailedBit10");
                        break;

                    case "11":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit11", "FCFVDatalogStateAtPassedBit11", "FCFVDatalogStateAtAbortedBit11", "FCFVDatalogStateAtFailedBit11");
                        break;

                    case "12":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit12", "FCFVDatalogStateAtPassedBit12", "FCFVDatalogStateAtAbortedBit12", "FCFVDatalogStateAtFailedBit12");
                        break;

                    case "13":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit13", "FCFVDatalogStateAtPassedBit13", "FCFVDatalogStateAtAbortedBit13", "FCFVDatalogStateAtFailedBit13");
                        break;

                    case "14":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit14", "FCFVDatalogStateAtPassedBit14", "FCFVDatalogStateAtAbortedBit14", "FCFVDatalogStateAtFailedBit14");
                        break;

                    case "15":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit15", "FCFVDatalogStateAtPassedBit15", "FCFVDatalogStateAtAbortedBit15", "FCFVDatalogStateAtFailedBit15");
                        break;

                    case "16":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit16", "FCFVDatalogStateAtPassedBit16", "FCFVDatalogStateAtAbortedBit16", "FCFVDatalogStateAtFailedBit16");
                        break;

                    case "17":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit17", "FCFVDatalogStateAtPassedBit17", "FCFVDatalogStateAtAbortedBit17", "FCFVDatalogStateAtFailedBit17");
                        break;

                    case "18":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit18", "FCFVDatalogStateAtPassedBit18", "FCFVDatalogStateAtAbortedBit18", "FCFVDatalogStateAtFailedBit18");
                        break;

                    case "19":
                        ReadAbortStateValue("FCFVDatalog_StateAtAbort_Bit19", "FCFVDatalogStateAtPassedBit19", "FCFVDatalogStateAtAbortedBit19", "FCFVDatalogStateAtFailedBit19");
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Read the abort state value and  set the passed image or aborted image
        /// </summary>
        /// <param name="name">Item Name</param>
        /// <param name="stateAtPass">Image Name</param>
        /// <param name="stateAtAbort">Image Name</param>
        /// <param name="stateAtfailed">Image Name</param>
        private void ReadAbortStateValue(string name, string stateAtPass, string stateAtAbort, string stateAtfailed)
        {
            // Captured by the callback and assigned on every path there before it is read, so its
            // starting value never decides the outcome.
            bool isAborted = false;
            // All four items come back in one response: the state item for this index, the left
            // and right stiffness out-of-limits counts, and the abort code.
            ItemCollection collection = new ItemCollection();
            collection.Add(new Item(name));
            collection.Add(new Item("StiffnessOutOfLimitsLPO"));
            collection.Add(new Item("StiffnessOutOfLimitsRPO"));
            collection.Add(new Item("AbortCode"));

            // The image controls are changed only inside this callback, once the response has
            // arrived.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal, SessionID = _DeviceWidget.SessionID }, collection,
                 delegate(ReadResponse readResponse)
                 {
                     // The widget or device may be gone when the response arrives, so no images
                     // are touched in that case.
                     if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                     {
                         return;
                     }
                     // Only the state item must be present. The abort code and the two stiffness
                     // counts are checked one by one below, and when they are missing the code
                     // falls back to not aborted or to passed.
                     if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) &&
                         readResponse.ResultCollection.Contains(name))
                     {
                         ItemValueResult result = readResponse.ResultCollection[name];

                         if (result != null && result.Value != null)
                         {
                             // A missing or null abort code is treated as not aborted, so the
                             // state value alone then decides which image is shown.
                             if (readResponse.ResultCollection.Contains(@"AbortCode") && readResponse.ResultCollection[@"AbortCode"].Value != null)
                             {
                                 // Convert.ToInt16 accepts numbers or numeric text. Zero means not
                                 // aborted. Any other value, for example 3, forces the aborted
                                 // image whatever the state value is. Non-numeric text or a value
                                 // outside the Int16 range throws inside this callback.
                                 if (Convert.ToInt16(readResponse.ResultCollection[@"AbortCode"].Value) == 0)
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

                             // A two-slot array reused as the list of images to hide. Every branch
                             // fills both slots before it passes the array.
                             string[] enableOrDisable = new string[2];

                             if (!isAborted)
                             {
                                 string value = result.Value.ToString();
                                 // The state value is compared as text. "16" leads to the
                                 // stiffness check, "1", "4", "7", "14" and "15" show the aborted
                                 // image, and anything else, including "0", shows the failed
                                 // image.
                                 switch (value)
                                 {
                                     case "16":

                                         // Both stiffness counts must be present and non-null.
                                         // Otherwise the state value "16" shows the passed image.
                                         if (readResponse.ResultCollection.Contains("StiffnessOutOfLimitsLPO") &&
                                             readResponse.ResultCollection.Contains("StiffnessOutOfLimitsRPO") &&
                                             readResponse.ResultCollection["StiffnessOutOfLimitsLPO"].Value != null &&
                                             readResponse.ResultCollection["StiffnessOutOfLimitsRPO"].Value != null)
                                         {
                                             ushort resultLpo;
                                             // ushort.TryParse rejects negatives, fractions and
                                             // values above 65535. If either count fails to parse,
                                             // the passed image is shown below.
                                             bool isLpoValueEntered = ushort.TryParse((readResponse.ResultCollection["StiffnessOutOfLimitsLPO"].Value.ToString()), out resultLpo);

                                             ushort resultRpo;
                                             bool isRpoValueEntered = ushort.TryParse((readResponse.ResultCollection["StiffnessOutOfLimitsRPO"].Value.ToString()), out resultRpo);
                                             if (isLpoValueEntered && isRpoValueEntered)
                                             {
                                                 // The ushort values are added as int, so the sum
                                                 // cannot overflow; 65535 plus 65535 gives 131070.
                                                 // Any nonzero count, for example LPO 0 and RPO 2,
                                                 // shows the failed image. Both zero shows the passed
                                                 // image.
                                                 if (resultLpo + resultRpo > 0)
                                                 {
                                                     // The image to show is made visible first, then the
                                                     // other two are hidden in a second call. A missing
                                                     // control in the first call therefore does not stop
                                                     // the second.
                                                     EnableOrDisableItems(true, stateAtfailed);
                                                     enableOrDisable[0] = stateAtPass;
                                                     enableOrDisable[1] = stateAtAbort;
                                                     EnableOrDisableItems(false, enableOrDisable);
                                                 }
                                                 else
                                                 {
                                                     EnableOrDisableItems(true, stateAtPass);
                                                     enableOrDisable[0] = stateAtAbort;
                                                     enableOrDisable[1] = stateAtfailed;
                                                     EnableOrDisableItems(false, enableOrDisable);
                                                 }
                                             }
                                             else
                                             {
                                                 // At least one count is not a valid unsigned 16-bit
                                                 // number, so the passed image is shown.
                                                 EnableOrDisableItems(true, stateAtPass);
                                                 enableOrDisable[0] = stateAtAbort;
                                                 enableOrDisable[1] = stateAtfailed;
                                                 EnableOrDisableItems(false, enableOrDisable);
                                             }
                                         }
                                         else
                                         {
                                             // A count is missing or null, so the passed image is
                                             // shown.
                                             EnableOrDisableItems(true, stateAtPass);
                                             enableOrDisable[0] = stateAtAbort;
                                             enableOrDisable[1] = stateAtfailed;
                                             EnableOrDisableItems(false, enableOrDisable);
                                         }
                                         break;

                                     case "1":
                                     case "4":
                                     case "7":
                                     case "15":
                                     case "14":
                                         // These state values show the aborted image even though
                                         // the abort code was zero or missing.
                                         EnableOrDisableItems(true, stateAtAbort);
                                         enableOrDisable[0] = stateAtPass;
                                         enableOrDisable[1] = stateAtfailed;
                                         EnableOrDisableItems(false, enableOrDisable);
                                         break;

                                     default:
                                         // Every state value not listed above, including "0",
                                         // shows the failed image.
                                         EnableOrDisableItems(true, stateAtfailed);
                                         enableOrDisable[0] = stateAtPass;
                                         enableOrDisable[1] = stateAtAbort;
                                         EnableOrDisableItems(false, enableOrDisable);
                                         break;
                                 }
                             }
                             else
                             {
                                 // A nonzero abort code overrides the state value and always shows
                                 // the aborted image.
                                 EnableOrDisableItems(true, stateAtAbort);
                                 enableOrDisable[0] = stateAtPass;
                                 enableOrDisable[1] = stateAtfailed;
                                 EnableOrDisableItems(false, enableOrDisable);
                             }
                         }
                     }
                 });
        }

        /// <summary>
        /// Enable/Disable image control
        /// </summary>
        /// <param name="value">enable/disablee</param>
        /// <param name="enableOrDisableItems">Lis of items name</param>
        private void EnableOrDisableItems(bool value, params string[] enableOrDisableItems)
        {
            // Controls are looked up by name on each call. Null or empty names in the list are
            // skipped, which is why a partly filled array is harmless.
            foreach (string item in enableOrDisableItems)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    IControl control = _DeviceWidget.GetControl(item);

                    if (control != null)
                    {
                        // Only visibility changes. The control stays on the widget and can be
                        // shown again by a later read.
                        control.Visible = value;
                    }
                    else
                    {
                        // The first name with no matching control is logged, and the method
                        // returns at once. Names after it in the same list keep their current
                        // visibility.
                        _Log.Error("SetupMediator :: EnableOrDisableItems : Verification value is NULL");
                        return;
                    }
                }
            }
        }
        #endregion Private Instance Methods
    }
}
