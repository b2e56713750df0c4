using System.Windows.Controls;
using SOLRELIO.DeviceUI.Mediators;
using NLog;
using System.Windows;
using SOLRELIO.Client;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Implements a the show/hide functionality for Printing Control.
    /// </summary>
    public class ChannelCDiscreteInputPrintTicketMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Shows the PrintTicket control only while the device reports a printer type other than
        /// none.
        /// </summary>
        public ChannelCDiscreteInputPrintTicketMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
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
            // The visibility of PrintTicket depends only on the device feature flag and not on the
            // values in the response; the null checks only guard against an incomplete
            // subscription.
            if (_DeviceWidget == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : DeviceWidget or eventArgs.Response or eventArgs.Response.ResultCollection is null", GetType().Name));
                return;
            }
            var printTicketCtrl = _DeviceWidget.GetControl("PrintTicket");
            if (printTicketCtrl == null)
            {
                _Log.Error(string.Format("{0} :: AfterSubscribe : printTicketCtrl is null", GetType().Name));
                return;
            }
            // This re-evaluates the feature on every subscribe, so the control follows the current
            // printer setting.
            printTicketCtrl.Visible = Device.IsFeatureEnabled("IsPrinterTypeNotNone");

        }
    }
}
