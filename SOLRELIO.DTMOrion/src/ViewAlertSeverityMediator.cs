/*
 * Shows the severity set for the current alarm index in the currentSeverity text block, refreshing
 * it after user edits and after device changes of AlarmIndexCode. A user edit writes the edited
 * item's pending value, then reads AlarmIndexCode and AlarmSeverityCode together. The severity raw
 * value is then looked up in AlarmSeverityCodeEnumeration to get its name. A device change of
 * AlarmIndexCode starts the same read but builds the message from localized strings: the index
 * entry Label from AlertIndexCodeEnumeration and the severity entry Name, both looked up through
 * the device ResourceProvider. Text updates are queued on the text block's Dispatcher.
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
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace SOLRELIO.DTMOrion
{
    internal class ViewAlertSeverityMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Index and severity are requested together so one response holds both.
        /// </summary>
        ItemCollection _ItemsToRead;
        public ViewAlertSeverityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _ItemsToRead = new ItemCollection();
            _ItemsToRead.Add(new Item("AlarmIndexCode"));
            _ItemsToRead.Add(new Item("AlarmSeverityCode"));

            _Log = logger;
        }

        /// <summary>
        /// Users the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Returns before any base handling when there is no widget or device.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
            base.UserValueChanged(sender, eventArgs);
            // Only handles events whose sender is a DataItem; the item written is the sender, not
            // eventArgs.Item.
            if (sender != null && sender is SOLRELIO.Data.DataItem)
            {
                DataItem selectedItem = sender as DataItem;

                //To change the Severity value on Alert Index change. 
                ItemValueCollection writeItemCollEnumChange = new ItemValueCollection();
                // Writes the sender's name with its pending user value.
                writeItemCollEnumChange.Add(new ItemValue(selectedItem.Name, selectedItem.UserValue));
                // The write and the read are both started without waiting for each other; the read
                // callback does not use the write's result.
                _DeviceWidget.Device.WriteAsync(new OperationContext(), writeItemCollEnumChange, delegate (WriteResponse writeResponse)
                {
                    _Log.Info("ViewAlertSeverityMediator :: UserValueChanged : " + writeItemCollEnumChange[0].Name + " write sucess ");
                });
                _DeviceWidget.Device.ReadAsync(new OperationContext(), _ItemsToRead, delegate (ReadResponse readResponse)
                {
                    //1.Checking Null Refernce
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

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

                            // The index part is the edited item's display text; the severity part
                            // is the enumeration entry Name without localization.
                            string message = selectedItem.Text + " Severity is set to " + enumItemDef.Name;

                            StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                            if (textblock != null)
                            {
                                textblock.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), textblock, message);

                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        /// <summary>
        /// Devices the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only an AlarmIndexCode change triggers a refresh; a change of the severity alone
            // does not update the text.
            if (eventArgs.Item.Name == "AlarmIndexCode")
            {
                _DeviceWidget.Device.ReadAsync(new OperationContext(), _ItemsToRead, delegate (ReadResponse readResponse)
                {
                    //1.Checking Null Refernce
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                        return;

                    ItemValueResultCollection items = readResponse.ResultCollection;
                    // The Contains checks make sure both items were returned before the indexers
                    // below are used.
                    if (items != null && items.Count > 0 && items.Contains("AlarmIndexCode") && items.Contains("AlarmSeverityCode"))
                    {
                        ItemValueResult itemAlaCode = items["AlarmIndexCode"];
                        ItemValueResult itemSeverity = items["AlarmSeverityCode"];

                        if (itemAlaCode != null && itemSeverity != null)
                        {
                            EnumerationDefinition severtiyEnumDef = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                            EnumerationDefinition alaIndEnumDef = _DeviceWidget.Device.GetEnumeration("AlertIndexCodeEnumeration");

                            EnumItemDefinition severityEnumItemDef = severtiyEnumDef != null ? severtiyEnumDef.GetItemMatchingValue(itemSeverity.Value) : null;
                            EnumItemDefinition alaIndEnumItemDef = alaIndEnumDef != null ? alaIndEnumDef.GetItemMatchingValue(itemAlaCode.Value) : null;

                            // All four lookups must succeed; a missing enumeration or an unmatched
                            // raw value leaves the text unchanged.
                            if (severtiyEnumDef != null && alaIndEnumDef != null && severityEnumItemDef != null && alaIndEnumItemDef != null)
                            {
                                // The index Label and the severity Name are used as resource keys,
                                // so both parts of the message come from the ResourceProvider.
                                string message = (base.Device.ResourceProvider.GetString(alaIndEnumItemDef.Label)) + " Severity is set to " + base.Device.ResourceProvider.GetString(severityEnumItemDef.Name);

                                StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                                if (textblock != null)
                                {
                                    textblock.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), textblock, message);

                                }
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Same shape as SetTextBlockText so it can be queued through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void updateCallback(StaticTextBlock textblock, string value);

        /// <summary>
        /// Runs on the text block's dispatcher thread, which owns the control being updated.
        /// </summary>
        private void SetTextBlockText(StaticTextBlock textblock, string text)
        {
            textblock.Text = text;
        }
    }
}
