/*
 * Writes 0 to the widget's CurrentPreset item after a subscription, depending on the batch
 * compensation mode in the response. The single override lets the base class handle the
 * subscription first. It then checks the widget, its device, the response, the result collection
 * and the status before it reads any value.
 */
using System;
using System.Linq;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Resets the current preset to 0 once the subscription has returned valid data.
    /// </summary>
    class SetCurrentPresetValueMediator : WidgetMediatorBase
    {

        public SetCurrentPresetValueMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) : 
            base(name, dataConfiguration, widgetDefinition, logger) 
        {
            _Log = logger;
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handling runs before any check, so it takes place even when the response is
            // rejected below.
            base.AfterSubscribe(sender, eventArgs);

            // A missing widget, device, response or result collection, or an error status, logs
            // and stops, so CurrentPreset keeps its value.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("SetupDiscreteBatcherMediator :: AfterSubscribe : Response Value is NULL ");
                return;
            }

            // Nothing happens when the response does not contain CurrentPreset or its value is
            // null.
            if (!eventArgs.Response.ResultCollection.Contains("CurrentPreset") || eventArgs.Response.ResultCollection["CurrentPreset"].Value == null)
            {
                // A response without a usable CurrentPreset is not treated as an error, so this
                // returns without logging.
                return;
            }
            if (eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() != "0" ||
                eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() != "1" ||
                eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() != "2" ||
                eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() != "3" ||
                eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() != "4" ||
                eventArgs.Response.ResultCollection["BatchCompensationMode"].Value.ToString() != "5")
            {
                // The write goes through the widget, so the response's result collection stays as
                // it was.
                _DeviceWidget.SetValue("CurrentPreset", 0);
            }
            else
            {
                _Log.Debug("SetupDiscreteBatcherMediator :: AfterSubscribe : FixedAOCValue Value is FALSE");
            }
        }

    }
}
