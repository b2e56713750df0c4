using System;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// PrinterVisibleMediator class
    /// </summary>
    class PrinterVisibleMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Print controls are looked up on each subscribe and kept here between calls.
        /// </summary>
        IControl _PrintTicket;
        IControl _PrintTransferTicket;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterVisibleMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="dataConfiguration">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public PrinterVisibleMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition,logger) 
        {
            _Log = logger;
        }

        /// <summary>
        /// Set the values after the subscription is done
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The subscription event args</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("PrinterVisibleMediator :: AfterSubscribe : DeviceWidget or Device is null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("PrinterVisibleMediator :: AfterSubscribe : eventArgs or eventArgs.Response or ResultCollection is null");
                return;
            }
            // The block runs only when both keys are present, since both values are read.
            if ((eventArgs.Response.ResultCollection.Contains("WorldAreaCode") && eventArgs.Response.ResultCollection["WorldAreaCode"].Value != null)
                && ( eventArgs.Response.ResultCollection.Contains("printer_type") && eventArgs.Response.ResultCollection["printer_type"].Value != null))                
            {
                ushort inVal;
                bool isSucceeded = ushort.TryParse(eventArgs.Response.ResultCollection["WorldAreaCode"].Value.ToString(), out inVal);
                ushort outVal;
                bool isSucceeded1 = ushort.TryParse(eventArgs.Response.ResultCollection["printer_type"].Value.ToString(), out outVal);
                // Without the channel E licence, or when either value fails to parse, visibility
                // is left as it is and the case is logged.
                if (isSucceeded && isSucceeded1 && _DeviceWidget.Device.IsFeatureEnabled("IsChannelELicensed"))
                {
                    // If Micro removed, the Print Tickets  need to hide
                    if (outVal != 6)
                    {
                        _PrintTicket = _DeviceWidget.GetControl("PrintTicket19");
                        _PrintTransferTicket = _DeviceWidget.GetControl("PrintTransferTicket20");

                        if (_PrintTicket == null || _PrintTransferTicket == null)
                        {
                            _Log.Error("PrinterVisibleMediator :: AfterSubscribe : _PrintTicket or _PrintTransferTicket is null");
                            return;
                        }
                        //Print Transfer Ticket is visible only for world area code 1 and Custody Transfer Licensed
                        _PrintTransferTicket.Visible = !(!_DeviceWidget.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") || inVal != 1);
                        // Visible for world area codes 0 and 1; any other code hides it.
                        _PrintTicket.Visible = !(inVal != 1 && inVal != 0);
                    }
                }
                else
                {
                    _Log.Error("PrinterVisibleMediator :: AfterSubscribe : result is false");
                    return;
                }
            }
        }    
    }

}
