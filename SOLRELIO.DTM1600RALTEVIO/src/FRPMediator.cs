/*
 * Sets the visibility of two result groups on the device widget from device feature flags once
 * subscription has completed.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class FRPMediator : WidgetMediatorBase, IWidgetMediator
    {
        public FRPMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            IControl showLast20ResultsGRP = this._DeviceWidget.GetControl("ShowLast20Results");
            if (showLast20ResultsGRP != null)
            {
                // The last-20-results group is shown only when both IsFRPSuccess and
                // IsMeterVerificationFeatureLicensed are on; if either is off it is hidden. A
                // missing control is skipped.
                if (this.Device.IsFeatureEnabled("IsFRPSuccess") && this.Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed"))
                {
                    showLast20ResultsGRP.Visible = true;
                }
                else
                {
                    showLast20ResultsGRP.Visible = false;
                }
            }

            IControl MostTestResultGRP = this._DeviceWidget.GetControl("MostTestResult");
            if (MostTestResultGRP != null)
            {
                // The most-recent-result group simply follows IsFRPSuccess.
                MostTestResultGRP.Visible = this.Device.IsFeatureEnabled("IsFRPSuccess") && MostTestResultGRP != null;
            }
        }
    }
}
