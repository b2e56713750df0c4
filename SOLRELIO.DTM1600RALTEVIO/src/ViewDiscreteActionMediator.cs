/*
 * Drives the discrete input action code from a view widget and keeps the assignment item bound to
 * its enumeration. Initialize writes 1 to DiscreteInputActionCode and then reads the action code
 * and the assignment. DeviceValueChanged attaches the configured enumeration to the
 * DiscreteInputAssignment item on every device change and pushes its value back to the widget.
 * UserValueChanged writes the changed item's user value to DiscreteInputActionCode, whichever item
 * raised the event, and reads both items afterwards.
 */
using System;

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
    class ViewDiscreteActionMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Action code and assignment, built once and reused by every read in this class.
        /// </summary>
        private ItemCollection itemsToRead;
        public ViewDiscreteActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)            
        {
            itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("DiscreteInputActionCode"));
            itemsToRead.Add(new Item("DiscreteInputAssignment"));
            _Log = logger;
        }
               
        public override void Initialize()
        {
            // Initialization is skipped, with an error log, when there is no widget or device to
            // write to.
            if (_DeviceWidget == null || (_DeviceWidget.Device == null))
            {
                _Log.Error("ViewDiscreteActionMediator :: Initialize : Verification value  is NULL");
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

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);            
            // This runs for any device value change, not only changes to the assignment item.
            if (_DeviceWidget != null && (Device != null))
            {
                // The cast yields null for an item that is not an EnumDataItem, and such an item
                // is skipped.
                EnumDataItem item = _DeviceWidget.GetOrCreateBindableDataItem("DiscreteInputAssignment") as EnumDataItem;
                if (item != null && item.Definition != null && !string.IsNullOrEmpty(item.Definition.Enum))
                {
                    // The enumeration name comes from the item's own definition and is looked up
                    // in Device.FDADeviceConfiguration, not through the widget.
                    EnumerationDefinition enumDef = Device.FDADeviceConfiguration.GetEnumeration(item.Definition.Enum);
                    if (enumDef != null)
                    {
                        item.AttachEnumeration(enumDef);
                        if (!string.IsNullOrEmpty(item.Name) && item.Value != null)
                        {
                            // Setting the value again after AttachEnumeration hands the widget the
                            // item's current value with the enumeration attached.
                            _DeviceWidget.SetValue(item.Name, item.Value);
                        }
                    }
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget == null || (_DeviceWidget.Device == null))
            {
                _Log.Error("ViewDiscreteActionMediator :: UserValueChanged : Verification value  is NULL");
                return;
            }
            // The action code currently held by the widget decides the branch; without it, nothing
            // is written and an error is logged.
            DataItem actionDataItem = _DeviceWidget.GetItem("DiscreteInputActionCode");
            if (actionDataItem != null && (actionDataItem.Value != null))
            {
                // The comparison is on text, so only a value whose ToString is exactly "1" takes
                // this branch. It issues one extra read of both items before the write; after
                // that, both branches behave the same.
                if (actionDataItem.Value.ToString() == "1")
                {
                    _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemsToRead, (ReadResponse readResponse) => { if (readResponse != null) { var values = readResponse.ResultCollection; } });
                    if (sender != null && sender is DataItem)
                    {
                        DataItem item = sender as DataItem;
                        // A sender without a user value ends the method after the extra read, with
                        // nothing written.
                        if (item == null || (item.UserValue == null))
                            return;

                        ItemValueCollection write = new ItemValueCollection();
                        // The sender's user value is written as the action code, whatever the
                        // sender's own name.
                        write.Add(new ItemValue("DiscreteInputActionCode", item.UserValue));
                        _DeviceWidget.Device.WriteAsync(new OperationContext(), write, (WriteResponse writeResponse)
                            => {if (writeResponse != null){var value = writeResponse.ResultCollection;}
                                return; 
                            });
                        _DeviceWidget.Device.ReadAsync(new OperationContext(), itemsToRead, (ReadResponse readResponse)
                             => { if (readResponse != null) { var values = readResponse.ResultCollection; } return; });
                        return;
                    }
                }
                else
                {
                    if (sender != null && sender is DataItem)
                    {
                        DataItem item = sender as DataItem;
                        if (item == null || (item.UserValue == null))
                            return;

                        ItemValueCollection input = new ItemValueCollection();
                        input.Add(new ItemValue("DiscreteInputActionCode", item.UserValue));
                        _DeviceWidget.Device.WriteAsync(new OperationContext(), input, (WriteResponse writeResponse)
                            => {if (writeResponse != null){var value = writeResponse.ResultCollection;}
                                return; 
                            });
                        _DeviceWidget.Device.ReadAsync(new OperationContext(), itemsToRead, (ReadResponse readResponse)
                            => { if (readResponse != null) { var values = readResponse.ResultCollection; } return; });
                        return;
                    }                 
                }
            }
            else
            {
                // Reached when the widget has no action code item or its value is null.
                _Log.Error("ViewDiscreteActionMediator :: UserValueChanged : DiscreteInputActionCode value is NULL");
            }
        }

        private delegate void updateCallback(StaticTextBlock textblock, string value);
    }
}
