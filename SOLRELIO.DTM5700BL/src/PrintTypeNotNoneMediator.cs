/*
 * Sets the visibility of the ticket-settings and header/footer layouts from the printer type and
 * world area code in a subscription response, combined with two device feature licences.
 * AfterSubscribe stores each parsed value in a field that persists between calls. A response
 * missing either name therefore reuses the last value, or 0 before any value has arrived.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    class PrintTypeNotNoneMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        private ushort _PrinterType;
        private ushort _WorldAreaCode;

        public PrintTypeNotNoneMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : _DeviceWidget is null");
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains("printer_type"))
            {
                // A value that fails to parse resets the field to 0 through TryParse, logs an
                // error and ends the method with no visibility change.
                if (eventArgs.Response.ResultCollection.Contains("printer_type").ToString() != null && !ushort.TryParse((eventArgs.Response.ResultCollection["printer_type"].Value).ToString(), out _PrinterType))
                {
                    _Log.Error("PrintTicketMediator :: AfterSubscribe : Result is false");
                    return;
                }

            }

            if (eventArgs.Response.ResultCollection.Contains("WorldAreaCode"))
            {
                if (eventArgs.Response.ResultCollection.Contains("WorldAreaCode").ToString() != null && !ushort.TryParse((eventArgs.Response.ResultCollection["WorldAreaCode"].Value).ToString(), out _WorldAreaCode))
                {
                    _Log.Error("PrintTicketMediator :: AfterSubscribe : Result is false");
                    return;
                }

            }

            IControl transferTicketSetting = _DeviceWidget.GetControl("LayoutWindowTicket");      
            IControl printStart = _DeviceWidget.GetControl("LayoutWindowHeaderFooter");

            // Both controls are needed; if either is missing, nothing is updated.
            if (transferTicketSetting == null || printStart == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : transferTicketSetting or printStart or printCheckEnable or printTransfer is null");
                return;
            }

            // Printer type 6 takes precedence and hides the ticket settings whatever the licences
            // or area code are.
            if (_PrinterType == 6)
            {
                transferTicketSetting.Visible = false;
            }

            //Custody Transfer
            else if (_DeviceWidget.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") == true && _DeviceWidget.Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed") == false && _WorldAreaCode == 0)
            {
                // Example: custody transfer licensed, discrete batch not licensed and area code 0
                // (also the initial value) hides it. Licensing discrete batch too, or area code 1,
                // shows it.
                transferTicketSetting.Visible = false;
            }

            else
            {
                transferTicketSetting.Visible = true;
            }

            // Header/footer visibility depends only on the printer type: hidden for 6, shown for
            // any other value including the initial 0.
            printStart.Visible = _PrinterType == 6 ? false : true;
        }
    }
}
