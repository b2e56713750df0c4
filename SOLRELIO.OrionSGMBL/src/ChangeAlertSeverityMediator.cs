/*
 * Limits the alarm severity choices to those allowed for the selected alarm index, writes the
 * selection and shows the resulting severity as text. Initialize writes index 3 to the device,
 * starts a read of both alarm items and filters the index list. After base initialization it
 * stores the severity control and its full enumeration; UserValueChanged depends on both fields,
 * so Initialize must run first. When the index changes, the severity list is narrowed to the names
 * in that index's ConfigSeverity, the index is written and both items are read back. Device value
 * changes and completed read-backs both build "<index> Severity is set to <severity>" and post it
 * to the "currentSeverity" text block through its Dispatcher.
 */
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Client;

namespace SOLRELIO.OrionSGMBL
{
    class ChangeAlertSeverityMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Full, unfiltered severity enumeration, stored once in Initialize. It is the source for
        /// every filtered list and is restored when the selected index has no ConfigSeverity.
        /// </summary>
        private Enumeration _SeverityEnumeration;
        /// <summary>
        /// Severity select control whose enumeration is replaced on each index selection.
        /// </summary>
        private SelectControl _SeverityControl;
        /// <summary>
        /// The two items read back after writes. The list is built once here and reused for every
        /// read.
        /// </summary>
        private ItemCollection _ItemsToRead;
        

        public ChangeAlertSeverityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _ItemsToRead = new ItemCollection();
            this._ItemsToRead.Add(new Item("AlarmIndexCode"));
            this._ItemsToRead.Add(new Item("AlarmSeverityCode"));

            _Log = logger;
        }

        public override void Initialize()
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }

            _Log.Info("Entering : ChangeAlertSeverityMediator :: Initialize. ");

            // The write and the read are both started asynchronously, and this code imposes no
            // order between them. The write callback only logs, whatever response it receives.
            ItemValueCollection _itemsToWrite = new ItemValueCollection();
            _itemsToWrite.Add(new ItemValue("AlarmIndexCode", 3));

            _DeviceWidget.Device.WriteAsync(new OperationContext(), _itemsToWrite, delegate(WriteResponse writeResponse)
            {
                _Log.Debug("ChangeAlertSeverityMediator :: Initialize. " + _itemsToWrite[0].Name + " Write sucess ");
                return;
            });

            _DeviceWidget.Device.ReadAsync(new OperationContext {Priority = 1, SessionID = _DeviceWidget.SessionID},
                                           _ItemsToRead, delegate(ReadResponse readResponse)
                                                             {
                                                                 return;
                                                             });


            EnumDataItem alarmIndexItem = ((WidgetController)_DeviceWidget).BindableItemCollection["AlarmIndexCode"] as EnumDataItem;
            Enumeration alarmIndexModified = new Enumeration();
            // Keeps every entry whose ConfigSeverity is anything other than exactly "No",
            // including null or empty. Only indexes explicitly marked "No" are removed from the
            // list the user can pick from.
            foreach (EnumItem item in alarmIndexItem.Enumeration)
            {
                if (item.EnumItemDefinition.ConfigSeverity != "No")
                {
                    alarmIndexModified.Add(item);
                }
            }
            
            SelectControl _alarmIndexControl = _DeviceWidget.GetControl("AlarmIndexCode") as SelectControl;
            if (_alarmIndexControl == null)
            {
                _Log.Error("ChangeAlertSeverityMediator :: Initialize. AlarmIndexCode is NULL. returning.");
                return;
            }            
            (_alarmIndexControl.DataItem as EnumDataItem).Enumeration = alarmIndexModified;
                      
            // The filtered index enumeration is assigned before base initialization, and the
            // severity control is fetched only after it.
            base.Initialize();

            _SeverityControl = _DeviceWidget.GetControl("AlarmSeverityCode") as SelectControl;
            // Stores a reference to the full severity enumeration before any filtering, so later
            // selections can narrow it and restore it.
            _SeverityEnumeration = (_SeverityControl.DataItem as EnumDataItem).Enumeration;
            _DeviceWidget.Device.Logger.Info("Exiting: ChangeAlertSeverityMediator :: Initialize. ");
        }     


        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The sender must be the widget controller; any other sender ends the handler.
            WidgetController controller = sender as WidgetController;
            if (controller == null || controller.Device == null)
            {
                return;
            }

            //Extracting data
            if (controller.BindableItemCollection.Count > 0)
            {
                EnumDataItem alarmIndexItem = controller.BindableItemCollection["AlarmIndexCode"] as EnumDataItem;
                EnumDataItem alarmSeverityItem = controller.BindableItemCollection["AlarmSeverityCode"] as EnumDataItem;
                if (alarmIndexItem != null && alarmSeverityItem != null)
                {
                    // Text is posted only when the index item has text; the severity text may be
                    // empty.
                    if (!string.IsNullOrEmpty(alarmIndexItem.Text))
                    {
                        string alarmText = alarmIndexItem.Text + " Severity is set to " + alarmSeverityItem.Text;
                        _DeviceWidget.Device.Logger.Info("ChangeAlertSeverityMediator :: " + alarmText);
                        StaticTextBlock alertSeverity = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;

                        if (alertSeverity != null)
                        {
                            // BeginInvoke queues the text assignment on the text block's UI
                            // dispatcher, whichever thread raised the value change.
                            alertSeverity.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), new object[] { alertSeverity, alarmText });
                        }
                    }

                }
            }
        }


        public override void UserValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            Enumeration AlarmSeveirtyEnum = new Enumeration();
            base.UserValueChanged(sender, eventArgs);

            EnumDataItem item = eventArgs.Item as EnumDataItem;
            DataItem indexItem = _DeviceWidget.GetItem("AlarmIndexCode");
            

            if (item != null)
            {
                // Whenever the index item's value is "3", both alarm items are read again through
                // AsyncIO and the result is ignored. This happens for a change to either item, not
                // only the index.
                if (indexItem.Value.ToString() == "3")
                {
                    _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), _ItemsToRead, delegate(ReadResponse readResponse) { return; });
                }
                // Only a change of the alarm index narrows the severity list, writes and reads
                // back; a severity change only passes through the base handler.
                if (item.Name == "AlarmIndexCode")
                {
                    if (item.CurrentEnumDataValue != null)
                    {
                        if (!string.IsNullOrEmpty(item.CurrentEnumDataValue.EnumItemDefinition.ConfigSeverity))
                        {
                            // ConfigSeverity holds severity names joined by underscores. For
                            // example, "X_Y" becomes {"X","Y"}, and only severity entries named X
                            // or Y are kept, in the order of the full enumeration.
                            string[] arCongigSevrity = item.CurrentEnumDataValue.EnumItemDefinition.ConfigSeverity.Split(new char[] { '_' });
                            if (arCongigSevrity.Count() > 0)
                            {
                                foreach (EnumItem i in _SeverityEnumeration)
                                {
                                    if (arCongigSevrity.Contains(i.Name))
                                    {
                                        AlarmSeveirtyEnum.Add(i);
                                    }
                                }
                                (_SeverityControl.DataItem as EnumDataItem).Enumeration = AlarmSeveirtyEnum;
                                // Clearing DataContext and then setting it back to the control
                                // makes its bindings re-evaluate, so the new enumeration shows up.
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

                        ItemValueCollection writeItems = new ItemValueCollection();
                        writeItems.Add(new ItemValue(item.Name, item.UserValue));
                        // Writes the index's user value. As soon as any result collection comes
                        // back, the callback clears every hot item on the widget, without checking
                        // the status.
                        _DeviceWidget.Device.WriteAsync(new OperationContext(), writeItems, delegate(WriteResponse writeResponse)
                        {
                            if (writeResponse != null && writeResponse.ResultCollection != null)
                            {
                                if (_DeviceWidget != null)
                                {
                                    _DeviceWidget.ClearAllHotItems();
                                }

                            }
                                               
                            return;
                        });

                        // Reads both items back and maps the numeric severity to a name through
                        // the device enumeration "AlarmSeverityCodeEnumeration". If either result
                        // or the matching entry is missing, the text is not updated.
                        _DeviceWidget.Device.ReadAsync(new OperationContext { Priority = 1, SessionID = _DeviceWidget.SessionID },
                                           _ItemsToRead, delegate(ReadResponse readResponse)
                                           {
                                               if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                                               {
                                                   return;
                                               }
                                               ItemValueResultCollection itemValueResultCollection = readResponse.ResultCollection;
                                               if (itemValueResultCollection != null && itemValueResultCollection.Count > 0)
                                               {
                                                   ItemValueResult alarmIndex = itemValueResultCollection["AlarmIndexCode"];
                                                   ItemValueResult alarmSeverity = itemValueResultCollection["AlarmSeverityCode"];
                                                   if (alarmIndex != null && alarmSeverity != null)
                                                   {
                                                       EnumerationDefinition severityEnumeration = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                                                       EnumItemDefinition selectedEnum = severityEnumeration != null ? severityEnumeration.GetItemMatchingValue(alarmSeverity.Value) : null;
                                                       if (selectedEnum == null)
                                                       {
                                                           return;
                                                       }
                                                       // Combines the index text from the event with the
                                                       // severity name from the read.
                                                       string alarmText = item.Text + " Severity is set to " + selectedEnum.Name;
                                                       _Log.Info("ChangeAlertSeverityMediator :: " + alarmText);
                                                       StaticTextBlock alertSeverity = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;

                                                       if (alertSeverity != null)
                                                       {
                                                           alertSeverity.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), new object[] { alertSeverity, alarmText });
                                                       }
                                                   }                                                   

                                               }                                               
                                               return;
                                           });

                    }
                }
            }
        }
        /// <summary>
        /// Signature used to send SetTextBlockText through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void updateCallback(StaticTextBlock textblock, string value);
        /// <summary>
        /// Runs on the text block's dispatcher thread, because it is only called through
        /// BeginInvoke.
        /// </summary>
        void SetTextBlockText(StaticTextBlock textblock, string text)
        {
            textblock.Text = text;
        }
                        
    }
}
