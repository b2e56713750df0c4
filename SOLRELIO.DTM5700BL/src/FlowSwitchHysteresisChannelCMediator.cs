/*
 * Converts the FlowRateSwitchHysteresis_ChannelC item between the number the user sees and the
 * number the device holds. Before a write, BeforeWriteItems divides the entered number by 100.
 * After the device reports a change, DeviceValueChanged reads the item back asynchronously,
 * multiplies it by 100 and shows it with five decimals. The two overrides are independent and
 * share only _DeviceWidget and _Log from WidgetMediatorBase. For example, entering 2.5 writes
 * 0.025, and a read-back of 0.025 is shown as "2.50000".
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
    class FlowSwitchHysteresisChannelCMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlowSwitchHysteresisChannelCMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        /// <param name="logger">The logger.</param>
        public FlowSwitchHysteresisChannelCMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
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
            // The base processing runs before the scaling loop, so the loop sees the item values
            // as the base left them.
            base.BeforeWriteItems(source, eventArgs);

            foreach (ItemValue poItemVal in eventArgs.ItemValueCollection)
            {
                // Only this item is rescaled; every other item in the same write passes through
                // unchanged.
                if (poItemVal.Name == "FlowRateSwitchHysteresis_ChannelC")
                {
                    float fValue = 0.0f;

                    // The value's text is parsed with the current culture; if parsing fails, the
                    // value is written as entered, without the division.
                    if (float.TryParse(poItemVal.Value.ToString(), out fValue))
                    {
                        poItemVal.Value = fValue / 100.0f;
                    }

                }
            }
        }

        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a change to this item starts the read-back; any other item gets just the base
            // handling.
            if (eventArgs.Item.Name == "FlowRateSwitchHysteresis_ChannelC")
            {
                ItemCollection dataItemCollection = new ItemCollection();
                dataItemCollection.Add(new Item("FlowRateSwitchHysteresis_ChannelC"));

                // The callback runs when the read completes, under the widget's current session.
                // By then the widget or its device may be gone, and the first check returns
                // quietly in that case.
                _DeviceWidget.AsyncIO.ReadAsync(new OperationContext { SessionID = _DeviceWidget.SessionID }, dataItemCollection, (readResponse) =>
                {
                    if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null)
                    {
                        return;
                    }

                    // A missing result collection, a missing entry or a null value logs an error
                    // and leaves the shown item as it was.
                    if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("FlowRateSwitchHysteresis_ChannelC") && readResponse.ResultCollection["FlowRateSwitchHysteresis_ChannelC"].Value != null)
                    {
                        DataItem poDataItem = _DeviceWidget.GetItem(eventArgs.Item.Name);

                        if(poDataItem != null)
                        {
                            // The converted text replaces the item value, and IsHot is cleared
                            // only afterwards. A value that does not parse is set as an empty
                            // string.
                            poDataItem.SetValue(GetConvertedValueToDisplay(readResponse.ResultCollection["FlowRateSwitchHysteresis_ChannelC"].Value));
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
        /// Parses the device value, multiplies it by 100 and formats it with exactly five decimals,
        /// so 0.0125 becomes "1.25000". Text that does not parse gives an empty string, and a
        /// thrown exception falls back to the raw value's text.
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
