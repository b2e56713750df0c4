/*
 * Reacts to the subscription result for the widget by reading its "OutputType" value. When that
 * value parses to 2, it swaps the enumeration attached to the "pvr_action" item and writes that
 * item's current value back through the widget controller. Only AfterSubscribe carries logic; the
 * constructor just keeps the logger.
 */
using System; 
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;


namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// NetOilActionMediator class
    /// </summary>
    class NetOilActionMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetOilActionMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="dataConfiguration">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public NetOilActionMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition,logger)
        {
            // Keeps the logger in _Log, which every error path of AfterSubscribe writes to.
            _Log = logger;
        }

        /// <summary>
        /// Set the values after the subscription is done
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The subscription event args</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            // Both the widget and its device are used later, for GetItem and for
            // FDADeviceConfiguration, so either being null ends the handler after logging.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("NetOilActionMediator :: AfterSubscribe : DeviceWidget or Device is null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("NetOilActionMediator :: AfterSubscribe : eventArgs or eventArgs.Response or ResultCollection is null");
                return;
            }
            // A missing or null "OutputType" entry ends the handler silently, with no log and no
            // change to the action item.
            if (eventArgs.Response.ResultCollection.Contains("OutputType") && eventArgs.Response.ResultCollection["OutputType"].Value != null)
            {
                ushort outputType;
                // ushort.TryParse fails for text, negatives or values above 65535, and that case
                // reaches the else branch and is logged. For example, "2" parses to 2 and goes on,
                // while "-1" fails.
                if (ushort.TryParse(eventArgs.Response.ResultCollection["OutputType"].Value.ToString(), out outputType))
                {
                    EnumDataItem action = _DeviceWidget.GetItem("pvr_action") as EnumDataItem;
                    // An item that is missing or is not an EnumDataItem leaves nothing to change,
                    // and any output type other than 2 also passes through with no change.
                    if (action != null)
                    {
                        //if  SS output Type =>  2nd action(GOOD)
                        if (outputType == 2)
                        {
                            // If the configuration has no enumeration by this name, the action
                            // item keeps whatever enumeration it already had.
                            EnumerationDefinition enumItem = _DeviceWidget.Device.FDADeviceConfiguration.GetEnumeration("NetActionEnumeration1");
                            if (enumItem != null)
                            {
                                action.AttachEnumeration(enumItem);
                               
                                   
                                    // After attaching, the item's current value is written back
                                    // through SetValue under the new enumeration. An empty name or
                                    // a null value skips the write.
                                    if (!string.IsNullOrEmpty(action.Name) && action.Value != null)
                                    {
                                        _DeviceWidget.SetValue(action.Name, action.Value);
                                    }
                                  
                            }

                        }
                    }
                }
                else
                {
                    _Log.Error("NetOilActionMediator :: AfterSubscribe : result is false");
                    return;
                }
            }
        }

    }
}
