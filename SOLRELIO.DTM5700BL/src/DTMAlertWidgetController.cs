using SOLRELIO.Client;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Controller of the 5700 alert widgets: sends each subscription event to the alert widget and to the alert
    /// conditions widget, whichever of the two has registered itself (DTMAlertWidget / AlertsConditionWidget
    /// Initialize).
    /// </summary>
    public class DTMAlertWidgetController : WidgetController
    {
        private DTMAlertWidget _AlertWidget;
        private AlertsConditionWidget _AlertsCondition;

        /// <summary>
        /// The logger the widgets pass is not kept: the base controller logs through the controls' own log.
        /// </summary>
        public DTMAlertWidgetController(IDevice device, ILogger logger)
            : base(device)
        {
        }

        public DTMAlertWidget AlertWidget
        {
            get { return _AlertWidget; }
            set { _AlertWidget = value; }
        }

        public AlertsConditionWidget AlertsCondition
        {
            get { return _AlertsCondition; }
            set { _AlertsCondition = value; }
        }

        public override void OnSubscribe(SubscriptionEvent eventArgs)
        {
            if (_AlertWidget != null)
            {
                _AlertWidget.ShowAlert(eventArgs);
            }

            if (_AlertsCondition != null)
            {
                _AlertsCondition.ShowAlert(eventArgs);
            }
        }

        /// <summary>
        /// Only drops the widget references; the widgets dispose themselves.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _AlertWidget = null;
                _AlertsCondition = null;
            }
            base.Dispose(disposing);
        }
    }
}
