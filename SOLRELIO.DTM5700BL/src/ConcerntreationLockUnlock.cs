/*
 * Keeps the curve-related fields of a concentration widget in step with the device item
 * EnableLockedEDCurves. When subscription starts, EnableOrDisableControls reads that item from the
 * device and, when it equals 1, turns off seven controls. Later device or user changes to the same
 * item go through EnableDisableControls. It disables or enables the CURVENAME and
 * EnhancedDensityMode items and, on a value other than 1, re-enables six controls. Separately,
 * each added data item makes SetActiveCurveEnumItem read ActiveCalculationCurve from the device
 * and copy the result onto the widget.
 */
using System;
using Client = SOLRELIO.Client;
using Common = SOLRELIO.Common;
using DeviceUI = SOLRELIO.DeviceUI;
using Data = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using Util = SOLRELIO.Util;
using System.Diagnostics.CodeAnalysis;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Global Mediator for the Concerntration Lock Unlcok edit control
    /// </summary>
    internal class ConcerntreationLockUnlock : WidgetMediatorBase
    {
        #region Constructors

        public ConcerntreationLockUnlock(string name, UI.IWidgetController dataConfiguration, Common.WidgetDefinition widgetDefinition,
                                      Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Stores the logger in the base-class field that the mediator logs through.
            _Log = logger;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Device Value Changed event for Concerntration Lock Unlock
        /// </summary>
        public override void DeviceValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            // The base handler runs first; only a change to EnableLockedEDCurves then triggers a
            // re-evaluation, and changes to other items are ignored here.
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null && eventArgs.Item.Name == "EnableLockedEDCurves")
            {
                EnableDisableControls();
            }
        }

        /// <summary>
        /// User Value Changed event for Concerntration Lock Unlock
        /// </summary>
        public override void UserValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            // User edits take the same path as device changes, so toggling EnableLockedEDCurves in
            // the UI re-evaluates the fields from the widget's own value.
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null && eventArgs.Item.Name == "EnableLockedEDCurves")
            {
                EnableDisableControls();
            }
        }

        /// <summary>
        /// Initialize subscription event for Concerntration Lock Unlock
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Runs after the base subscription setup, and the initial state comes from a fresh
            // device read rather than from the widget's cached item.
            EnableOrDisableControls();
        }

        /// <summary>
        /// Data items added event for Concerntration Lock Unlock mediator
        /// </summary>
        public override void DataItemAdded(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            // Every added item triggers a read of ActiveCalculationCurve, not only when that item
            // itself is added.
            SetActiveCurveEnumItem();
        }

        /// <summary>
        /// Read the active calculation curve from the device and set it on the widget
        /// </summary>
        private void SetActiveCurveEnumItem()
        {
            // Without a widget bound to a device there is nothing to read.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            Data.DataItem item = _DeviceWidget.GetItem("ActiveCalculationCurve");
            
            // Only an enum-typed ActiveCalculationCurve is read; a null or non-enum item skips the
            // read entirely.
            if (item is Data.EnumDataItem)
            {
                Data.ItemCollection itemCol = new Data.ItemCollection();
                itemCol.Add(new Data.Item("ActiveCalculationCurve"));
                Common.OperationContext context = new Common.OperationContext()
                {
                    SessionID = _DeviceWidget.SessionID
                };

                // Reads through the mediator's Device property using the widget's session. The
                // callback can run after this method returns, so Device, the response and
                // _DeviceWidget are checked again inside it.
                Device.ReadAsync(context, itemCol, (Client.ReadResponse readResponse) =>
                {
                    if (Device != null && readResponse != null && readResponse.ResultCollection != null && _DeviceWidget != null)
                    {
                        if (readResponse.ResultCollection.Contains("ActiveCalculationCurve"))
                        {
                            // Writes the value read from the device into the widget, replacing
                            // whatever it held before.
                            _DeviceWidget.SetValue("ActiveCalculationCurve", readResponse.ResultCollection["ActiveCalculationCurve"].Value);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Enable or disable fields based on enhanced density mode set values
        /// </summary>
        private void EnableDisableControls()
        {
            // Works from the value the widget currently holds, not from a device read; a null item
            // or value leaves every field as it is.
            Data.DataItem enItem = _DeviceWidget.GetItem("EnableLockedEDCurves");
            if (enItem != null && enItem.Value != null)
            {
                // A value of 1 locks, and the curve name and density mode items become read-only.
                // Any other value, for example 0, unlocks them.
                if (Convert.ToInt16(enItem.Value) == 1)
                {
                    _DeviceWidget.DisableItem("CURVENAME");
                    _DeviceWidget.DisableItem("EnhancedDensityMode");
                }
                else
                {
                    _DeviceWidget.EnableItem("CURVENAME");
                    _DeviceWidget.EnableItem("EnhancedDensityMode");
                    // Only the unlock path touches these six controls, undoing the lock applied at
                    // subscription; the lock path above disables items, not controls.
                    foreach (string controlName in new[] { "REF_TEMP", "WATERREFTEMP", "WATERREFDENS", "CONCUNITCODE", "CONCUNITSTRING", "EXTRAPALARMLIMIT" })
                    {
                        _DeviceWidget.EnableControl(_DeviceWidget.GetControl(controlName));
                    }
                }
            }
        }

        /// <summary>
        /// Enable or disable fields based on enhanced density mode set values
        /// </summary>
        private void EnableOrDisableControls()
        {
            // Same guard as SetActiveCurveEnumItem: with no widget or device the read is not
            // issued.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            Data.ItemCollection itemCol = new Data.ItemCollection();
            itemCol.Add(new Data.Item("EnableLockedEDCurves"));

            // Reads through the widget's AsyncIO at normal priority with the widget's session.
            _DeviceWidget.AsyncIO.ReadAsync(new Common.OperationContext { Priority = Common.OperationPriority.Normal, SessionID = _DeviceWidget.SessionID },
            itemCol,
            (Client.ReadResponse readResponse) =>
            {
                // Checked again because the widget or device may be gone by the time the response
                // arrives.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    return;
                }
                // A bad status or missing result collection leaves all controls unchanged.
                if (readResponse != null && readResponse.ResultCollection != null && Common.StatusCode.IsGood(readResponse.Status))
                {
                    if (readResponse.ResultCollection.Contains("EnableLockedEDCurves"))
                    {
                        object value = readResponse.ResultCollection["EnableLockedEDCurves"].Value;
                        // Compared as a double here, so a value of 1 or 1.0 both count as locked.
                        if (_DeviceWidget != null && value != null && Convert.ToDouble(value) == 1)
                        {
                            UI.IControl refTemp = _DeviceWidget.GetControl("REF_TEMP");
                            UI.IControl waterRefTemp = _DeviceWidget.GetControl("WATERREFTEMP");
                            UI.IControl waterRefDens = _DeviceWidget.GetControl("WATERREFDENS");
                            UI.IControl concUnitCode = _DeviceWidget.GetControl("CONCUNITCODE");
                            UI.IControl concUnitString = _DeviceWidget.GetControl("CONCUNITSTRING");
                            UI.IControl extrapAlarmLimit = _DeviceWidget.GetControl("EXTRAPALARMLIMIT");
                            UI.IControl curveName = _DeviceWidget.GetControl("CURVENAME");
                            // All seven controls must exist; if any one of them is missing, none
                            // is disabled.
                            if (refTemp != null && waterRefTemp != null && waterRefDens != null && concUnitCode != null && concUnitString != null && extrapAlarmLimit != null && curveName != null)
                            {
                                // The chained assignment sets Enabled to false on all seven
                                // controls in one statement.
                                refTemp.Enabled = waterRefTemp.Enabled = waterRefDens.Enabled = concUnitCode.Enabled = concUnitString.Enabled = extrapAlarmLimit.Enabled = curveName.Enabled = false;
                            }
                        }
                    }
                }
            });
        }
        #endregion Methods
    }
}
