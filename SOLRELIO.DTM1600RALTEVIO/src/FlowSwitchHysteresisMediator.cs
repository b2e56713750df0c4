/*
 * Converts the flow rate switch hysteresis between the value shown in the widget and the value
 * held by the device, which is 100 times smaller. BeforeWriteItems divides the user's entry by 100
 * before it is written. DeviceValueChanged re-reads the item from the device whenever it changes
 * and displays the result multiplied by 100 through GetConvertedValueToDisplay. An entry of 5 is
 * therefore written as 0.05 and shown again as 5.00000.
 */
using System;
using System.Linq;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System.Xml.Serialization;
using System.Windows;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class FlowSwitchHysteresisMediator : WidgetMediatorBase
    
    {
        public FlowSwitchHysteresisMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger) 
        {
            _Log = logger;
        }

     public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            // The base handler runs first, and only then is the hysteresis entry rescaled in
            // place; other items pass through unchanged.
            base.BeforeWriteItems(source, eventArgs);
            foreach (var itemValue in eventArgs.ItemValueCollection)
            {
                if (itemValue.Name == "FlowRateSwitchHysteresis")
                {
                    Single value = 0;
                    // Text that does not parse as a Single under the current culture is written
                    // unscaled.
                    if (Single.TryParse(itemValue.Value.ToString(), out value))
                    {
                        itemValue.Value = value / 100;
                    }
                }
            }

        }

         public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "FlowRateSwitchHysteresis")
            {
                ItemCollection itemsToRead = new ItemCollection();
                itemsToRead.Add(new Item("FlowRateSwitchHysteresis"));
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), itemsToRead, (ReadResponse readResponse) => {
                
                // The read completes later, in this callback, so the widget and device are checked
                // again before the item is updated.
                if ((_DeviceWidget != null) && (_DeviceWidget.Device != null) && (readResponse != null))
                    {
                        if(readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("FlowRateSwitchHysteresis") && readResponse.ResultCollection["FlowRateSwitchHysteresis"].Value != null)
                        {
                            DataItem item = _DeviceWidget.GetItem(eventArgs.Item.Name);
                            if (item != null)
                            {
                                item.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["FlowRateSwitchHysteresis"].Value));
                                item.IsHot = false;
                            }
                        }
                        else
                        {
                             // Reached when the response lacks the item or its value; the widget
                             // keeps its previous value.
                             _Log.Error("FlowSwitchHysteresisMediator :: Failed to get Flow Rate Switch Hysteresis Value");
                        }
                    }
                    return; });
            }
         }

        private string GetConvertedValueToDisplay(object value)
        {    
            string displayValue = string.Empty;
            try
            {
                Single ReadValue;
                // An unparsable value gives an empty string, while 0.0125 from the device becomes
                // "1.25000", always with five decimals.
                if (Single.TryParse(value.ToString(), out ReadValue))
                {
                    ReadValue = ReadValue * 100;
                     displayValue = string.Format("{0:0.00000}", ReadValue);
                }
                return displayValue;
            }
            catch (Exception ex)
            {
                _Log.Error("CommunicationHartMediator :: GetConvertedValueToDisplay: Exception Captured" + ex);
                // If the conversion throws, the raw value's text is shown unscaled.
                displayValue = value.ToString();
            }
            return displayValue;
        }
    }
}
