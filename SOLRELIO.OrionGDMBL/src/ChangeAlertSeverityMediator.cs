/*
 * Lets the user pick an alert and set its severity, limiting both lists to what each alert allows
 * and showing the resulting setting as text. Initialize writes 3 to AlarmIndexCode and starts a
 * read of the index and severity codes. It then narrows the alert list to entries whose
 * ConfigSeverity is not "No", and captures the full severity list and its control for later use.
 * On a user change of AlarmIndexCode, the severity list is cut to the names in that alert's
 * ConfigSeverity, the new index is written, and a read-back builds the "X Severity is set to Y"
 * line. Device changes rebuild the same line from the bound items' texts. Text updates go through
 * the text block's dispatcher.
 */
using System;
using System.Linq;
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
    internal class ChangeAlertSeverityMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ChangeAlertSeverityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Both codes are read together so that each read response holds the alert index and
            // its severity side by side. The read callbacks look both results up by these names.
            _ItemsToRead = new ItemCollection();
            _ItemsToRead.Add(new Item("AlarmIndexCode"));
            _ItemsToRead.Add(new Item("AlarmSeverityCode"));
            _Log = logger;
        }

        public override void Initialize()
        {
            // Without a widget or device there is nothing to write to. The method then returns
            // before base.Initialize, and the severity fields stay unset.
            if( _DeviceWidget == null || _DeviceWidget.Device == null )
            {
                return;
            }
            _Log.Info("Entering : ChangeAlertSeverityMediator :: Initialize. ");
            ItemValueCollection lineItems = new ItemValueCollection();            
            // Selects alert index 3 on the device as the starting alert. The write callback only
            // logs and does not check the response.
            lineItems.Add(new ItemValue("AlarmIndexCode", 3));
            _DeviceWidget.Device.WriteAsync(new OperationContext(), lineItems, new DeviceWriteCallback(delegate(WriteResponse writeResponse)
            {                
                _Log.Debug("ChangeAlertSeverityMediator :: Initialize. " + lineItems[0].Name + " Write sucess ");
            }));
            // Priority 1 and the widget's session ID are attached to this read of both codes. The
            // empty callback leaves the response to the rest of the widget.
            _DeviceWidget.Device.ReadAsync(new OperationContext() { Priority = 1, SessionID = _DeviceWidget.SessionID }, _ItemsToRead, new DeviceReadCallback(delegate(ReadResponse readResponse)
            {
            }));
            EnumDataItem alertEnumItem = (_DeviceWidget as WidgetController).BindableItemCollection["AlarmIndexCode"] as EnumDataItem;
            Enumeration enumCollectionAlertIndex = new Enumeration();            
            // Builds a new enumeration rather than editing the old one in place. An item with a
            // null or empty ConfigSeverity is not equal to "No" and so stays in the list.
            foreach (EnumItem enItem in alertEnumItem.Enumeration)
            {
                if (enItem.EnumItemDefinition.ConfigSeverity != "No")
                {
                    enumCollectionAlertIndex.Add(enItem);
                }
            }            
            SelectControl control = _DeviceWidget.GetControl("AlarmIndexCode") as SelectControl;
            // If the AlarmIndexCode control is missing, the method stops here. base.Initialize is
            // not run and _SeverityControl is not set, even though UserValueChanged relies on that
            // field.
            if (control == null)
            {
                _Log.Error("ChangeAlertSeverityMediator :: Initialize. AlarmIndexCode is NULL. returning.");
                return;
            }
            
            (control.DataItem as EnumDataItem).Enumeration = enumCollectionAlertIndex;

             base.Initialize();
             // The severity control and its full, unfiltered enumeration are captured after
             // base.Initialize. UserValueChanged filters from this saved list and restores it when
             // an alert has no ConfigSeverity.
             _SeverityControl = _DeviceWidget.GetControl("AlarmSeverityCode") as SelectControl;
             _SeverityEnumeration = (_SeverityControl.DataItem as EnumDataItem).Enumeration;
             _DeviceWidget.Device.Logger.Info("Exiting: ChangeAlertSeverityMediator :: Initialize. ");
        }

        /// <summary>
        /// Rebuilds the status line from the bound items whenever the device reports a change. It
        /// uses the display Text of both codes, not their raw values, and needs the sender to be a
        /// WidgetController that has a device.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            WidgetController controller = sender as WidgetController;
            if (controller == null || controller.Device == null )
            {
                return;
            }
            if (controller.BindableItemCollection.Count > 0)
            {
                EnumDataItem alarmIndexItem = controller.BindableItemCollection["AlarmIndexCode"] as EnumDataItem;
                EnumDataItem alarmSeverityItem = controller.BindableItemCollection["AlarmSeverityCode"] as EnumDataItem;                              
                // Shows nothing until the index item has display text, so an empty or unresolved
                // alert selection leaves the status line as it was.
                if (alarmIndexItem != null && alarmSeverityItem != null && !string.IsNullOrEmpty(alarmIndexItem.Text) )
                {
                    string currentSeverity = alarmIndexItem.Text + " Severity is set to " + alarmSeverityItem.Text;
                    _DeviceWidget.Device.Logger.Info("ChangeAlertSeverityMediator :: " + currentSeverity);
                    StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                    if ( textblock != null )
                    {
                        // BeginInvoke queues SetTextBlockText on the dispatcher that owns the text
                        // block, so the Text assignment runs on that control's thread whatever
                        // thread raised this event.
                        textblock.Dispatcher.BeginInvoke(new updateCallback(SetTextBlockText), textblock, currentSeverity);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to user edits. Each edit starts an extra read if the current index value is "3".
        /// The main work runs only when AlarmIndexCode itself changed: the severity list is
        /// filtered, the new index is written, and a follow-up read refreshes the status text.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            Enumeration enumCollection = new Enumeration();
            
            base.UserValueChanged(sender, eventArgs);
            EnumDataItem enumItem = eventArgs.Item as EnumDataItem;
            DataItem alarmIndexItem = _DeviceWidget.GetItem("AlarmIndexCode");            
            if (enumItem != null)
            {
                // The comparison is on the value's string form. Any index other than 3 skips this
                // extra read of both codes.
                if (alarmIndexItem.Value.ToString() == "3")
                {
                    _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), _ItemsToRead, new DeviceReadCallback(delegate(ReadResponse readResponse)
                    {
                    }));
                }
                if (enumItem.Name == "AlarmIndexCode" && enumItem.CurrentEnumDataValue != null)
                {                    
                    // ConfigSeverity names the severities this alert allows. When it is null or
                    // empty, the else branch restores the full severity list.
                    if (!string.IsNullOrEmpty(enumItem.CurrentEnumDataValue.EnumItemDefinition.ConfigSeverity))
                    {
                        // The allowed severity names are separated by underscores. For example,
                        // "Low_High" gives {"Low","High"}, and only the severity items named Low
                        // or High are kept. Split always returns at least one element, so the
                        // Count check passes even for a single name.
                        string[] severityArray = enumItem.CurrentEnumDataValue.EnumItemDefinition.ConfigSeverity.Split('_');                        
                        if (severityArray.Count() > 0)
                        {
                            // Iterates the saved full list, not the control's current one. A
                            // second alert choice therefore filters from all severities rather
                            // than from the previous alert's subset, and keeps their original
                            // order.
                            foreach (EnumItem item in _SeverityEnumeration)
                            {                                
                                if (severityArray.Contains(item.Name))
                                {
                                    enumCollection.Add(item);
                                }
                            }
                            (_SeverityControl.DataItem as EnumDataItem).Enumeration = enumCollection;
                            // Clearing DataContext before assigning the control again makes the
                            // change visible to bindings on the control, so they re-read the data
                            // item with its new enumeration. Assigning the same object twice in a
                            // row would not do this.
                            _SeverityControl.DataContext = null;
                            _SeverityControl.DataContext = _SeverityControl;
                        }
                    }
                    else
                    {
                        (_SeverityControl.DataItem as EnumDataItem).Enumeration = _SeverityEnumeration;
                        // The same DataContext reset is done after the full list is restored, so
                        // the control shows it again.
                        _SeverityControl.DataContext = null;
                        _SeverityControl.DataContext = _SeverityControl;
                    }
                    // Only the changed AlarmIndexCode and its user value are written; the severity
                    // is not written here.
                    ItemValueCollection lineItems = new ItemValueCollection();
                    lineItems.Add(new ItemValue(enumItem.Name, enumItem.UserValue));
                    // Once the write returns a result collection, the widget's hot items are
                    // cleared. A null response or null result collection leaves them as they are.
                    _DeviceWidget.Device.WriteAsync(new OperationContext(), lineItems, new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                    {
                        if (writeResponse != null && writeResponse.ResultCollection != null)
                        {
                            if (_DeviceWidget != null)
                            {
                                _DeviceWidget.ClearAllHotItems();
                            }
                        }
                    }));

                    // Derive AlarmSeverityCode Text.                    
                    _DeviceWidget.Device.ReadAsync(new OperationContext() { Priority = 1, SessionID = _DeviceWidget.SessionID }, _ItemsToRead, new DeviceReadCallback(delegate(ReadResponse readResponse)
                    {
                        // The widget or device may be gone by the time the read completes, so each
                        // is checked before use.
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
                                // The severity's raw value is mapped to its enumeration item
                                // through the device's AlarmSeverityCodeEnumeration. If no item
                                // matches, no text is shown.
                                EnumItemDefinition definition = enumerationSeverity != null ? enumerationSeverity.GetItemMatchingValue(resultSev.Value) : null;
                                if (definition == null)
                                {
                                    return;
                                }
                                // The alert part comes from the edited item's Text captured by
                                // this closure, and the severity part from the read-back
                                // definition's Name. The displayed severity therefore reflects
                                // what the device returned.
                                string setSeverity = enumItem.Text + " Severity is set to " + definition.Name;
                                _Log.Info("ChangeAlertSeverityMediator :: " + setSeverity);
                                StaticTextBlock textblock = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                                if (textblock != null)
                                {
                                    textblock.Dispatcher.BeginInvoke(new updateCallback(SetTextBlockText), textblock, setSeverity);
                                }
                            }
                        }                     
                    }));
                }
            }
        }

        /// <summary>
        /// Dispatcher target for both handlers. It only sets the text and must run on the text
        /// block's own thread.
        /// </summary>
        private void SetTextBlockText(StaticTextBlock textblock, string text)
        {
            textblock.Text = text;
        }

        /// <summary>
        /// Delegate shape that BeginInvoke needs to pass the text block and the string to
        /// SetTextBlockText.
        /// </summary>
        private delegate void updateCallback(StaticTextBlock textblock, string value);
        /// <summary>
        /// The full severity list as captured in Initialize. It stays unfiltered so that each alert
        /// change can start again from every severity.
        /// </summary>
        private Enumeration _SeverityEnumeration;
        private SelectControl _SeverityControl;
        private ItemCollection _ItemsToRead;        
    }
}
