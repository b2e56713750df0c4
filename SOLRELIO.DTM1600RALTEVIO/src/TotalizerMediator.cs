/*
 * Keeps the labels and start/stop buttons of seven totalizers on the device widget in step with
 * device data. InitializeSubscription reads the seven TotalizerNDevicelabel items asynchronously
 * and writes each trimmed value to the label of the ConfigTotalizerN text control. AfterSubscribe
 * sets the same labels again from the widget items' device values. Then, like AfterReadItems, it
 * recomputes which start and stop buttons are enabled. Button states depend on each
 * StartStopTotalizerN item and on the shared byWriteProtectCode item, so every refresh
 * re-evaluates all seven totalizers.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;
using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// This Custom mediator is used to Enable StartStopTotalizer button and Stop button
    /// </summary>
    class TotalizerMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public TotalizerMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Runs after each item read, so button states follow the latest running state and write
        /// protect code without waiting for a new subscription.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            ShowProgressOfInventory();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Labels are set before button states are recomputed. The two steps use separate items
            // and controls, so their order does not change the result.
            base.AfterSubscribe(sender, eventArgs);
            SetDeviceDynamicLabel("Totalizer1Devicelabel", "ConfigTotalizer1");
            SetDeviceDynamicLabel("Totalizer2Devicelabel", "ConfigTotalizer2");
            SetDeviceDynamicLabel("Totalizer3Devicelabel", "ConfigTotalizer3");
            SetDeviceDynamicLabel("Totalizer4Devicelabel", "ConfigTotalizer4");
            SetDeviceDynamicLabel("Totalizer5Devicelabel", "ConfigTotalizer5");
            SetDeviceDynamicLabel("Totalizer6Devicelabel", "ConfigTotalizer6");
            SetDeviceDynamicLabel("Totalizer7Devicelabel", "ConfigTotalizer7");
            ShowProgressOfInventory();
        }

        /// <summary>
        /// Each call pairs StartStopTotalizerN with StartTotalizerN and StopTotalizerN, for N from
        /// 1 to 7. Adding a totalizer means adding a line here and in the label lists.
        /// </summary>
        private void ShowProgressOfInventory()
        {
            ShowInProgress("StartStopTotalizer1", "StartTotalizer1", "StopTotalizer1");
            ShowInProgress("StartStopTotalizer2", "StartTotalizer2", "StopTotalizer2");
            ShowInProgress("StartStopTotalizer3", "StartTotalizer3", "StopTotalizer3");
            ShowInProgress("StartStopTotalizer4", "StartTotalizer4", "StopTotalizer4");
            ShowInProgress("StartStopTotalizer5", "StartTotalizer5", "StopTotalizer5");
            ShowInProgress("StartStopTotalizer6", "StartTotalizer6", "StopTotalizer6");
            ShowInProgress("StartStopTotalizer7", "StartTotalizer7", "StopTotalizer7");
        }

        /// <summary>
        /// Enables or disables the start and stop controls of a totalizer based on its running state
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="enableControl"></param>
        /// <param name="disableControl"></param>
        private void ShowInProgress(string variableName, string enableControl, string disableControl)
        {
            // Returns before the write protect lookup, leaving both buttons of this totalizer as
            // they were.
            if (_DeviceWidget == null || Device == null)
            {
                _Log.Error("TotalizerMediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }
            DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
            // Without a write protect value nothing changes. Every call reads the same item, so
            // all seven totalizers are skipped together.
            if (writeProtect == null || writeProtect.Value == null)
            {
                _Log.Error("TotalizerMediator :: ShowInProgress : writeProtect or writeProtect value is Null");
                return;
            }

            DataItem datItem = _DeviceWidget.GetItem(variableName);
            // A value of 1 marks the totalizer as running. A missing item, a null value or any
            // other number, such as 0 or 2, falls to the stopped branch.
            if ((datItem != null) && (datItem.Value != null) && (Convert.ToInt16(datItem.Value) == 1))
            {
                // While the totalizer runs, Start is always disabled, and Stop is enabled only
                // when byWriteProtectCode is not "1". For example, StartStopTotalizer3 = 1 with
                // byWriteProtectCode = 0 disables StartTotalizer3 and enables StopTotalizer3. With
                // byWriteProtectCode = 1, both are disabled.
                EnableOrDisableControl(enableControl, false);
                // The write protect value is compared as text, so only a value whose string form
                // is exactly "1" counts as protected.
                if ((writeProtect.Value).ToString() == "1")
                {
                    EnableOrDisableControl(disableControl, false);
                }
                else
                {
                    EnableOrDisableControl(disableControl, true);
                }
            }
            else
            {
                // A stopped totalizer can be started but not stopped, whatever the write protect
                // code.
                EnableOrDisableControl(enableControl, true);
                EnableOrDisableControl(disableControl, false);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="value"></param>
        private void EnableOrDisableControl(string controlName, bool value)
        {
            // Callers reach this only after ShowInProgress has checked _DeviceWidget, so it is not
            // checked again here.
            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("TotalizerMediator :: EnableOrDisableControl :verification value is NULL");
                return;
            }
            control.Enabled = value;
        }

        /// <summary>
        /// Sets one ConfigTotalizer control's label from the device value of its
        /// TotalizerNDevicelabel item already held by the widget, not from a fresh device read.
        /// </summary>
        private void SetDeviceDynamicLabel(string deviceLabelName, string controlName)
        {
            if (_DeviceWidget == null)
            {
                _Log.Error("TotalizerMediator :: ShowInProgress : DeviceWidget is Null");
                return;
            }
            DataItem dataEntry = _DeviceWidget.GetItem(deviceLabelName);
            // Both DeviceValue and Value must be present, but only DeviceValue supplies the label
            // text.
            if ((dataEntry == null) || (dataEntry.DeviceValue == null) || (dataEntry.Value == null))
            {
                _Log.Error("TotalizerMediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            // Surrounding spaces are trimmed, so a device label of "  Batch  " shows as "Batch".
            string label = (dataEntry.DeviceValue).ToString().Trim();
            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("TotalizerMediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            // A control of any other type is logged and left unchanged.
            var textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("TotalizerMediator :: SetDeviceDynamicLabel :verification value is NULL");
                return;
            }
            textControl.SetLabel(label);
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
                return;
            }
            var itemCollection = new ItemCollection();
            itemCollection.Add(new Item("Totalizer1Devicelabel"));
            itemCollection.Add(new Item("Totalizer2Devicelabel"));
            itemCollection.Add(new Item("Totalizer3Devicelabel"));
            itemCollection.Add(new Item("Totalizer4Devicelabel"));
            itemCollection.Add(new Item("Totalizer5Devicelabel"));
            itemCollection.Add(new Item("Totalizer6Devicelabel"));
            itemCollection.Add(new Item("Totalizer7Devicelabel"));
            // Reads the seven label items from the device. The callback runs later, so the widget
            // and device are checked again inside it.
            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0 }, itemCollection, delegate(ReadResponse readResponse)
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
                    return;
                }
                // Labels are applied only when the read succeeds and the response holds all seven
                // items. If any one item is missing, no label is set from this read.
                if ((readResponse != null) && (readResponse.ResultCollection != null) && SOLRELIO.Common.StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("Totalizer1Devicelabel") && readResponse.ResultCollection.Contains("Totalizer2Devicelabel") && readResponse.ResultCollection.Contains("Totalizer3Devicelabel") && readResponse.ResultCollection.Contains("Totalizer4Devicelabel") && readResponse.ResultCollection.Contains("Totalizer5Devicelabel") && readResponse.ResultCollection.Contains("Totalizer6Devicelabel") && readResponse.ResultCollection.Contains("Totalizer7Devicelabel"))
                {
                    string[] totalizerLabelItems = new string[] { "Totalizer1Devicelabel", "Totalizer2Devicelabel", "Totalizer3Devicelabel", "Totalizer4Devicelabel", "Totalizer5Devicelabel", "Totalizer6Devicelabel", "Totalizer7Devicelabel" };
                    // Each label value is trimmed and applied to its matching ConfigTotalizer
                    // control. A label with a null value in the response is logged and skipped.
                    foreach (string str in totalizerLabelItems)
                    {
                        if (readResponse.ResultCollection[str].Value == null)
                        {
                            _Log.Error("TotalizerMediator :: InitializeSubscription :verification value is NULL");
                            continue;
                        }
                        // The switch matches only names from the array above, mapping each
                        // TotalizerNDevicelabel to ConfigTotalizerN, so every pass of the loop
                        // hits one case.
                        switch (str)
                        {
                            case "Totalizer1Devicelabel":
                                {
                                    string ConfigTotalizer1 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer1, "ConfigTotalizer1");
                                    break;
                                }
                            case "Totalizer2Devicelabel":
                                {
                                    string ConfigTotalizer2 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer2, "ConfigTotalizer2");
                                    break;
                                }
                            case "Totalizer3Devicelabel":
                                {
                                    string ConfigTotalizer3 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer3, "ConfigTotalizer3");
                                    break;
                                }
                            case "Totalizer4Devicelabel":
                                {
                                    string ConfigTotalizer4 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer4, "ConfigTotalizer4");
                                    break;
                                }
                            case "Totalizer5Devicelabel":
                                {
                                    string ConfigTotalizer5 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer5, "ConfigTotalizer5");
                                    break;
                                }
                            case "Totalizer6Devicelabel":
                                {
                                    string ConfigTotalizer6 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer6, "ConfigTotalizer6");
                                    break;
                                }
                            case "Totalizer7Devicelabel":
                                {
                                    string ConfigTotalizer7 = readResponse.ResultCollection[str].Value.ToString().Trim();
                                    SetDynamicLabel(ConfigTotalizer7, "ConfigTotalizer7");
                                    break;
                                }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sets the label of the text control with the given name
        /// </summary>
        /// <param name="label"></param>
        /// <param name="controlName"></param>
        private void SetDynamicLabel(string label, string controlName)
        {
            // Used by the asynchronous read path, where the caller has already trimmed the label
            // and checked _DeviceWidget inside the callback.
            var control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error("TotalizerMediator :: SetDynamicLabel :verification value is NULL");
                return;
            }
            var textControl = control as TextControl;
            if (textControl == null)
            {
                _Log.Error("TotalizerMediator :: SetDynamicLabel :verification value is NULL");
                return;
            }
            textControl.SetLabel(label);
        }
    }
}
