/*
 * Passes a device's subscription updates on to the alert display. Every OnSubscribe event goes to
 * ShowAlert on the DTMAlertWidget and on the AlertsConditionWidget, whichever of them is set. Both
 * links are assigned from outside, the alert widget setting AlertWidget in its Initialize. Dispose
 * clears the links, so no further events are passed on.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class DTMAlertWidgetController : WidgetController
    {
        #region Fields

        private DTMAlertWidget _AlertWidget;
        private AlertsConditionWidget _AlertsCondition;

        #endregion Fields

        #region CTOR

        public DTMAlertWidgetController(IDevice device, ILogger logger) : base(device)
        {
        }

        #endregion CTOR

        #region Properties

        public DTMAlertWidget AlertWidget
        {
            get
            {
                return this._AlertWidget;
            }
            set
            {
                this._AlertWidget = value;
            }
        }

        public AlertsConditionWidget AlertsCondition
        {
            get
            {
                return this._AlertsCondition;
            }
            set
            {
                this._AlertsCondition = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Both targets receive the same event object, and the alert widget is updated first.
        /// </summary>
        public override void OnSubscribe(SubscriptionEvent eventArgs)
        {
            if(_AlertWidget != null)
            {
                _AlertWidget.ShowAlert(eventArgs);
            }

            if(_AlertsCondition != null)
            {
                _AlertsCondition.ShowAlert(eventArgs);
            }

        }

        protected override void Dispose(bool disposable)
        {
            if(disposable)
            {
                AlertWidget = null;
                AlertsCondition = null;
            }
            base.Dispose(disposable);
        }

        #endregion Methods
    }
}
