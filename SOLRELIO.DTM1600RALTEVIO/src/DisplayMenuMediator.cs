/*
 * Widget mediators that react to subscription, read, write and value-change events by enabling,
 * disabling, showing or hiding controls and by keeping device and widget values in step.
 * DisplayMenuMediator converts between the device's TotalizerResetOptionCode_CT (a code from 0 to
 * 3) and two widget flags in both directions: device to widget when the subscription starts or a
 * device value changes, and widget to device just before the user's edits are written.
 * FillingMediator and BatchControlOptionsMediator set the enabled state of batch controls from
 * related values. FrequencyOpScalingMediator reads the scaling method asynchronously and shows
 * exactly one of three layouts for codes 0, 1 and 2.
 */
using System;
using System.Windows.Forms;
using System.Windows;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;

using SOLRELIO.DeviceUI.Mediators;
using NLog;
using Logger = NLog.Logger;


namespace SOLRELIO.DTM1600RALTEVIO
{
    public class DisplayMenuMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Last value of EnableDisplayTotalizerReset read from the device. It is refreshed at the
        /// start of SetResetOptions and SetDisplayOption and lets WriteDisplayTotalizerReset skip
        /// writes that would not change anything.
        /// </summary>
        private Boolean resetFromDisply = true;

        #region Constructors
        public DisplayMenuMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
        : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // _Log = handle to Widget Logger
            _Log = logger;
        }
        #endregion Constructors

        #region Public Member Methods

        /// <summary>
        /// Sets the enabled and visible state of the password-related controls from the
        /// subscription's first results.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler is not called here, and eventArgs itself is assumed to be non-null.
            if (_DeviceWidget == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("DisplayMenuMediator :: AfterSubscribe : DeviceWidget or eventArgs.Response or eventArgs.Response.ResultCollection is null");
                return;
            }

            bool totalizerResetCode, enableMenuSecurity, enableOfflineFilter;
            string res = string.Empty;
            string control = string.Empty;

            //Get the IControl objects
            var totInvPassCode = _DeviceWidget.GetControl("TotInvContextPwd");
            // All four controls must exist. If any one is missing, the handler returns before any
            // control is changed.
            if (totInvPassCode == null)
            {
                _Log.Error("DisplayMenuMediator :: AfterSubscribe : totInvPassCode is null");
                return;
            }

            var menuPasscode = _DeviceWidget.GetControl("EnableLDOAlarmScreenPassword");
            if (menuPasscode == null)
            {
                _Log.Error("DisplayMenuMediator :: AfterSubscribe : menuPasscode is null");
                return;
            }

            var totalInventoryContext = _DeviceWidget.GetControl("EnableDisplayTotInvPassword");
            if (totalInventoryContext == null)
            {
                _Log.Error("DisplayMenuMediator :: AfterSubscribe : totalInventoryContext is null");
                return;
            }

            var totalInventoryContextPasscode = _DeviceWidget.GetControl("TotInvStack");
            if (totalInventoryContextPasscode == null)
            {
                _Log.Error("DisplayMenuMediator :: AfterSubscribe : totalInventoryContextPasscode is null");
                return;
            }


            // Boolean.TryParse accepts only "True" or "False" in any letter case, so a value such
            // as "1" is logged as an error and stops the handler before the visibility settings
            // below.
            if (eventArgs.Response.ResultCollection.Contains("EnableDisplayTotInvPassword") && eventArgs.Response.ResultCollection["EnableDisplayTotInvPassword"].Value != null)
            {
                if (!Boolean.TryParse(eventArgs.Response.ResultCollection["EnableDisplayTotInvPassword"].Value.ToString(), out totalizerResetCode))
                {
                    _Log.Error("DisplayMenuMediator :: AfterSubscribe : Failed to parse the value");
                    return;
                }

                // The totalizer/inventory password control is enabled exactly when
                // EnableDisplayTotInvPassword is true. If that key is absent, the control keeps
                // its current state.
                totInvPassCode.Enabled = totalizerResetCode ? true : false;
            }

            // Both strings start empty. A missing or null key leaves its string empty, the parse
            // below fails, and visibility is left as it was.
            if (eventArgs.Response.ResultCollection.Contains("EnableDisplayOfflinePassword") && eventArgs.Response.ResultCollection["EnableDisplayOfflinePassword"].Value != null)
            {
                control = eventArgs.Response.ResultCollection["EnableDisplayOfflinePassword"].Value.ToString();
            }

            if (eventArgs.Response.ResultCollection.Contains("EnableOfflineMenuPassword") && eventArgs.Response.ResultCollection["EnableOfflineMenuPassword"].Value != null)
            {
                res = eventArgs.Response.ResultCollection["EnableOfflineMenuPassword"].Value.ToString();
            }

            bool resFlag = Boolean.TryParse(control, out enableMenuSecurity);
            if (!Boolean.TryParse(res, out enableOfflineFilter) || !resFlag)
            {
                _Log.Error("DisplayMenuMediator :: AfterSubscribe : Failed to parse the value");
                return;
            }

            // The three controls are hidden only when both flags are false. If either the offline
            // filter or menu security is true, they are all shown.
            if (!enableOfflineFilter)
            {
                if (!enableMenuSecurity)
                {
                    menuPasscode.Visible = false;
                    totalInventoryContext.Visible = false;
                    totalInventoryContextPasscode.Visible = false;
                }
                else
                {
                    menuPasscode.Visible = true;
                    totalInventoryContext.Visible = true;
                    totalInventoryContextPasscode.Visible = true;
                }
            }
            else
            {
                menuPasscode.Visible = true;
                totalInventoryContext.Visible = true;
                totalInventoryContextPasscode.Visible = true;
            }
        }

        /// <summary>
        /// The base subscription is set up first, then the widget flags are filled from the
        /// device's current reset option code.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            SetResetOptions();
        }
        /// <summary>
        /// Every device value change, whatever the item, runs both mapping passes, so each change
        /// costs two device reads of each value.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            SetResetOptions();
            SetDisplayOption();
        }
        #endregion Public Member Methods

        /// <summary>
        /// Device-to-widget mapping. The code splits into the two flags as code = CT + 2 × Digital:
        /// "2" sets only the digital-communication flag, and "3" sets both. The CT flag is also
        /// written to the device's EnableDisplayTotalizerReset when it differs from the value just
        /// read.
        /// </summary>
        internal void SetResetOptions()
        {
            // Reading the code as a string means only the exact texts "0" to "3" match a case.
            string resetCode = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            resetFromDisply = Device.ReadValue<bool>("EnableDisplayTotalizerReset");

            switch (resetCode)
            {
                case "0":
                    WriteDisplayTotalizerReset(false);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);

                    break;
                case "1":
                    WriteDisplayTotalizerReset(true);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);

                    break;
                case "2":
                    WriteDisplayTotalizerReset(false);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);

                    break;
                case "3":
                    WriteDisplayTotalizerReset(true);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);

                    break;
                // Any other code, including null, leaves both widget flags and the device
                // untouched.
                default:
                    break;
            }
            // Hot items are cleared on every call, including the default case, so the flags set
            // above are not left marked for the next write.
            _DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// Does the same reads, mapping and hot-item clearing as SetResetOptions, and runs right
        /// after it on each device value change.
        /// </summary>
        internal void SetDisplayOption()
        {
            string resetCode = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            resetFromDisply = Device.ReadValue<bool>("EnableDisplayTotalizerReset");

            switch (resetCode)
            {
                case "0":
                    WriteDisplayTotalizerReset(false);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);

                    break;
                case "1":
                    WriteDisplayTotalizerReset(true);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);

                    break;
                case "2":
                    WriteDisplayTotalizerReset(false);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);

                    break;
                case "3":
                    WriteDisplayTotalizerReset(true);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);

                    break;
                default:
                    break;
            }
            _DeviceWidget.ClearAllHotItems();
        }


        /// <summary>
        /// Writes only when a device is present and the requested value differs from the cached
        /// resetFromDisply. The write's status is not checked.
        /// </summary>
        private void WriteDisplayTotalizerReset(bool value)
        {
            if (Device != null && (resetFromDisply != value))
            {
                Device.Write("EnableDisplayTotalizerReset", value);
            }
        }
        
		/// <summary>
		/// Widget-to-device mapping, the reverse of SetResetOptions: the two widget flags are
		/// combined into code = CT + 2 × Digital and written to TotalizerResetOptionCode_CT, and
		/// the CT flag is also written to EnableDisplayTotalizerReset.
		/// </summary>
		public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            StatusCode resChanged = StatusCode.Good;
            ItemValueCollection hotItemsGet = _DeviceWidget.GetHotItems();
            ItemValueCollection hotItemsCD = _DeviceWidget.GetHotItemsBySource("Screen");

            // With no pending hot items, from any source or from "Screen", there is nothing to
            // convert and no device write happens.
            if (hotItemsGet.Count == 0 && hotItemsCD.Count == 0)
                return;

            DataItem enableDispTotalReset = _DeviceWidget.GetItem("EnableDisplayTotalizerResetCT");
            DataItem enableDispViaDigital = _DeviceWidget.GetItem("EnableDisplayTotalizerResetViaDigitalcommunication");

            // If either flag item is missing from the widget, no write is made and no dialog is
            // shown.
            if (enableDispTotalReset != null && enableDispViaDigital != null)
            {
                // A flag counts as set only when its value's text is "True" or "1". Any other
                // text, for example "0" or "False", means not set.
                bool enableDispTotalResetB = ((enableDispTotalReset.Value.ToString() == "True") || (enableDispTotalReset.Value.ToString() == "1")) ? true : false;
                bool enableDispViaDigitalB = ((enableDispViaDigital.Value.ToString() == "True") || (enableDispViaDigital.Value.ToString() == "1")) ? true : false;


                // Exactly one of the four blocks below runs for each combination of the two flags.
                // For example, CT set and digital not set writes code 1 and then true to
                // EnableDisplayTotalizerReset.
                if (enableDispViaDigitalB == false && enableDispTotalResetB == false)
                {
                    resChanged = TotalizerResetOptionCode(0);
                    WriteDisplayTotalizerResetStatus(false);
                }

                if (enableDispViaDigitalB == false)
                {
                    if (enableDispTotalResetB == true)
                    {
                        resChanged = TotalizerResetOptionCode(1);
                        WriteDisplayTotalizerResetStatus(true);
                    }
                }

                if (enableDispViaDigitalB == true && enableDispTotalResetB == false)
                {
                    resChanged = Device.Write("TotalizerResetOptionCode_CT", 2);
                    WriteDisplayTotalizerResetStatus(false);
                }
                if (enableDispViaDigitalB == true)
                {
                    if (enableDispTotalResetB == true)
                    {
                        resChanged = Device.Write("TotalizerResetOptionCode_CT", 3);
                        WriteDisplayTotalizerResetStatus(true);
                    }
                }

                // The outcome depends only on the option-code write. The status of the
                // EnableDisplayTotalizerReset write is not kept. On success the two flag hot items
                // are cleared, and on failure a resource-keyed information dialog is shown and the
                // hot items stay.
                if (StatusCode.IsGood(resChanged))
                {
                    _DeviceWidget.ClearHotItem("EnableDisplayTotalizerResetCT");
                    _DeviceWidget.ClearHotItem("EnableDisplayTotalizerResetViaDigitalcommunication");
                }
                else
                    _DeviceWidget.Device.ShowUserDialog("res_TransmitterRejected", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Information, SOLRELIOMessageBoxDefaultButton.Button1, false);
            }
        }
        
		/// <summary>
		/// Returns StatusCode.Bad without writing when there is no device. Otherwise it returns the
		/// device's write status.
		/// </summary>
		private StatusCode WriteDisplayTotalizerResetStatus(bool value)
        {
            if (Device != null)
            {
                return Device.Write("EnableDisplayTotalizerReset", value);
            }
            return StatusCode.Bad;
        }
        /// <summary>
        /// Writes the combined option code (0 to 3) and returns StatusCode.Bad when there is no
        /// device.
        /// </summary>
        private StatusCode TotalizerResetOptionCode(int value)
        {
            if (Device != null)
            {
                return Device.Write("TotalizerResetOptionCode_CT", value);
            }
            return StatusCode.Bad;
        }
    }

    #region FillingWidgetMediator
    /// <summary>
    /// Keeps the fixed AOC valve and the batch preset enable control editable only when the related
    /// values allow it, and re-checks after both device and user changes.
    /// </summary>
    public class FillingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructor
        public FillingMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
         : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion constructor

        #region overrides
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        /// <summary>
        /// A missing widget ends the handler after the base call. Otherwise the enabled states are
        /// re-evaluated on every device change.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (_DeviceWidget == null)
            {
                return;
            }
            EnableDisableFixed();
            // When the device changes the preset configuration index, the hot state of the preset
            // enable item is cleared, so that value is no longer marked for the next write.
            if (eventArgs != null && eventArgs.Item.Name != null && eventArgs.Item.Name == "DiscreteBatchPresetConfigIndex")
            {
                _DeviceWidget.ClearHotItem("DiscreteBatchPresetXEnable");
            }
        }
        /// <summary>
        /// Passes the index values 1 through 5 and the preset enable control name to the widget's
        /// match-one helper.
        /// </summary>
        private void EnableDisableControls()
        {
            _DeviceWidget.EnableOrDisableIfValueMatchOne<int>("DiscreteBatchPresetConfigIndex", new[] { 1, 2, 3, 4, 5 }
                , new[] { "DiscreteBatchPresetXEnable" }
                );
        }

        /// <summary>
        /// Nothing changes unless all five items exist and have values.
        /// DiscreteBatchCurrentPresetNumber must also be present, even though its value is not used
        /// here.
        /// </summary>
        private void EnableDisableFixed()
        {
            DataItem AOCMethodCode = _DeviceWidget.GetItem("AOCMethodCode");
            DataItem fixedAOCVal = _DeviceWidget.GetItem("FixedAOCValve");
            DataItem indexBatchPreset = _DeviceWidget.GetItem("DiscreteBatchCurrentPresetNumber");
            DataItem DiscreteBatchPresetConfigIndex = _DeviceWidget.GetItem("DiscreteBatchPresetConfigIndex");
            DataItem DiscreteBatchPresetXEnable = _DeviceWidget.GetItem("DiscreteBatchPresetXEnable");

            if (AOCMethodCode != null && AOCMethodCode.Value != null &&
                fixedAOCVal != null && fixedAOCVal.Value != null &&
                indexBatchPreset != null && indexBatchPreset.Value != null &&
                DiscreteBatchPresetConfigIndex != null && DiscreteBatchPresetConfigIndex.Value != null &&
                DiscreteBatchPresetXEnable != null && DiscreteBatchPresetXEnable.Value != null)
            {
                // Only an AOC method code of exactly 1 enables the fixed valve. A code of 0 or 2,
                // for example, disables it. Convert.ToInt16 throws for values outside the Int16
                // range.
                if (Convert.ToInt16(AOCMethodCode.Value) == 1)
                {
                    fixedAOCVal.Enabled = true;
                }
                else
                {
                    fixedAOCVal.Enabled = false;
                }
                // Index 0 disables the preset enable control, and any other index enables it.
                if (Convert.ToInt16(DiscreteBatchPresetConfigIndex.Value) == 0)
                {
                    DiscreteBatchPresetXEnable.Enabled = false;
                }
                else
                {
                    DiscreteBatchPresetXEnable.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Passes the preset enable item with the value true and the current preset number control
        /// to the widget's equals-to helper.
        /// </summary>
        private void EnableDisbaleCurrentPresetNumber()
        {            //makes Current preset# editable based on DiscreteBatchPresetXEnable[Indexing the desired recipe] Value
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<bool>("DiscreteBatchPresetXEnable", true,
               new[] { "DiscreteBatchCurrentPresetNumber" }
               );
        }

        /// <summary>
        /// Re-evaluating on user edits keeps the enabled states in step with unsaved values, not
        /// only with values read from the device.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnableDisableFixed();
        }
        #endregion overrides



    }
    #endregion

    /// <summary>
    /// Enables or disables three batch controls from three boolean options when the subscription
    /// delivers its first results.
    /// </summary>
    public class BatchControlOptionsMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructor
        public BatchControlOptionsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
               : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }
        #endregion

        #region overrides
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // eventArgs.Response itself is checked before ResultCollection is read.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || _DeviceWidget == null)
            {
                _Log.Error("BatchControlOptionsMediator :: AfterSubscribe : eventArgs or eventArgs.Response.ResultCollection or _DeviceWidget is null.");
                return;
            }
            // If any of the three keys is absent or null, the handler returns without logging and
            // without changing any control.
            if (eventArgs.Response.ResultCollection.Contains("IgnoreSourceAlert") && eventArgs.Response.ResultCollection["IgnoreSourceAlert"].Value != null &&
                eventArgs.Response.ResultCollection.Contains("OverrunAlert") && eventArgs.Response.ResultCollection["OverrunAlert"].Value != null &&
                eventArgs.Response.ResultCollection.Contains("TargetChangeOperation") && eventArgs.Response.ResultCollection["TargetChangeOperation"].Value != null)
            {
                bool ignoreSourceAlert, overrunAlert, targetChangeOperation;

                bool res = Boolean.TryParse(eventArgs.Response.ResultCollection["IgnoreSourceAlert"].Value.ToString(), out ignoreSourceAlert);
                bool resOverRun = Boolean.TryParse(eventArgs.Response.ResultCollection["OverrunAlert"].Value.ToString(), out overrunAlert);

                // All three values are parsed before any control is looked up, so a bad value for
                // any of them stops the handler with no control changed.
                if (!Boolean.TryParse(eventArgs.Response.ResultCollection["TargetChangeOperation"].Value.ToString(), out targetChangeOperation))
                {
                    _Log.Error("BatchControlOptionsMediator :: AfterSubscribe : resTarget is null");
                    return;
                }

                if (!res || !resOverRun)
                {
                    _Log.Error("BatchControlOptionsMediator :: AfterSubscribe : res or resOverRun is null");
                    return;
                }

                IControl faultAlertDelay = _DeviceWidget.GetControl("FaultAlertDelay");
                if (faultAlertDelay == null)
                {
                    _Log.Error("BatchControlOptionsMediator :: AfterSubscribe : faultAlertDelay is null");
                    return;
                }

                IControl overrunAlertPoint = _DeviceWidget.GetControl("OverrunAlertPoint");
                if (overrunAlertPoint == null)
                {
                    _Log.Error("BatchControlOptionsMediator :: AfterSubscribe : overrunAlertPoint is null");
                    return;
                }

                IControl currentTarget = _DeviceWidget.GetControl("DiscreteBatchCurrentTarget");
                if (currentTarget == null)
                {
                    _Log.Error("BatchControlOptionsMediator :: AfterSubscribe : currentTarget is null");
                    return;
                }

                // FaultAlertDelay follows IgnoreSourceAlert and OverrunAlertPoint follows
                // OverrunAlert. The current target control is the inverse: when
                // TargetChangeOperation is "True", it is disabled.
                faultAlertDelay.Enabled = ignoreSourceAlert ? true : false;
                overrunAlertPoint.Enabled = overrunAlert ? true : false;
                currentTarget.Enabled = targetChangeOperation ? false : true;
            }
        }
        #endregion  overrides

    }

    /// <summary>
    /// Shows the layout that matches the frequency output scaling method and hides the other two.
    /// </summary>
    internal class FrequencyOpScalingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructors
        public FrequencyOpScalingMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
        : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // _Log = handle to Widget Logger
            _Log = logger;
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// The layouts are set once at start-up and again after every device or user value change,
        /// each time through a fresh asynchronous read.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            FrequencyOutputScalingMethodSelect();
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            FrequencyOutputScalingMethodSelect();
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            FrequencyOutputScalingMethodSelect();
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// The read result is handled in a callback that runs later, so the widget and its device
        /// are checked again inside it before use.
        /// </summary>
        private void FrequencyOutputScalingMethodSelect()
        {
            ItemCollection items = new ItemCollection();
            items.Add(new Item("FrequencyOutputScalingMethod"));

            _DeviceWidget.Device.ReadAsync(new OperationContext(), items, readResponse =>
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null || readResponse.ResultCollection == null ||
                    readResponse.ResultCollection.Contains("FrequencyOutputScalingMethod") != true)
                {
                    _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : Failed to FrequencyOutputScalingMethod value");
                    return;
                }

                ItemValueResultCollection res = readResponse.ResultCollection;
                if (res == null || res.Contains("FrequencyOutputScalingMethod") != true || res["FrequencyOutputScalingMethod"].Value == null)
                {
                    _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : Failed to FrequencyOutputScalingMethod value");
                    return;
                }
                // The value is converted from its text form. Text that is not a number in the
                // Int16 range throws inside the callback.
                int val = Convert.ToInt16(res["FrequencyOutputScalingMethod"].Value.ToString());
                switch (val)
                {
                    // Codes 0, 1 and 2 each make exactly one layout visible. Any other code leaves
                    // all three layouts as they were.
                    case 0:
                        _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethodZero layout ENABLED");
                        ShowOrHideLayout("FoScalingMethodZero", true);
                        ShowOrHideLayout("FoScalingMethodOne", false);
                        ShowOrHideLayout("FoScalingNone", false);
                        break;
                    case 1:
                        _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingMethodOne layout ENABLED");
                        ShowOrHideLayout("FoScalingMethodOne", true);
                        ShowOrHideLayout("FoScalingMethodZero", false);
                        ShowOrHideLayout("FoScalingNone", false);
                        break;
                    case 2:
                        _Log.Debug("FrequencyOpScalingMediator :: FrequencyOutputScalingMethodSelect : FoScalingNone layout ENABLED");
                        ShowOrHideLayout("FoScalingNone", true);
                        ShowOrHideLayout("FoScalingMethodOne", false);
                        ShowOrHideLayout("FoScalingMethodZero", false);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// A missing layout control is logged and skipped. The other calls in the same switch case
        /// still run.
        /// </summary>
        private void ShowOrHideLayout(string layout, bool value)
        {
            IControl IAHHControl = _DeviceWidget.GetControl(layout);

            if (IAHHControl == null)
            {
                _Log.Error("FrequencyOpScalingMediator :: ShowOrHideLayout : verification is NULL");
                return;
            }
            IAHHControl.Visible = value;
        }
        #endregion Private Methods
    }

}
