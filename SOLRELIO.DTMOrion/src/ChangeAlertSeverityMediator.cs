/*
 * Lets the user choose an alarm index, narrows the severity choices allowed for it, writes the
 * choice and shows the resulting severity. Initialize writes 3 to AlarmIndexCode and starts a read
 * of index and severity. It keeps only index entries whose ConfigSeverity differs from
 * NonConfigSeverityLevel.No, and caches the severity selector with its full enumeration.
 * UserValueChanged filters that cached enumeration by the chosen index, writes the index, then
 * reads both items back to fill the currentSeverity text block. DeviceValueChanged fills the same
 * block from the bound item texts. UserValueChanged relies on the control and enumeration that
 * Initialize caches.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Diagnostics;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace SOLRELIO.DTMOrion
{
    internal class ChangeAlertSeverityMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Unfiltered severity enumeration taken once in Initialize; UserValueChanged filters from
        /// it and puts it back when the chosen index has no ConfigSeverity.
        /// </summary>
        SOLRELIO.Client.Enumeration _SeverityEnumeration;
        SelectControl _SeverityControl;
        /// <summary>
        /// Index and severity are requested in one read, so a single response carries both the
        /// index and the severity it currently has.
        /// </summary>
        ItemCollection _ItemsToRead;

        public ChangeAlertSeverityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _ItemsToRead = new ItemCollection();
            _ItemsToRead.Add(new Item("AlarmIndexCode"));
            _ItemsToRead.Add(new Item("AlarmSeverityCode"));

            _Log = logger;
        }
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Nothing is set up unless both the widget and its device exist.
            if (_DeviceWidget != null && _DeviceWidget.Device != null)
            {
                _Log.Info("Entering : ChangeAlertSeverityMediator :: Initialize. ");

                ItemValueCollection itemValueCollection = new ItemValueCollection();
                // Writes 3 to AlarmIndexCode; the write callback only logs, and the read started
                // next ignores its response.
                itemValueCollection.Add(new ItemValue("AlarmIndexCode", 3));
                _DeviceWidget.Device.WriteAsync(new OperationContext(), itemValueCollection, delegate (WriteResponse writeResponse)
                {
                    _Log.Debug("ChangeAlertSeverityMediator :: Initialize. " + itemValueCollection[0].Name + " Write sucess ");
                });
                _DeviceWidget.Device.ReadAsync(new OperationContext(), _ItemsToRead, delegate (ReadResponse readResponse)
                {
                });
                EnumDataItem itemAlarmCode = (_DeviceWidget as WidgetController).BindableItemCollection["AlarmIndexCode"] as EnumDataItem;
                SOLRELIO.Client.Enumeration enumFiltered = new SOLRELIO.Client.Enumeration();
                // Builds a new enumeration instead of editing the bound one; an entry stays when
                // its ConfigSeverity text is not equal to the name of NonConfigSeverityLevel.No,
                // so empty or other values are kept.
                foreach (var item in itemAlarmCode.Enumeration)
                {
                    if (item.EnumItemDefinition.ConfigSeverity != NonConfigSeverityLevel.No.ToString())
                        enumFiltered.Add(item);
                }

                SelectControl itemControl = _DeviceWidget.GetControl("AlarmIndexCode") as SelectControl;
                // If the index selector is missing, the method returns before base.Initialize runs
                // and before the severity control is cached.
                if (itemControl == null)
                {
                    _Log.Error("ChangeAlertSeverityMediator :: Initialize. AlarmIndexCode is NULL. returning.");
                    return;
                }
                (itemControl.DataItem as EnumDataItem).Enumeration = enumFiltered;
                base.Initialize();

                // Keeps the severity selector and its full list so UserValueChanged can filter and
                // restore it.
                _SeverityControl = _DeviceWidget.GetControl("AlarmSeverityCode") as SelectControl;
                _SeverityEnumeration = (_SeverityControl.DataItem as EnumDataItem).Enumeration;
                _DeviceWidget.Device.Logger.Info("Exiting: ChangeAlertSeverityMediator :: Initialize. ");
            }
        }

        /// <summary>
        /// Same shape as SetTextBlockText so that method can be queued through a Dispatcher.
        /// </summary>
        private delegate void updateCallback(StaticTextBlock textblock, string value);

        /// <summary>
        /// Called through the text block's Dispatcher so the Text assignment happens on the thread
        /// that owns the control.
        /// </summary>
        private void SetTextBlockText(StaticTextBlock textblock, string text)
        {
            textblock.Text = text;
        }

        /// <summary>
        /// Devices the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a WidgetController sender with a device is handled; any other sender is
            // ignored.
            WidgetController dataConfig = sender as WidgetController;
            if (dataConfig == null || dataConfig.Device == null)
                return;
            if (dataConfig.BindableItemCollection.Count > 0)
            {
                // Values come from the bound collection, not from a device read. For example,
                // index text "A" and severity text "B" give "A Severity is set to B", shown only
                // when both are enum items and the index text is not empty.
                EnumDataItem alarmIndexItem = dataConfig.BindableItemCollection["AlarmIndexCode"] as EnumDataItem;
                EnumDataItem alarmSeverityItem = dataConfig.BindableItemCollection["AlarmSeverityCode"] as EnumDataItem;

                if (alarmIndexItem != null && alarmSeverityItem != null)
                {
                    if (!(string.IsNullOrEmpty(alarmIndexItem.Text)))
                    {
                        string message = alarmIndexItem.Text + " Severity is set to " + alarmSeverityItem.Text;
                        _DeviceWidget.Device.Logger.Info("ChangeAlertSeverityMediator :: " + message);
                        StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                        if (textblock != null)
                            textblock.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), textblock, message);
                    }
                }
            }
        }

        /// <summary>
        /// Users the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // enumItem is null for non-enum items, and then nothing beyond the base handling
            // happens.
            EnumDataItem enumItem = eventArgs.Item as EnumDataItem;

            DataItem itemCurrAlertIndex = _DeviceWidget.GetItem("AlarmIndexCode");
            if (enumItem != null)
            {
                // When the current index value prints as "3", an extra read of index and severity
                // is started whose response is ignored.
                if (itemCurrAlertIndex.Value.ToString() == "3")
                {
                    _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), _ItemsToRead, delegate (ReadResponse readResponse)
                    {
                    });
                }
                // Only a change of the index selector narrows the severity list, writes and
                // refreshes the text.
                if (enumItem.Name == "AlarmIndexCode")
                {
                    if (enumItem.CurrentEnumDataValue != null)
                    {
                        string serLevelStr;
                        // A null or empty ConfigSeverity takes the else branch, which restores the
                        // full severity list.
                        if (!string.IsNullOrEmpty(enumItem.CurrentEnumDataValue.EnumItemDefinition.ConfigSeverity))
                        {
                            serLevelStr = enumItem.CurrentEnumDataValue.EnumItemDefinition.ConfigSeverity;
                            // ConfigSeverity holds allowed severity names joined by underscores.
                            // For example, "Low_High" gives ["Low", "High"], and only severity
                            // entries whose Name equals one of those exactly are kept.
                            string[] severityLevel = serLevelStr.Split('_');
                            if (severityLevel.Count() > 0)
                            {
                                SOLRELIO.Client.Enumeration enumfiltered = new SOLRELIO.Client.Enumeration();
                                foreach (var item in _SeverityEnumeration)
                                {
                                    if (severityLevel.Contains(item.Name))
                                        enumfiltered.Add(item);
                                }
                                (_SeverityControl.DataItem as EnumDataItem).Enumeration = enumfiltered;
                                // Setting DataContext to null and back forces the bindings to
                                // re-evaluate and show the new list; assigning the same object
                                // again would raise no change.
                                _SeverityControl.DataContext = null;
                                _SeverityControl.DataContext = _SeverityControl;
                            }
                        }
                        else
                        {
                            (_SeverityControl.DataItem as EnumDataItem).Enumeration = _SeverityEnumeration;
                            _SeverityControl.DataContext = null;
                            _SeverityControl.DataContext = _SeverityControl;
                        }

                        //To change the Severity value on Alert Index change. 
                        ItemValueCollection writeItemCollEnumChange = new ItemValueCollection();
                        // Writes the index from the item's pending user value.
                        writeItemCollEnumChange.Add(new ItemValue(enumItem.Name, enumItem.UserValue));
                        _DeviceWidget.Device.WriteAsync(new OperationContext(), writeItemCollEnumChange, delegate (WriteResponse writeResponse)
                        {

                            // Hot items are cleared only when the write returns a result
                            // collection.
                            if (writeResponse != null && writeResponse.ResultCollection != null)
                            {
                                if (_DeviceWidget != null)
                                {
                                    _DeviceWidget.ClearAllHotItems();
                                }
                            }
                        });

                        // Priority 1 is set on this read so it is handled ahead of
                        // default-priority requests. The index write above is sent at priority 1
                        // as well (ClientFDADevice.WriteAsync), so this read is served after it.
                        _DeviceWidget.Device.ReadAsync(new OperationContext() { Priority = 1 }, _ItemsToRead, delegate (ReadResponse readResponse)
                        {
                            //1.Checking Null Refernce
                            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                                return;
                            if (readResponse == null)
                                return;

                            // The raw severity value from this read is matched in
                            // AlarmSeverityCodeEnumeration; if no entry matches, the text block is
                            // left unchanged.
                            ItemValueResultCollection items = readResponse.ResultCollection;
                            if (items != null && items.Count > 0)
                            {
                                ItemValueResult itemAlaCode = items["AlarmIndexCode"];
                                ItemValueResult itemSeverity = items["AlarmSeverityCode"];

                                if (itemAlaCode != null && itemSeverity != null)
                                {
                                    EnumerationDefinition enumDef = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                                    EnumItemDefinition enumItemDef = enumDef != null ? enumDef.GetItemMatchingValue(itemSeverity.Value) : null;
                                    if (enumItemDef == null)
                                        return;

                                    // The index part is the changed item's Text when the callback
                                    // runs; the severity part is the device enumeration entry
                                    // Name, not the bound item's text.
                                    string message = enumItem.Text + " Severity is set to " + enumItemDef.Name;
                                    _Log.Info("ChangeAlertSeverityMediator :: " + message);
                                    StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                                    if (textblock != null)
                                        textblock.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), textblock, message);
                                }
                            }
                        });
                    }
                }
            }
        }
    }
}
