/*
 * Picks the unit shown by the preset tab's XEnd warning and overrun alert point text controls each
 * time a subscription response arrives. AfterSubscribe reads the widget's ConfigureBy item. Zero
 * selects the "Percentage" unit data item, and any other number selects
 * "FlowSource_ConfigurePresetsByUnit". SetUnitDataItemForItem applies the chosen unit to one named
 * control, and the device control is refreshed after both calls.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    ///   This class helps for changing unit of xend warning and overrun alert point controls in preset tab
    /// </summary>
    public class ConfigureByUnitMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public ConfigureByUnitMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///   This function is overrides base Mediator class to provide unit for controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // A missing widget, device, response or result collection, or an error status, stops
            // here, so no unit changes for that response.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null ||
                eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("ConfigureByUnitMediator :: AfterSubscribe : Response Value is NULL ");
                return;
            }

            ushort configureByValue;
            // The item value is turned into text and parsed. Values such as "0" or "2" pass, but
            // "abc", a negative number or anything above 65535 fails and leaves the current units
            // in place.
            if (!ushort.TryParse(_DeviceWidget.GetItem("ConfigureBy").Value.ToString(), out configureByValue))
            {
                _Log.Error("ConfigureByUnitMediator :: AfterSubscribe : Failed to parse the value");
                return;
            }

            if (configureByValue == 0)
            {
                // The overrun alert point is updated only when the response carries both items.
                // Otherwise only the XEnd warning gets the unit, even when the response lacks that
                // item.
                if (eventArgs.Response.ResultCollection.Contains("DiscreteBatchPresetXEndWarning")
                    && eventArgs.Response.ResultCollection.Contains("OverrunAlertPoint"))
                {
                    SetUnitDataItemForItem("OverrunAlertPoint", "Percentage");
                    SetUnitDataItemForItem("DiscreteBatchPresetXEndWarning", "Percentage");
                }
                else
                {
                    SetUnitDataItemForItem("DiscreteBatchPresetXEndWarning", "Percentage");
                }
            }
            else if (eventArgs.Response.ResultCollection.Contains("DiscreteBatchPresetXEndWarning")
                     && eventArgs.Response.ResultCollection.Contains("OverrunAlertPoint"))
            {
                SetUnitDataItemForItem("OverrunAlertPoint",
                    "FlowSource_ConfigurePresetsByUnit");
                SetUnitDataItemForItem("DiscreteBatchPresetXEndWarning",
                    "FlowSource_ConfigurePresetsByUnit");
            }
            else
            {
                SetUnitDataItemForItem("DiscreteBatchPresetXEndWarning", "FlowSource_ConfigurePresetsByUnit");
            }

            // Refresh runs once after both controls may have changed, so the new units appear
            // together.
            _DeviceWidget.Device.RefreshControl();
          
        }

        /// <summary>
        ///   SetUnitDataItem for deviaceWidget
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="unit"></param>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            // Returns before the control lookup, so a missing widget or device means no control is
            // touched.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("ConfigureByUnitMediator :: SetUnitDataItemForItem : Verification value is NULL");
                return;
            }

            var control = _DeviceWidget.GetControl(itemName);
            // A missing control, or one that is not a TextControl, is skipped without a log entry.
            if (control is TextControl)
            {
                var xEndWarning = control as TextControl;
                if (xEndWarning != null)
                {
                    if (!String.IsNullOrEmpty(unit))
                    {
                        xEndWarning.SetUnitDataItem(unit);
                    }
                    else
                    {
                        // An empty unit is logged and still passed on to the control as an empty
                        // unit name.
                        _Log.Info(String.Format("ConfigureByUnitMediator :: SetUnitDataItemForItem : {0} unit is empty", itemName));
                        xEndWarning.SetUnitDataItem("");
                    }
                }
            }
        }
    }
}
