/*
 * Controls whether the MeterTemp button is visible according to the sensor type. Every device or
 * user value change, for any item, first runs the base handler and then HideButton, which starts
 * an asynchronous device read of SensorTypeCode. The visibility decision is made later, in the
 * read callback, from the SensorTypeCode item in the widget's bindable collection. The read
 * response only has to contain a non-null SensorTypeCode for that step to run.
 */
using System;
using System.Diagnostics;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class Characterization : WidgetMediatorBase
    {
        public Characterization(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Device Value Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            HideButton();
        }

        /// <summary>
        /// User value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            HideButton();
        }

        private void HideButton()
        {
            ItemCollection it = new ItemCollection();
            it.Add(new Item("SensorTypeCode"));
            // The callback may run after the widget or its device has gone away. It therefore
            // re-checks both, along with the response and its result collection, before touching
            // any control.
            _DeviceWidget.Device.ReadAsync(new OperationContext() { SessionID = _DeviceWidget.SessionID }, it, (ReadResponse readResponse) =>
            {
                if (_DeviceWidget == null || _DeviceWidget.Device == null || readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains("SensorTypeCode"))
                {
                    _Log.Error("Characterization :: HideButton : value is Null");
                    return;
                }

                ItemValueResult response = readResponse.ResultCollection["SensorTypeCode"];

                if (response != null && response.Value != null)
                {
                    DataItemCollection bindableCollection = (_DeviceWidget as WidgetController).BindableItemCollection;
                    if (bindableCollection == null)
                    {
                        _Log.Error("Characterization :: HideButton : SensorTypeCode value is Null");
                        return;
                    }
                   EnumDataItem datavalue = bindableCollection["SensorTypeCode"] as EnumDataItem;
                    IControl Meterbutton = _DeviceWidget.GetControl("MeterTemp");
                    ButtonControl button = Meterbutton as ButtonControl;
                    if (datavalue == null || datavalue.Value == null)
                    {
                        _Log.Error("Characterization :: HideButton : SensorTypeCode value is Null");
                        return;
                    }
                    // Convert.ToUInt16 accepts only 0 to 65535; a value outside that range or
                    // non-numeric text throws inside the callback.
                    int valueresponse = Convert.ToUInt16(datavalue.Value);
                    if (Meterbutton != null)
                    {
                        // Visibility changes only when MeterTemp is a ButtonControl; any other
                        // control type is left as it is, with no log entry. Example:
                        // SensorTypeCode 1 shows the button, while 0 or 2 hides it.
                        if (button != null)
                        {
                            if (valueresponse == 1)
                            {
                                Meterbutton.Visible = true;
                            }
                            else
                            {
                                Meterbutton.Visible = false;
                            }
                        }
                    }
                    else
                    {
                        _Log.Error("Characterization :: HideButton : MeterTemp is Null");
                        return;
                    }
                }
                else
                {
                    // Reached when the read result for SensorTypeCode or its value is null. In
                    // that case the button keeps its current visibility.
                    _Log.Debug("Characterization :: HideButton : Failed to get MeterTemp value");
                }
            });


        }
    }
}
