/*
 * Runs totalizer panels 5 to 7. It writes device-supplied names onto the ConfigTotalizer5 to 7
 * text controls and sets each panel's start and stop controls from its StartStopTotalizer status
 * item. AfterSubscribe labels from the widget's held items and then sets the buttons.
 * AfterReadItems only refreshes the buttons. InitializeSubscription issues one background read for
 * the three label items and applies the reply asynchronously. Shared state is the base's
 * _DeviceWidget and Device, and each failed check logs an error and leaves the affected panel
 * unchanged.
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
    internal class Totalizer5to7Mediator : WidgetMediatorBase
    {
        public Totalizer5to7Mediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Assigned from the logger argument because every failure path below reports through
            // _Log.
            _Log = logger;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // After the base handler, the enabled state of all three panels' buttons is recomputed
            // from the current status items.
            base.AfterReadItems(source, eventArgs);

            ShowProgressOfInventory();
        }


        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Each pair names a device label item and the text control it fills. A missing item or
            // value is logged and leaves the old text.
            SetDeviceDynamicLabel("Totalizer5Devicelabel", "ConfigTotalizer5");
            SetDeviceDynamicLabel("Totalizer6Devicelabel", "ConfigTotalizer6");
            SetDeviceDynamicLabel("Totalizer7Devicelabel", "ConfigTotalizer7");

            // Buttons are updated only after the label pass, using the status items held at this
            // moment.
            ShowProgressOfInventory();
        }

        private void ShowProgressOfInventory()
        {
            // Each panel is evaluated on its own, so a failure on panel 5 does not prevent panels
            // 6 and 7 from updating.
            ShowInProgress("StartStopTotalizer5", "StartTotalizer5", "StopTotalizer5");
            ShowInProgress("StartStopTotalizer6", "StartTotalizer6", "StopTotalizer6");
            ShowInProgress("StartStopTotalizer7", "StartTotalizer7", "StopTotalizer7");
        }

        /// <summary>
        /// Only a status equal to 1 counts as running. That disables start and enables stop, or
        /// disables both when secure mode is on. A missing item, a null value or any other number
        /// enables start and disables stop. Example: status 1 without secure mode gives Start
        /// disabled and Stop enabled.
        /// </summary>
        private void ShowInProgress(string variableName, string enableControl, string disableControl)
        {
            if (_DeviceWidget == null || Device == null)
            {
                _Log.Error("Totalizer5to7Mediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }
            var deviceStatus = _DeviceWidget.GetItem(variableName);
            // A string such as "1" also converts. Text that is not numeric, or a number outside
            // the Int16 range, makes Convert.ToInt16 throw, and that exception is not caught here.
            if (deviceStatus != null && deviceStatus.Value != null && Convert.ToInt16(deviceStatus.Value) == 1)
            {

                EnableOrDisableControl(enableControl, false);
                // Secure mode matters only while running. A stopped panel always gets start
                // enabled.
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
        /// Has no null check on _DeviceWidget of its own and depends on ShowInProgress having made
        /// it. An unknown control name is logged and skipped.
        /// </summary>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            IControl enableCtrl = _DeviceWidget.GetControl(controlName);
            if (enableCtrl == null)
            {
                _Log.Error("Totalizer5to7Mediator :: EnableOrDisableControl :verification value is NULL");
                return;
            }
            enableCtrl.Enabled = value;
        }

        /// <summary>
        /// The label text is taken from DeviceValue, while Value must also be present. If either is
        /// null, or the item is missing, nothing changes.
        /// </summary>
        private void SetDeviceDynamicLabel(string deviceLabelName, string controlName)
        {
            if (_DeviceWidget == null)
            {
                _Log.Error("Totalizer5to7Mediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }
            var dataItem = _DeviceWidget.GetItem(deviceLabelName);

            if (dataItem == null || dataItem.DeviceValue == null || dataItem.Value == null)
            {
                _Log.Error("Totalizer5to7Mediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }

            var label = dataItem.DeviceValue.ToString().Trim();

            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("Totalizer5to7Mediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            // Only a TextControl can take the label. A control of another type is logged and left
            // alone.
            TextControl textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("Totalizer5to7Mediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            textControl.SetLabel(label);
        }

        /// <summary>
        /// Fetches the three label items directly from the device in one request instead of using
        /// the widget's held values.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("Totalizer5to7Mediator :: InitializeSubscription :verification value is NULL");
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Item("Totalizer5Devicelabel"));
            items.Add(new Item("Totalizer6Devicelabel"));
            items.Add(new Item("Totalizer7Devicelabel"));

            // The read is queued at low background priority in the widget's session.
            OperationContext context = new OperationContext() { Priority = OperationPriority.BackgroundLow, SessionID = _DeviceWidget.SessionID };
            _DeviceWidget.AsyncIO.ReadAsync(context, items, delegate(ReadResponse readResponse)
            {

                // The reply arrives later, so widget and device are checked again before any
                // control is touched.
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("Totalizer5to7Mediator :: InitializeSubscription :verification value is NULL");
                    return;
                }
                // Unless the status is good and all three names are present, no label is updated
                // and no message is logged.
                if (readResponse != null && readResponse.ResultCollection != null && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) &&
                    readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") &&
                    readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {
                    // The fixed name list preserves the order 5, 6, 7 and matches only the checked
                    // names, so the default branch is never taken.
                    foreach (var item in new string[] { "Totalizer5Devicelabel", "Totalizer6Devicelabel", "Totalizer7Devicelabel" })
                    {
                        if (readResponse.ResultCollection[item].Value == null)
                        {
                            continue;
                        }
                        switch (item)
                        {
                            case "Totalizer5Devicelabel":
                                // A result whose Value is null is skipped before this switch.
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer5");
                                break;
                            case "Totalizer6Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer6");
                                break;
                            case "Totalizer7Devicelabel":
                                SetDynamicLabel(readResponse.ResultCollection[item].Value.ToString().Trim(), "ConfigTotalizer7");
                                break;
                            default:
                                break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Takes text already trimmed by the read handler and applies it only to a TextControl.
        /// _DeviceWidget must have been checked by the caller.
        /// </summary>
        private void SetDynamicLabel(string label, string controlName)
        {
            IControl lblControl = _DeviceWidget.GetControl(controlName);
            if (lblControl == null)
            {
                _Log.Error("Totalizer5to7Mediator :: SetDynamicLabel :verification value is NULL");
                return;
            }
            TextControl lblTotalizerControl = lblControl as TextControl;
            if (lblTotalizerControl == null)
            {
                _Log.Error("Totalizer5to7Mediator :: SetDynamicLabel :verification value is NULL");
                return;
            }
            lblTotalizerControl.SetLabel(label);
        }
    }
}
