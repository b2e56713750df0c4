/*
 * Handles the FlowRateSwitchHysteresis item in two scales. Values typed into the widget are
 * divided by 100 in BeforeWriteItems before they go to the device. When the device reports a
 * change, DeviceValueChanged starts an asynchronous read of the item and shows the result
 * multiplied by 100, with five decimals. The overrides share only the _DeviceWidget and _Log
 * members of WidgetMediatorBase. For example, entering 7.5 writes 0.075, and reading 0.075 shows
 * "7.50000".
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;

using SOLRELIO.DeviceUI.Mediators;

using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Data;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    class FlowSwitchHysteresisMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlowSwitchHysteresisMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        /// <param name="logger">The logger.</param>
        public FlowSwitchHysteresisMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Before write items.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event args.</param>
        public override void BeforeWriteItems(object source, SOLRELIO.Client.WriteItemsEventArgs eventArgs)
        {
            // The base handling is done before any value in the collection is divided.
            base.BeforeWriteItems(source, eventArgs);

            foreach (ItemValue poItemVal in eventArgs.ItemValueCollection)
            {
                // Items with any other name are left untouched by this loop.
                if (poItemVal.Name == "FlowRateSwitchHysteresis")
                {
                    float fValue = 0.0f;

                    // Current-culture parsing of the value's text; on failure the value stays as
                    // typed and is written unscaled.
                    if (float.TryParse(poItemVal.Value.ToString(),out fValue))
                    {
                        poItemVal.Value = fValue / 100.0f;
                    }

                }
            }
        }

        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // A read-back starts only for this item's change; other items just get the base
            // behaviour.
            if (eventArgs.Item.Name == "FlowRateSwitchHysteresis")
            {
                ItemCollection dataItemCollection = new ItemCollection();
                dataItemCollection.Add(new Item("FlowRateSwitchHysteresis"));

                // The read completes later on a callback under the widget's session. The callback
                // first returns silently if the widget, its device or the response has gone
                // missing.
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, dataItemCollection, (readResponse) =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        return;
                    }

                    // All three conditions must hold before conversion; otherwise only an error is
                    // logged and the shown value is left as it was.
                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("FlowRateSwitchHysteresis") && readResponse.ResultCollection["FlowRateSwitchHysteresis"].Value != null)
                    {
                        DataItem poDataItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if(poDataItem != null)
                        {
                            // SetValue receives the converted text, empty if the value did not
                            // parse, and IsHot is reset after it.
                            poDataItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["FlowRateSwitchHysteresis"].Value));
                            poDataItem.IsHot = false;
                        }
                    }
                    else
                    {
                        _Log.Error("FlowSwitchHysteresisMediator :: Failed to get Flow Rate Switch Hysteresis Value");
                    }
                });
            }

        }

        /// <summary>
        /// Turns a device value into display text by parsing, multiplying by 100 and formatting to
        /// five decimals, for example 0.2 gives "20.00000". Unparsable input yields an empty
        /// string, and any exception yields the raw value's text.
        /// </summary>
        private string GetConvertedValueToDisplay(object value)
        {
            string strVal = string.Empty;

            try
            {
                float fValue = 0.0f;
                if (float.TryParse(value.ToString(), out fValue))
                {
                    fValue *=100;

                    strVal = string.Format("{0:0.00000}", fValue); // Format with 5 decimal places.                    
                }

                return strVal;
            }
            catch (Exception ex)
            {
                _Log.Exception("CommunicationHartMediator :: GetConvertedValueToDisplay: Exception Captured", ex);
                strVal = value.ToString();
            }

            return strVal;
        }
    }
}
