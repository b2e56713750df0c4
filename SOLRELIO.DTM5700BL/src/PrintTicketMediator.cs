/*
 * Shows or hides four printing controls of a device widget when a subscription response arrives.
 * AfterSubscribe parses up to four numeric settings from the response into fields. It then sets
 * each control's visibility from those fields and from the device's custody-transfer licence. The
 * fields persist between calls, so a response that omits a name keeps the earlier value, or 0
 * before any value has arrived.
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
    class PrintTicketMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Settings are held as ushort. A value that is not a whole number from 0 to 65535 fails
        /// ushort.TryParse, and a failed parse sets the field to 0.
        /// </summary>
        private ushort _PrinterType;
        private ushort _WorldAreaCode;
        private ushort _PrintTicket19;
        private ushort _PrintTransferTicket20;

        public PrintTicketMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Base handling runs before any check, so it still happens when the method returns
            // early below.
            base.AfterSubscribe(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : _DeviceWidget is null");
                return;
            }

            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : eventArgs or ResultCollection is null");
                return;
            }

            // Any one of the four names being present opens the block, and each read below only
            // runs for a name that is present in the response.
            if (eventArgs.Response.ResultCollection.Contains("printer_type") && eventArgs.Response.ResultCollection.Contains("printer_type").ToString() != null ||
                 eventArgs.Response.ResultCollection.Contains("WorldAreaCode") && eventArgs.Response.ResultCollection.Contains("WorldAreaCode").ToString() != null ||
                 eventArgs.Response.ResultCollection.Contains("PrintTicket19") && eventArgs.Response.ResultCollection.Contains("PrintTicket19").ToString() != null ||
                 eventArgs.Response.ResultCollection.Contains("PrintTransferTicket20") && eventArgs.Response.ResultCollection.Contains("PrintTransferTicket20").ToString() != null)
            {
                // A value that fails to parse logs an error and ends the method before any control
                // is touched, so the controls keep their previous visibility. By then TryParse has
                // reset this field to 0, and settings parsed earlier in this block keep their new
                // values.
                if (eventArgs.Response.ResultCollection.Contains("printer_type") && !ushort.TryParse((eventArgs.Response.ResultCollection["printer_type"].Value).ToString(), out _PrinterType))
                {
                    _Log.Error(GetType().Name + " :: AfterSubscribe : Result is false");
                    return;
                }

                if (eventArgs.Response.ResultCollection.Contains("WorldAreaCode") && !ushort.TryParse((eventArgs.Response.ResultCollection["WorldAreaCode"].Value).ToString(), out _WorldAreaCode))
                {
                    _Log.Error(GetType().Name + " :: AfterSubscribe : Result is false");
                    return;
                }

                if (eventArgs.Response.ResultCollection.Contains("PrintTicket19") && !ushort.TryParse((eventArgs.Response.ResultCollection["PrintTicket19"].Value).ToString(), out _PrintTicket19))
                {
                    _Log.Error(GetType().Name + " :: AfterSubscribe : Result is false");
                    return;
                }

                if (eventArgs.Response.ResultCollection.Contains("PrintTransferTicket20") && !ushort.TryParse((eventArgs.Response.ResultCollection["PrintTransferTicket20"].Value).ToString(), out _PrintTransferTicket20))
                {
                    _Log.Error(GetType().Name + " :: AfterSubscribe : Result is false");
                    return;
                }

            }
            // The lookups happen after parsing, and a single missing control stops all four
            // visibility updates.
            IControl printDiscreteAction = _DeviceWidget.GetControl("print_paper_check_enable");
            IControl printTransfer = _DeviceWidget.GetControl("PrintTransferLayout");
            IControl printTransferGridControl = _DeviceWidget.GetControl("LayoutDA");
            IControl transfertictotalsInv = _DeviceWidget.GetControl("TicketSubLayout");

            if (printDiscreteAction == null || printTransfer == null || printTransferGridControl == null ||
                transfertictotalsInv == null)
            {
                _Log.Error(GetType().Name + " :: AfterSubscribe : printDiscreteAction or printCheckEnable or printTransfer or transfertictotals or transferticinv is null");
                return;
            }

            //Custody Transfer
            if (_DeviceWidget.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") == true && _WorldAreaCode == 1)
            {
                // Example: with the licence present, WorldAreaCode 1 and PrintTransferTicket20 at
                // 251, the transfer layout is hidden while the ticket sub-layout stays visible.
                // Any other PrintTransferTicket20 value shows both.
                printTransfer.Visible = _PrintTransferTicket20 == 251 ? false : true;
                transfertictotalsInv.Visible = true;
            }

            else
            {
                // Without the licence, or with any WorldAreaCode other than 1 (including the
                // initial 0), both custody controls are hidden.
                printTransfer.Visible = false;
                transfertictotalsInv.Visible = false;
            }

            // Printer type 0 or 5 shows the paper-check control. Because the field starts at 0,
            // the control is also shown until a printer_type value arrives.
            if (_PrinterType == 0 || _PrinterType == 5)
                printDiscreteAction.Visible = true;
            else
                printDiscreteAction.Visible = false;

            // The grid layout is hidden when the printer type is 6 or PrintTicket19 is 251. For
            // example, printer type 5 with PrintTicket19 at 0 leaves it visible.
            if ((_PrinterType == 6 || _PrintTicket19 == 251))
                printTransferGridControl.Visible = false;
            else
                printTransferGridControl.Visible = true;
        }
    }
}
