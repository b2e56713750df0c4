/*
 * Keeps an alert severity view in step with the device. A user edit writes the changed item to the
 * device. Both a user edit and a device change of AlarmIndexCode then start an asynchronous read
 * of the index and severity pair built in the constructor. The read callback maps the raw values
 * through device enumerations and queues a "Severity is set to" message for the currentSeverity
 * text block on that control's dispatcher. Each callback checks the widget, device and response
 * again, because it runs after the calling method has returned.
 */
using System;
using System.Linq;
using System.Text;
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
    /// <summary>
    /// Mediator for the view screen: it writes each user change at once and shows the resulting
    /// severity of the current alert.
    /// </summary>
    class ViewAlertSeverityMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Built once in the constructor and reused by every read, so both handlers always request
        /// the same two items, AlarmIndexCode and AlarmSeverityCode.
        /// </summary>
        private ItemCollection _ItemsToRead;

        /// <summary>
        /// Only fills the read list and keeps the logger; no device traffic starts until a value
        /// changes.
        /// </summary>
        public ViewAlertSeverityMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _ItemsToRead = new ItemCollection();
            this._ItemsToRead.Add(new Item("AlarmIndexCode"));
            this._ItemsToRead.Add(new Item("AlarmSeverityCode"));

            _Log = logger;
        }
        public override void UserValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // With no widget or device, the edit is dropped before the base handler, the write or
            // the read runs.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            base.UserValueChanged(sender, eventArgs);

            // Only a DataItem sender carries the name and user value needed for the write.
            if (sender != null && sender is DataItem)
            {
                // The cast cannot fail here because the type was checked just above; selectedItem
                // is also captured by the read callback below.
                DataItem selectedItem = sender as DataItem;
                // The write carries only the changed item, as its name and user value, so one edit
                // sends exactly one ItemValue.
                ItemValueCollection writeItems = new ItemValueCollection();
                writeItems.Add(new ItemValue(selectedItem.Name, selectedItem.UserValue));
                // The write callback only logs the written item's name and does nothing else with
                // the response.
                _DeviceWidget.Device.WriteAsync(new OperationContext(), writeItems, delegate(WriteResponse writeResponse)
                {
                    _Log.Info("ViewAlertSeverityMediator :: UserValueChanged : " + writeItems[0].Name + " write sucess ");
                    return;
                });

                // The read is queued right after the write and does not wait for the write's
                // callback.
                _DeviceWidget.Device.ReadAsync(new OperationContext { Priority = 1, SessionID = _DeviceWidget.SessionID },
                                          this._ItemsToRead, delegate(ReadResponse readResponse)
                                          {
                                              // The widget may have been torn down by the time the
                                              // read answers, so its state is checked again before
                                              // anything is touched.
                                              if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                                              {
                                                  return;
                                              }
                                              ItemValueResultCollection itemValueResultCollection = readResponse.ResultCollection;
                                              // A null or empty result collection ends the
                                              // callback and leaves the shown text unchanged.
                                              if (itemValueResultCollection != null && itemValueResultCollection.Count > 0)
                                              {
                                                  // Both results are looked up by name and must be
                                                  // non-null before the severity is mapped.
                                                  ItemValueResult alarmIndex = itemValueResultCollection["AlarmIndexCode"];
                                                  ItemValueResult alarmSeverity = itemValueResultCollection["AlarmSeverityCode"];
                                                  if (alarmIndex != null && alarmSeverity != null)
                                                  {
                                                      // A missing enumeration or a severity value with no
                                                      // matching item ends the callback without changing
                                                      // the text.
                                                      EnumerationDefinition severityEnumeration = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                                                      EnumItemDefinition selectedEnum = severityEnumeration != null ? severityEnumeration.GetItemMatchingValue(alarmSeverity.Value) : null;
                                                      if (selectedEnum == null)
                                                      {
                                                          return;
                                                      }
                                                      // The alert part is the edited item's own Text,
                                                      // captured from the outer method, and the severity
                                                      // part is the enumeration Name as it stands, with no
                                                      // resource lookup; for example an item with Text "X"
                                                      // and a matched Name "Y" gives "X Severity is set to
                                                      // Y".
                                                      string alarmText = selectedItem.Text + " Severity is set to " + selectedEnum.Name;
                                                      StaticTextBlock alertSeverity = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                                                      if (alertSeverity != null)
                                                      {
                                                          // The text is not set from the callback; the update
                                                          // is queued on the text block's dispatcher with the
                                                          // control and the message as arguments.
                                                          alertSeverity.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), new object[] { alertSeverity, alarmText });
                                                      }
                                                  }
                                              }
                                              return;
                                          });
            }
        }


        /// <summary>
        /// Adds nothing beyond the base subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only an alert index change needs the severity to be re-read; other device changes
            // are handled by the base class.
            if (eventArgs.Item.Name == "AlarmIndexCode")
            {
                // The same two-item read as in UserValueChanged, with the same priority and
                // session, so both paths show the freshest pair.
                _DeviceWidget.Device.ReadAsync(new OperationContext { Priority = 1, SessionID = _DeviceWidget.SessionID },
                                          this._ItemsToRead, delegate(ReadResponse readResponse)
                                          {
                                              if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                                              {
                                                  return;
                                              }
                                              ItemValueResultCollection itemValueResultCollection = readResponse.ResultCollection;
                                              // Contains is checked first, so a partial response
                                              // causes no lookup of a missing item.
                                              if (itemValueResultCollection != null 
                                                  && itemValueResultCollection.Count > 0
                                                  && itemValueResultCollection.Contains("AlarmIndexCode")
                                                  && itemValueResultCollection.Contains("AlarmSeverityCode"))
                                              {
                                                  ItemValueResult alarmIndex = itemValueResultCollection["AlarmIndexCode"];
                                                  ItemValueResult alarmSeverity = itemValueResultCollection["AlarmSeverityCode"];
                                                  if (alarmIndex != null && alarmSeverity != null)
                                                  {                                                      
                                                      // Despite its name, selectedEnum holds the severity
                                                      // enumeration definition, not a matched item.
                                                      EnumerationDefinition selectedEnum = _DeviceWidget.Device.GetEnumeration("AlarmSeverityCodeEnumeration");
                                                      // The alert name comes from
                                                      // AlertIndexCodeEnumeration, while the severity name
                                                      // comes from AlarmSeverityCodeEnumeration.
                                                      EnumerationDefinition transducerEnum = _DeviceWidget.Device.GetEnumeration("AlertIndexCodeEnumeration");

                                                      // Each raw value is matched against its own
                                                      // enumeration: severity against
                                                      // AlarmSeverityCodeEnumeration and index against
                                                      // AlertIndexCodeEnumeration.
                                                      EnumItemDefinition severetyEnumText = selectedEnum != null ? selectedEnum.GetItemMatchingValue(alarmSeverity.Value) : null;
                                                      EnumItemDefinition transducerEnumText = transducerEnum != null ? transducerEnum.GetItemMatchingValue(alarmIndex.Value) : null;
                                                      // All four lookups must succeed; if any is missing,
                                                      // the text is left as it was.
                                                      if (selectedEnum != null && transducerEnum != null && severetyEnumText != null && transducerEnumText != null)
                                                      {
                                                          // The status text uses localized resource strings
                                                          // built from the alert label and the severity name.
                                                          string alarmText = base.Device.ResourceProvider.GetString(transducerEnumText.Label) + " Severity is set to " + base.Device.ResourceProvider.GetString(severetyEnumText.Name);
                                                          // Writes to the same currentSeverity control as the
                                                          // user-edit path, so whichever read answers last
                                                          // decides the text shown.
                                                          StaticTextBlock alertSeverity = _DeviceWidget.GetControl("currentSeverity") as StaticTextBlock;
                                                          if (alertSeverity != null)
                                                          {
                                                              alertSeverity.Dispatcher.BeginInvoke(new updateCallback(this.SetTextBlockText), new object[] { alertSeverity, alarmText });
                                                          }
                                                      }
                                                  }
                                              }
                                              return;
                                          });
            }
        }


        /// <summary>
        /// Matches the signature of SetTextBlockText so the method can be handed to
        /// Dispatcher.BeginInvoke with its arguments packed in an object array.
        /// </summary>
        private delegate void updateCallback(StaticTextBlock textblock, string value);
        /// <summary>
        /// Runs on the text block's dispatcher and only assigns the text built by a read callback.
        /// </summary>
        void SetTextBlockText(StaticTextBlock textblock, string text)
        {
            textblock.Text = text;
        }
    }

}
