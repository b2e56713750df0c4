/*
 * Keeps four totalizer panels in step with the device: it puts device-supplied names on the
 * ConfigTotalizer1 to 4 text controls and enables or disables each panel's start and stop controls
 * from its StartStopTotalizer status item. AfterSubscribe labels the panels from items the widget
 * already holds. InitializeSubscription fetches the same label items with one background read and
 * applies them when the reply arrives. AfterSubscribe and AfterReadItems both recompute the button
 * states. All methods work through the base class's _DeviceWidget and Device, and every guard logs
 * and returns instead of throwing, so a missing item or control leaves that panel as it was.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    internal class Totalizer1to4Mediator : WidgetMediatorBase
    {
        public Totalizer1to4Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Every guard below logs through _Log, so it is assigned from the logger argument
            // here.
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base handler runs first. Then the button states of all four panels are
            // recomputed from the widget's current status items.
            base.AfterReadItems(source, eventArgs);

            ShowProgressOfInventory();
        }


        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Each call maps one device label item to its panel's text control. A missing item or
            // value leaves that panel's text unchanged and logs an error.
            SetDeviceDynamicLabel("Totalizer1Devicelabel", "ConfigTotalizer1");
            SetDeviceDynamicLabel("Totalizer2Devicelabel", "ConfigTotalizer2");
            SetDeviceDynamicLabel("Totalizer3Devicelabel", "ConfigTotalizer3");
            SetDeviceDynamicLabel("Totalizer4Devicelabel", "ConfigTotalizer4");

            // Button states are set after the labels, from the status items the widget holds at
            // this point.
            ShowProgressOfInventory();
        }

        /// <summary>
        /// Panels are handled independently, so a missing status item or control for one panel does
        /// not stop the others from being updated.
        /// </summary>
        private void ShowProgressOfInventory()
        {
            ShowInProgress("StartStopTotalizer1", "StartTotalizer1", "StopTotalizer1");
            ShowInProgress("StartStopTotalizer2", "StartTotalizer2", "StopTotalizer2");
            ShowInProgress("StartStopTotalizer3", "StartTotalizer3", "StopTotalizer3");
            ShowInProgress("StartStopTotalizer4", "StartTotalizer4", "StopTotalizer4");
        }

        /// <summary>
        /// A status of exactly 1 counts as running. Running disables start and enables stop, unless
        /// the device has secure mode, which disables both. Anything else counts as stopped,
        /// including a missing item or a null value, and enables start and disables stop. Example:
        /// status 0 gives Start enabled and Stop disabled, and status 1 with secure mode gives both
        /// disabled.
        /// </summary>
        private void ShowInProgress(string variableName, string enableControl, string disableControl)
        {
            if (_DeviceWidget == null || Device == null)
            {
                _Log.Error("Totalizer1to4Mediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }
            var deviceStatus = _DeviceWidget.GetItem(variableName);
            // Convert.ToInt16 accepts numeric types and numeric strings such as "1". A value it
            // cannot convert, such as "abc" or 40000, throws an exception, and nothing here
            // catches it.
            if (deviceStatus != null && deviceStatus.Value != null && Convert.ToInt16(deviceStatus.Value) == 1)
            {
                EnableOrDisableControl(enableControl, false);
                // Secure mode is only consulted in the running case. In the stopped case the start
                // control is enabled regardless of it.
                if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    EnableOrDisableControl(disableControl, false);
                    return;
                }
                EnableOrDisableControl(disableControl, true);
            }
            else
            {
                EnableOrDisableControl(enableControl, true);
                EnableOrDisableControl(disableControl, false);
            }
        }

        /// <summary>
        /// Relies on the caller having already checked _DeviceWidget for null. A control name the
        /// widget does not resolve is logged and ignored.
        /// </summary>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl enableCtrl = _DeviceWidget.GetControl(controlName);
            if (enableCtrl == null)
            {
                _Log.Error("Totalizer1to4Mediator :: EnableOrDisableControl :verification value is NULL");
                return;
            }
            enableCtrl.Enabled = value;
        }

        /// <summary>
        /// The text comes from the item's DeviceValue, but Value must also be non-null. An item
        /// with a device value and no Value therefore leaves the label untouched.
        /// </summary>
        private void SetDeviceDynamicLabel(string deviceLabelName, string controlName)
        {
            if (_DeviceWidget == null)
            {
                _Log.Error("Totalizer1to4Mediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }
            DataItem dataItem = _DeviceWidget.GetItem(deviceLabelName);

            if (dataItem == null || dataItem.DeviceValue == null || dataItem.Value == null)
            {
                _Log.Error("Totalizer1to4Mediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }

            // Surrounding whitespace is dropped, so "  Flow A  " becomes "Flow A".
            var label = dataItem.DeviceValue.ToString().Trim();

            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("Totalizer1to4Mediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            // The label can only be set through a TextControl. Any other control type is logged
            // and skipped.
            TextControl textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("Totalizer1to4Mediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            textControl.SetLabel(label);
        }

        /// <summary>
        /// Unlike AfterSubscribe, this requests the four label items from the device instead of
        /// using the widget's held values. The reply handler applies them.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("Totalizer1Devicelabel"));
            items.Add(new Item("Totalizer2Devicelabel"));
            items.Add(new Item("Totalizer3Devicelabel"));
            items.Add(new Item("Totalizer4Devicelabel"));

            // The read is queued at low background priority within the widget's session.
            OperationContext context = new OperationContext() { Priority = OperationPriority.BackgroundLow, SessionID = _DeviceWidget.SessionID };
            _DeviceWidget.AsyncIO.ReadAsync(context, items, delegate(ReadResponse readResponse)
            {

                // The callback runs some time after the request, so the widget and device are
                // checked again before use.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
                    return;
                }
                // Labels are applied all or nothing. Unless the status is good and all four names
                // are in the result, no label changes and nothing is logged.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel"))
                {
                    // The fixed list keeps the order 1 to 4 and visits only the names checked
                    // above, so the default branch is never reached.
                    foreach (var item in new string[] { "Totalizer1Devicelabel", "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel" })
                    {
                        if (readResponse.ResultCollection[item].Value == null)
                        {
                            continue;
                        }
                        switch (item)
                        {
                            case "Totalizer1Devicelabel":
                                // A result whose Value is null is skipped before this switch.
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer1");
                                break;
                            case "Totalizer2Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer2");
                                break;
                            case "Totalizer3Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer3");
                                break;
                            case "Totalizer4Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer4");
                                break;
                            default:
                                break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Does the same control lookup and TextControl check as SetDeviceDynamicLabel, but takes
        /// text already extracted from the read reply. Callers must have checked _DeviceWidget
        /// first.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            IControl lblControl = _DeviceWidget.GetControl(controlName);
            if (lblControl == null)
            {
                _Log.Error("TotalizerMediator :: SetDynamicLabel :verification value is NULL");
                return;
            }
            TextControl lblTotalizerControl = lblControl as TextControl;
            if (lblTotalizerControl == null)
            {
                _Log.Error("TotalizerMediator :: SetDynamicLabel :verification value is NULL");
                return;
            }
            lblTotalizerControl.SetLabel(label);
        }
    }
}
