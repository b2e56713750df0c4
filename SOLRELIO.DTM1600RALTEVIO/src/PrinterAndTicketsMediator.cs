/*
 * Lays out the printer, ticket and header/footer controls after a subscription completes, based on
 * the device's PrinterType value. It also shows the automatic end-of-batch ticket option only when
 * the discrete batch feature is licensed. AfterSubscribe takes the PrinterType text from the
 * subscription response, stores it in a field and parses it into printerType. It then fetches
 * every affected control before changing any of them. Three printer type values each set their own
 * combination of visible and enabled controls; other values leave the printer controls untouched.
 */
using SOLRELIO.DeviceUI.Mediators;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Implements a the show/hide funcionality for Printing Control.
    /// </summary>
    public class PrinterAndTicketsMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Parsed printer type. Each successful parse in AfterSubscribe overwrites it.
        /// </summary>
        private ushort printerType;
        /// <summary>
        /// Last PrinterType text seen in a subscription response. It starts empty and is only
        /// overwritten when a response carries a non-null PrinterType, so a later response without
        /// that item reuses the earlier text.
        /// </summary>
        string _PointerTypeValue = string.Empty;

        public PrinterAndTicketsMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            this._Log = logger;
        }

        /// <summary>
        /// This function is called after the subscribe function is called in instant communication manager.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="eventArgs">RealTime value change series</param>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            // PrinterType is looked up in the response collection below. A null response or
            // collection ends the call without any layout change.
            if (_DeviceWidget == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : DeviceWidget or eventArgs.Response or eventArgs.Response.ResultCollectionis null", GetType().Name));
                return;
            }

            if (eventArgs.Response.ResultCollection.Contains("PrinterType") && eventArgs.Response.ResultCollection["PrinterType"].Value != null)
            {
                _PointerTypeValue = eventArgs.Response.ResultCollection["PrinterType"].Value.ToString();
            }
            // ushort.TryParse rejects the starting empty string, non-numeric text, negative
            // numbers and values above 65535. In those cases nothing is shown or hidden, including
            // the auto-print control further down.
            if (!ushort.TryParse(_PointerTypeValue, out printerType))
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : Failed to parse the value", GetType().Name));
                return;
            }

            
            // Every control is fetched and null-checked before any visibility is set. If any one
            // is missing, the method returns and the screen keeps its previous layout. The order
            // of the checks only decides which name gets logged.
            var printerGroupLayout = _DeviceWidget.GetControl("PrinterGroup");
            if (printerGroupLayout == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : printerGroupLayout is null", GetType().Name));
                return;
            }

            var printerIpAddLabel = _DeviceWidget.GetControl("PrinterIPAddressLabel");
            if (printerIpAddLabel == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : printerIpAddLabel is null", GetType().Name));
                return;
            }

            var printerIpAdd = _DeviceWidget.GetControl("PrinterIpAddress");
            if (printerIpAdd == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : printerIpAdd is null", GetType().Name));
                return;
            }
            var ticketsGroupLayout = _DeviceWidget.GetControl("TicketsGroup");
            if (ticketsGroupLayout == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : ticketsGroupLayout is null", GetType().Name));
                return;
            }

            var headFootGroupLayout = _DeviceWidget.GetControl("ConfigHeadFootGroup");
            if (headFootGroupLayout == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : headFootGroupLayout is null", GetType().Name));
                return;
            }

            var printTestPageBtn = _DeviceWidget.GetControl("PrintTestPage");
            if (printTestPageBtn == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : printTestPageBtn is null", GetType().Name));
                return;
            }

            var printerCharsSec = _DeviceWidget.GetControl("CharactersPerSecond");
            if (printerCharsSec == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : printerCharsSec is null", GetType().Name));
                return;
            }
            var bufferSize = _DeviceWidget.GetControl("BufferSize");
            if (bufferSize == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : bufferSize is null", GetType().Name));
                return;
            }
            var paperOutDetect = _DeviceWidget.GetControl("PaperOutDetection");
            if (paperOutDetect == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : paperOutDetect is null", GetType().Name));
                return;
            }
            SOLRELIO.UI.IControl fontSize1 = _DeviceWidget.GetControl("HeadLine1FontSize");
            if (fontSize1 == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : fontSize1 is null", GetType().Name));
                return;
            }
            SOLRELIO.UI.IControl fontSize2 = _DeviceWidget.GetControl("HeadLine2FontSize");
            if (fontSize2 == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : fontSize2 is null", GetType().Name));
                return;
            }

            SOLRELIO.UI.IControl fontSize3 = _DeviceWidget.GetControl("HeadLine3FontSize");
            if (fontSize3 == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : fontSize1 is null", GetType().Name));
                return;
            }
            SOLRELIO.UI.IControl fontSize4 = _DeviceWidget.GetControl("HeadLine4FontSize");
            if (fontSize4 == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : fontSize2 is null", GetType().Name));
                return;
            }
            SOLRELIO.UI.IControl footFontSize = _DeviceWidget.GetControl("FootLine1FontSize");
            if (footFontSize == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : footFontSize is null", GetType().Name));
                return;
            }

            var abortPrintBtn = _DeviceWidget.GetControl("AbortPrint");
            if (abortPrintBtn == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : abortPrintBtn is null", GetType().Name));
                return;
            }

            // For printer type 6, the printer group stays visible, but the IP address, tickets,
            // header/footer, test page, characters-per-second, buffer size, paper-out and abort
            // controls are hidden. The first, second and footer font size controls are not touched
            // in this branch and keep their earlier state.
            if (printerType == 6)
            {
                printerGroupLayout.Visible = true;
                printerIpAddLabel.Visible = false;
                printerIpAdd.Visible = false;
                ticketsGroupLayout.Visible = false;
                headFootGroupLayout.Visible = false;
                printTestPageBtn.Visible = false;
                printerCharsSec.Visible = false;
                bufferSize.Visible = false;
                paperOutDetect.Visible = false;
                abortPrintBtn.Visible = false;
                fontSize3.Visible = true;
                fontSize4.Visible = true;

            }
            else if (printerType == 7)
            {
                // Printer type 7 shows every fetched control and enables paper-out detection.
                printerGroupLayout.Visible = true;
                printerIpAddLabel.Visible = true;
                printerIpAdd.Visible = true;
                ticketsGroupLayout.Visible = true;
                headFootGroupLayout.Visible = true;
                printTestPageBtn.Visible = true;
                printerCharsSec.Visible = true;
                bufferSize.Visible = true;
                paperOutDetect.Visible = true;
                fontSize1.Visible = true;
                fontSize2.Visible = true;
                footFontSize.Visible = true;
                paperOutDetect.Enabled = true;
                abortPrintBtn.Visible = true;
                fontSize3.Visible = true;
                fontSize4.Visible = true;
            }
            else if (printerType == 3)
            {
                // Printer type 3 shows the same groups and buttons as type 7. It hides all five
                // font size controls and leaves paper-out detection visible but disabled, so it
                // cannot be changed.
                printerGroupLayout.Visible = true;
                printerIpAddLabel.Visible = true;
                printerIpAdd.Visible = true;
                ticketsGroupLayout.Visible = true;
                headFootGroupLayout.Visible = true;
                printTestPageBtn.Visible = true;
                printerCharsSec.Visible = true;
                bufferSize.Visible = true;
                paperOutDetect.Visible = true;
                fontSize1.Visible = false;
                fontSize2.Visible = false;
                footFontSize.Visible = false;
                paperOutDetect.Enabled = false;
                abortPrintBtn.Visible = true;
                fontSize3.Visible = false;
                fontSize4.Visible = false;
            }
            else
            {
                // Any other parsed value, for example 0 or 5, changes no printer control. The
                // method still goes on to the auto-print check.
                _Log.Info(string.Format("{0} :: AfterSubscribe : Printer Type is other than None and EpsonTMTVI", GetType().Name));
            }

            // The auto-print option does not depend on printer type. It is handled for every
            // parsed value, provided all earlier controls were found.
            SOLRELIO.UI.IControl autoPrintTicketControl = _DeviceWidget.GetControl("AutoPrintTicketAtBatchEnd");
            if (autoPrintTicketControl == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : AutoPrintTicketControl is null.", GetType().Name));
                return;
            }

            // Visibility follows the licence flag exactly: true shows the option and false hides
            // it.
            if (Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed") == true)
            {
                autoPrintTicketControl.Visible = true;
            }
            else
            {
                autoPrintTicketControl.Visible = false;
            }
        }
    }
}
