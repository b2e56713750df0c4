/*
 * Adjusts the widget's controls when subscribed values arrive and when device values change.
 * AfterSubscribe shows a note layout for one density unit code and sets the enabled state of the
 * flow calibration pressure control from the pressure compensation flag. DeviceValueChanged
 * rebuilds the standard or special volume flow unit drop-down when enable_api changes, then
 * re-evaluates the pressure note through EnableDisablePressureNote. UpdateRelatedItems,
 * UpdateUnits and SetUnitDataItemForItem refresh dependent items and apply density units to text
 * controls.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// The Post action mediator class for the DTM1600RALTEVIO Widget
    /// </summary>
    class PostActionMediator : WidgetMediatorBase
    {
        #region Private Fields

        /// <summary>
        /// Holds the controller passed to the constructor; the base class receives the same object.
        /// </summary>
        private IWidgetController Controller;

        #endregion // Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PostActionMediator class.
        /// </summary>
        /// <param name="name">Name of this PostActionMediator.</param>
        /// <param name="dataConfiguration">The data configuration corresponding to the PostActionMediator.</param>
        /// <param name="widgetDefinition">The widget definition corresponding to PostActionMediator.</param>
        /// <param name="logger">Instance of Logger.</param>
        public PostActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            Controller = dataConfiguration;
            _Log = logger;
        }

        #endregion // Constructors

        #region Public Methods

        /// <summary>
        /// This method is used to update related items
        /// </summary>
        /// <param name="eventArgs">Event Arguments</param>
        private void UpdateRelatedItems(Client.DataItemEventArgs eventArgs)
        {
            // The widget, its device and the base class Device must all be present before any
            // refresh is requested.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || base.Device == null)
            {
                _Log.Error("PostActionMediator :: UpdateRelatedItems : Verification value is NULL");
                return;
            }

            // The three name checks are independent, but an item name can match at most one of
            // them, so each call issues at most one refresh.
            if (eventArgs.Item.Name == "DensityUnitCode")
            {
                // While changes in unit, unit code and low density cutoff, density offset should show correctly
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("SNS_LowDensityCutoff"));
                itemCollection.Add(new Item("DEN_DensityOffset"));
                _DeviceWidget.RefreshAsync(itemCollection);
            }
            if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                // While changes in PrimaryOutputFaultCode, maOutput1FailedMode drop down should show correctly
                ItemCollection itemCollection = new ItemCollection();               
                itemCollection.Add(new Item("PrimaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(itemCollection);
            }

            if (eventArgs.Item.Name == "SecondaryOutputFaultCode")
            {
                // While changes in SecondaryOutputFaultCode, maOutput2FailedMode drop down should show correctly
                ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("SecondaryMaOutputFaultSetting"));
                _DeviceWidget.RefreshAsync(itemCollection);
            }

        }

        /// <summary>
        /// This method is used to update unit
        /// </summary>
        /// <param name="eventArgs">Event Arguments</param>
        private void UpdateUnits(Client.DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || base.Device == null)
            {
                _Log.Error("PostActionMediator :: UpdateUnits : Verification value is NULL");
                return;
            }

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "DensityUnitCode")
            {
                // The current enumeration entry's name is used as a variable definition name. That
                // definition's Unit string becomes the unit shown on both density text controls.
                EnumDataItem enumBase = eventArgs.Item as EnumDataItem;
                if (enumBase.CurrentEnumDataValue != null)
                {
                    VariableDefinition variable = base.Device.GetVariableDefinition(enumBase.CurrentEnumDataValue.Name);
                    if (variable != null)
                    {
                        SetUnitDataItemForItem("SNS_LowDensityCutoff", variable.Unit);
                        SetUnitDataItemForItem("DEN_DensityOffset", variable.Unit);
                        // The widget is refreshed once, after both units are set, rather than
                        // after each one.
                        _DeviceWidget.RefreshSync();
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to Set the Unit Data Item For Item
        /// </summary>
        /// <param name="itemName">Item Name</param>
        /// <param name="unit">Unit</param>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || base.Device == null)
            {
                _Log.Error("PostActionMediator :: SetUnitDataItemForItem : Verification value is NULL");
                return;
            }

            IControl controlBase = _DeviceWidget.GetControl(itemName);
            // Only TextControl instances take a unit; a missing control or any other control type
            // is skipped without logging.
            if (controlBase is TextControl)
            {
                TextControl textControl = controlBase as TextControl;
                if (textControl != null)
                {
                    if (!string.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        // A null or empty unit is logged at info level and passed on as an empty
                        // string, so the control is still given a unit value rather than keeping
                        // its previous one.
                        _Log.Info(string.Format("PostActionMediator :: SetUnitDataItemForItem : {0} unit is empty", itemName));
                        textControl.SetUnitDataItem("");
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to handle the after subscribe Event.
        /// </summary> 
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">Event Arguments</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            // val stays false when PressureCompEnable is missing, null or not parseable by
            // bool.TryParse, which accepts only "True" or "False" in any case. A value such as "1"
            // therefore leaves the flow calibration pressure control disabled when gas
            // linearisation is enabled.
            bool val = false;
            // The event is cast to ResultValueItemsEventArgs without a type check, so any other
            // event type throws InvalidCastException here.
            if (_DeviceWidget == null || ((Client.ResultValueItemsEventArgs)eventArgs).Response == null || ((Client.ResultValueItemsEventArgs)eventArgs).Response.ResultCollection == null)
            {
                _Log.Error("PostActionMediator :: AfterSubscribe : DeviceWidget is null");
                return;
            }

            if (((Client.ResultValueItemsEventArgs)eventArgs).Response.ResultCollection.Contains("PressureCompEnable") && ((Client.ResultValueItemsEventArgs)eventArgs).Response.ResultCollection["PressureCompEnable"].Value != null)
            {
                bool.TryParse(((Client.ResultValueItemsEventArgs)eventArgs).Response.ResultCollection["PressureCompEnable"].Value.ToString(), out val);
            }

            IControl stackLayoutSGU = _DeviceWidget.GetControl("LayoutSGUnote");
            DataItem densityUnitCode = _DeviceWidget.GetItem("DensityUnitCode");
            // The note layout is updated only when the unit code item, its value and the control
            // all exist. It is visible exactly when the unit code's string form is "90", and
            // hidden otherwise.
            if (densityUnitCode != null && densityUnitCode.Value != null && stackLayoutSGU != null)
            {
                (stackLayoutSGU as StackLayout).Visible = densityUnitCode.Value.ToString() == "90" ? true : false;
            }

            // A missing FlowCalibPressure control ends the handler after the note has already been
            // updated.
            IControl flowCalibPressure = _DeviceWidget.GetControl("FlowCalibPressure");
            if (flowCalibPressure == null)
            {
                _Log.Error("PostActionMediator :: AfterSubscribe : flowCalibPressure is null");
                return;
            }

            // When the gas linearisation feature is off, the control's enabled state is left as it
            // was.
            if (base.Device.IsFeatureEnabled("IsGasLinearisationEnabled"))
            {
                flowCalibPressure.Enabled = val ? true : false;
            }
        }

        /// <summary>
        /// This method is used to handle the device value change event.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">Event Arguments</param>
        public override void DeviceValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
            {
                _Log.Error("PostActionMediator :: DeviceValueChanged : eventArgs or eventArgs.Item or eventArgs.Item.Name is null");
                return;
            }

            // Only the enable_api item triggers the drop-down rebuild; every other change goes
            // straight to the pressure note update.
            if (eventArgs.Item.Name == "enable_api")
            {
                // After changes of api enable and sp enable only has to clear the drop down
                EnumDataItem stdOrSpeControl = _DeviceWidget.GetItem("StdOrSpclVolumeFlowRateUnitCode") as EnumDataItem;
                if (stdOrSpeControl != null && stdOrSpeControl.DeviceValue != null)
                {
                    ushort value;
                    // The current device value is parsed before the enumeration is cleared, so the
                    // same selection can be restored afterwards. A parse failure returns early and
                    // also skips EnableDisablePressureNote for this change.
                    if (!ushort.TryParse(stdOrSpeControl.DeviceValue.ToString(), out value))
                    {
                        _Log.Error("PostActionMediator :: DeviceValueChanged : Failed to parse the value.");
                        return;
                    }

                    // Clearing and then refreshing rebuilds the entries; the saved code is written
                    // back afterwards to reselect it in the rebuilt list.
                    stdOrSpeControl.Enumeration.Clear();
                    stdOrSpeControl.RefreshEnumItems();

                    stdOrSpeControl.SetDeviceValue(new ItemValueResult
                    {
                        Name = "StdOrSpclVolumeFlowRateUnitCode",
                        Value = value
                    });
                }
            }

            // Runs on every value change that passes the null checks, not only for enable_api.
            EnableDisablePressureNote();
        }

        /// <summary>
        /// This method is used to enable or disable pressure note.
        /// </summary>
        private void EnableDisablePressureNote()
        {
            // Nothing happens if the note control is missing or is not a StackLayout.
            IControl stackLayoutSMV = _DeviceWidget.GetControl("LayoutSMVnote");
            if (stackLayoutSMV == null)
            {
                return;
            }

            StackLayout stackLayout = stackLayoutSMV as StackLayout;
            if (stackLayout == null)
            {
                return;
            }

            // Any nonzero pressure effect reading counts the same as a licensed feature in the
            // check below.
            float par_SMV = _DeviceWidget.Device.ReadValue<float>("SNS_MF_Press_Effect");
            IControl pressureCompensation = _DeviceWidget.GetControl("PressureCompensation");

            // The note is hidden and pressure compensation enabled when that control exists and
            // either any of the four features is enabled or the pressure effect is nonzero.
            // Example: with all four features off, a reading of 0 shows the note and disables the
            // control, while a reading of 0.5 hides the note and enables it.
            if (pressureCompensation != null && (base.Device.IsFeatureEnabled("IsAPIEnabled") || base.Device.IsFeatureEnabled("IsTBRFeatureLicensed") || base.Device.IsFeatureEnabled("IsAPMTMRGasLicensed") || base.Device.IsFeatureEnabled("IsAPMManualOnlyLicensed") || par_SMV != 0))
            {
                stackLayout.Visible = false;
                _DeviceWidget.EnableControl(pressureCompensation);
            }
            else
            {
                stackLayout.Visible = true;
                _DeviceWidget.DisableControl(pressureCompensation);
            }
        }
        #endregion // Public Methods
    }
}
