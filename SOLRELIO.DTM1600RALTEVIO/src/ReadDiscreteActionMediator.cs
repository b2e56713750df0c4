/*
 * Keeps the discrete input action code on the device in step with the widget and shows which
 * assignment results. Initialize writes 1 to DiscreteInputActionCode and then reads the action
 * code and the assignment back. UserValueChanged writes the changed item's user value to the
 * device under that item's own name and reads both items again. It then looks up the assignment's
 * name in DiscreteInputAssignmentEnumeration and shows it in the CurrentAssignment text block. The
 * itemsToRead collection is built once in the constructor and reused by every read.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System.Windows.Threading;
using System.Xml.Serialization;
using SOLRELIO.Controls;


namespace SOLRELIO.DTM1600RALTEVIO
{
    class ReadDiscreteActionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// The two items read after each write: the action code first, then the assignment.
        /// </summary>
        private ItemCollection itemsToRead;
        public ReadDiscreteActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)            
        {
            itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("DiscreteInputActionCode"));
            itemsToRead.Add(new Item("DiscreteInputAssignment"));
            _Log = logger;
        }
               
        public override void Initialize()
        {
            // Without a widget and device, neither the write nor the read can be issued, so
            // initialization stops after logging.
            if (_DeviceWidget == null || (_DeviceWidget.Device == null))
            {
                _Log.Error("ReadDiscreteActionMediator :: Initialize : Verification value  is NULL");
                return;
            }
            ItemValueCollection input = new ItemValueCollection();
            input.Add(new ItemValue("DiscreteInputActionCode", 1));
            _DeviceWidget.Device.WriteAsync(new OperationContext(), input, (WriteResponse writeResponse)
                => {if (writeResponse != null){var value = writeResponse.ResultCollection;}
                    return; });
            _DeviceWidget.Device.ReadAsync(new OperationContext(), itemsToRead, (ReadResponse readResponse)
                 => { if (readResponse != null) { var values = readResponse.ResultCollection; } return; });
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || (_DeviceWidget.Device == null))
            {
                _Log.Error("ReadDiscreteActionMediator :: UserValueChanged : Verification value  is NULL");
                return;
            }
            if (sender != null && sender is DataItem)
            {
                DataItem selectedItem = sender as DataItem;
                // A selection with no user value writes nothing.
                if (selectedItem == null || (selectedItem.UserValue == null))
                    return;

                ItemValueCollection input = new ItemValueCollection();
                  input.Add(new ItemValue(selectedItem.Name, selectedItem.UserValue));
                _DeviceWidget.Device.WriteAsync(new OperationContext(), input, (WriteResponse writeResponse)
                    => {if (writeResponse != null){var value = writeResponse.ResultCollection;}
                        return;
                    });
                _DeviceWidget.Device.ReadAsync(new OperationContext(), itemsToRead, (ReadResponse readResponse) =>
                { if (readResponse == null || (readResponse.ResultCollection == null)) { _Log.Error("ReadDiscreteActionMediator :: UserValueChanged : Verification value  is NULL"); return; }
                    ItemValueResultCollection values = readResponse.ResultCollection; 
                    if (values != null && values.Count > 0)
                    {
                        var actionValue = values["DiscreteInputActionCode"];
                        var assignmentValue = values["DiscreteInputAssignment"];
                        // Only the assignment value feeds the text; the action code result must
                        // merely be present.
                        if (actionValue != null && assignmentValue != null && (assignmentValue.Value != null) && (_DeviceWidget != null && (_DeviceWidget.Device != null)))
                        {
                            EnumerationDefinition enumDef = _DeviceWidget.Device.GetEnumeration("DiscreteInputAssignmentEnumeration");
                            if (enumDef == null)
                            {
                                _Log.Error("ReadDiscreteActionMediator :: UserValueChanged : enumDef is Null");
                                return;
                            }
                            // The raw assignment value is mapped to its enumeration item, so the
                            // text shows a name rather than a number.
                            EnumItemDefinition enumItemDef = enumDef.GetItemMatchingValue(assignmentValue.Value);
                            if (string.IsNullOrEmpty(enumItemDef.Name))
                            {
                                _Log.Error("ReadDiscreteActionMediator :: UserValueChanged : enumItem name Null or Empty");
                                return;
                            }
                            // For example, an item whose Text is "Input" and an enumeration item
                            // named "Reset" give "Input is assigned to Reset".
                            string assignment = selectedItem.Text + " is assigned to " + enumItemDef.Name;
                            StaticTextBlock tb = _DeviceWidget.GetControl("CurrentAssignment") as StaticTextBlock;
                            if (tb != null)
                            {
                                // BeginInvoke queues SetTextBlockText on the text block's
                                // dispatcher, so the Text property is set on the thread that owns
                                // the control.
                                tb.Dispatcher.BeginInvoke(new updateCallback(SetTextBlockText), tb, assignment);                                    
                            }
                        }
                    }
                    return;
                });
                }
            }

            private delegate void updateCallback(StaticTextBlock textblock, string value);
            /// <summary>
            /// Target of the updateCallback delegate; it only assigns the text.
            /// </summary>
            private void SetTextBlockText(StaticTextBlock textblock, string text)
            {
                textblock.Text = text;
            }
    }
}
