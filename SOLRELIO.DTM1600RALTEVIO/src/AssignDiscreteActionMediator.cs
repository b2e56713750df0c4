/*
 * Shows or hides the print-ticket and batch-ticket groups of a device widget once a subscription
 * delivers its result set. The PrintTicket value from the subscription response is parsed as an
 * unsigned 16-bit number and decides whether the print group is visible. The batch group follows a
 * licensing feature. When the printer-type feature is off, only the print group is touched, and it
 * is hidden.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM1600RALTEVIO {
	public class AssignDiscreteActionMediator : WidgetMediatorBase {
		private ushort printerTicket;
		/// <summary>
		/// Raw text of PrintTicket, kept across calls, so a response without that item reparses the
		/// previous text; it starts empty, which ushort.TryParse rejects.
		/// </summary>
		private string _PrinterTicketValue = string.Empty;

		public AssignDiscreteActionMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
			: base(name, dataConfiguration, widgetDefinition, logger) {
			_Log = logger;
		}

		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs) {
			if (_DeviceWidget == null || (eventArgs as ResultValueItemsEventArgs).Response == null || (eventArgs as ResultValueItemsEventArgs).Response.ResultCollection == null) {
				_Log.Error("AssignDiscreteActionMediator :: AfterSubscribe : DeviceWidget is null");
				return;
			}
			SOLRELIO.UI.IControl printerTicketGrpLayout = _DeviceWidget.GetControl("PrintTicketDiscreteAction");
			if (printerTicketGrpLayout == null) {
				_Log.Error("AssignDiscreteActionMediator :: AfterSubscribe : PrinterTicketGroupLayout is null");
				return;
			}

			if (Device.IsFeatureEnabled("IsPrinterTypeNotNone")) {
				if ((eventArgs as ResultValueItemsEventArgs).Response.ResultCollection.Contains("PrintTicket") && (eventArgs as ResultValueItemsEventArgs).Response.ResultCollection["PrintTicket"].Value != null) {
					_PrinterTicketValue = (eventArgs as ResultValueItemsEventArgs).Response.ResultCollection["PrintTicket"].Value.ToString();
				}

				// Non-numeric text or a number outside 0 to 65535 ends the method here, leaving
				// both groups' visibility as it was.
				if (!ushort.TryParse(_PrinterTicketValue, out printerTicket)) {
					_Log.Error("AssignDiscreteActionMediator :: AfterSubscribe : Failed to parse the value.");
					return;
				}
				if (printerTicketGrpLayout != null) {
					// Only the value 251 hides the group; any other parsed number shows it.
					printerTicketGrpLayout.Visible = (printerTicket == 251) ? false : true;
				}
				SOLRELIO.UI.IControl batchTicketGrpLayout = _DeviceWidget.GetControl("BatchTicket");
				if (batchTicketGrpLayout != null) {
					batchTicketGrpLayout.Visible = Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed") ? true : false;
				}
			} else {
				if (printerTicketGrpLayout != null) {
					printerTicketGrpLayout.Visible = false;
				}
			}
		}
	}
}
