using System;
using System.Linq;
using System.Text;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using System.Windows.Threading;
using SOLRELIO.Client;
using SOLRELIO.UI;

namespace SOLRELIO.OrionGDMBL
{
    /// <summary>
    /// Shows the severity of the selected alert as read back from the device. A user pick is
    /// written and the two codes are then read back. A device change of AlarmIndexCode triggers a
    /// read that builds the text from resource strings. Unlike ChangeAlertSeverityMediator, it does
    /// not filter either list.
    /// </summary>
    internal class ViewAlertSeverityMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ViewAlertSeverityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Alert index and severity are read as a pair. Every read callback below needs both
            // results before it builds any text.
            _ItemsToRead = new ItemCollection();
            _ItemsToRead.Add(new Item("AlarmIndexCode"));
            _ItemsToRead.Add(new Item("AlarmSeverityCode"));
            _Log = logger;
        }

        /// <summary>
        /// Returns before base handling when there is no widget or device. Otherwise the user's
        /// value is written, and a read of both codes follows without waiting for the write
        /// callback.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            base.UserValueChanged(sender, eventArgs);

            // The written item comes from the sender, not from eventArgs.Item, and nothing happens
            // unless the sender is a DataItem. The item's Name and UserValue form the single
            // write.
            if (sender != null && sender is DataItem )
            {
                DataItem selectedItem = sender as DataItem;
                ItemValueCollection lineItems = new ItemValueCollection();
                lineItems.Add(new ItemValue(selectedItem.Name, selectedItem.UserValue));
                _DeviceWidget.Device.WriteAsync(new OperationContext(), lineItems, new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                {                    
                    _Log.Info("ViewAlertSeverityMediator :: UserValueChanged : " + lineItems[0].Name + " write sucess ");
                }));                                             

                // Priority 1 with the widget's session ID. The callback checks widget, device and
                // response again, since they may have changed before it runs.
                _DeviceWidget.Device.ReadAsync(new OperationContext() { Priority = 1,
                    SessionID = _DeviceWidget.SessionID }, _ItemsToRead, new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        return;
                    }
                    ItemValueResultCollection readResultCollection = readResponse.ResultCollection;
                    if (readResultCollection != null && readResultCollection.Count > 0)
                    {
                        ItemValueResult resultIndex = readResultCollection["AlarmIndexCode"];
                        ItemValueResult resultSev = readResultCollection["AlarmSeverityCode"];
                        if (resultIndex != null && resultSev != null)
                        {                             
                            EnumerationDefinition enumerationSeverity = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                            EnumItemDefinition definition = enumerationSeverity != null ? enumerationSeverity.GetItemMatchingValue(resultSev.Value) : null;
                            if (definition == null)
                            {
                                return;
                            }
                            // The alert part is the selected item's Text and the severity part is
                            // the matched definition's Name, not passed through the resource
                            // provider. This differs from the device-change path below.
                            string currentSeverity = selectedItem.Text + " Severity is set to " + definition.Name;
                            StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                            if (textblock != null)
                            {
                                textblock.Dispatcher.BeginInvoke(new updateCallback(SetTextBlockText), textblock, currentSeverity);
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Only defers to the base subscription setup; the mediator adds no steps of its own.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// A device change of AlarmIndexCode starts a read of both codes. Changes to other items,
        /// including AlarmSeverityCode alone, do not refresh the text here.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "AlarmIndexCode")
            {
                _DeviceWidget.Device.ReadAsync(new OperationContext() { Priority = 1, SessionID = _DeviceWidget.SessionID }, _ItemsToRead, new DeviceReadCallback(delegate(ReadResponse readResponse)
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        return;
                    }                    
                    ItemValueResultCollection readResultCollection = readResponse.ResultCollection;
                    if (readResultCollection != null && readResultCollection.Count > 0)
                    {
                        // Contains is checked before indexing, so a response that lacks either
                        // name never reaches the indexer.
                        if (readResultCollection.Contains("AlarmIndexCode") && readResultCollection.Contains("AlarmSeverityCode"))
                        {
                            ItemValueResult resultIndex = readResultCollection["AlarmIndexCode"];
                            ItemValueResult resultSev = readResultCollection["AlarmSeverityCode"];
                            if (resultIndex != null && resultSev != null )
                            {                                
                                EnumerationDefinition enumerationSeverityCode = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                                EnumerationDefinition enumerationIndexCode = _DeviceWidget.Device.GetEnumeration("AlertIndexCodeEnumeration");
                                EnumItemDefinition sevDefinition = enumerationSeverityCode != null ? enumerationSeverityCode.GetItemMatchingValue(resultSev.Value) : null;
                                EnumItemDefinition indexDefinition = enumerationIndexCode != null ? enumerationIndexCode.GetItemMatchingValue(resultIndex.Value) : null;
                                if (enumerationSeverityCode != null && enumerationIndexCode != null && sevDefinition != null && indexDefinition != null )
                                {
                                    // Both parts are looked up through the resource provider: the
                                    // index item's Label and the severity item's Name. Nothing is
                                    // shown unless both enumerations exist and both raw values
                                    // match an item.
                                    string currentSeverity = Device.ResourceProvider.GetString(indexDefinition.Label) + " Severity is set to " + Device.ResourceProvider.GetString(sevDefinition.Name);
                                    StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                                    if (textblock != null)
                                    {
                                        textblock.Dispatcher.BeginInvoke(new updateCallback(SetTextBlockText), textblock, currentSeverity);
                                    }
                                }
                            }
                        }
                    }
                }));
            }           
        }

        /// <summary>
        /// Runs on the text block's dispatcher thread through BeginInvoke and only assigns the
        /// text.
        /// </summary>
        private void SetTextBlockText(StaticTextBlock textblock, string text)
        {
            textblock.Text = text;
        }

        private delegate void updateCallback(StaticTextBlock textblock, string value);
        private ItemCollection _ItemsToRead;
    }
}
