/*
 * Shows either the professional or the basic temporary meter verification control, depending on
 * whether the device reports the meter verification feature as licensed. After a subscription
 * response arrives, AfterSubscribe looks up both controls. It sets their Visible flags and hides
 * or shows the matching widget items, so the controls and the items stay in step.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class SMVTempBasicProfessionalMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public SMVTempBasicProfessionalMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///   Uses to visible or invisible controls based on the MeterVerificationFeatureLicensed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            const string propValue = "IsMeterVerificationFeatureLicensed";

            // Callers must pass a non-null eventArgs; only its Response and result collection are
            // checked here.
            if (_DeviceWidget == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("SMVTempBasicProfessionalMediator :: AfterSubscribe : DeviceWidget is null");
                return;
            }

            var meterVerProf = _DeviceWidget.GetControl("T_MeterVerify");
            // Both controls must exist. If either is missing, the method returns before any
            // visibility is changed, so the pair is never half switched.
            if (meterVerProf == null)
            {
                _Log.Error("SMVTempBasicProfessionalMediator :: AfterSubscribe : meterVerProf is null");
                return;
            }
            var meterVerBasic = _DeviceWidget.GetControl("T_MeterVerifyBasic");
            if (meterVerBasic == null)
            {
                _Log.Error("SMVTempBasicProfessionalMediator :: AfterSubscribe : meterVerBasic is null");
                return;
            }

            // When the feature is licensed, T_MeterVerify is shown and T_MeterVerifyBasic is
            // hidden. When it is not licensed, the reverse happens, so exactly one of the pair is
            // visible.
            if (Device.IsFeatureEnabled(propValue))
            {
                meterVerProf.Visible = true;
                meterVerBasic.Visible = false;
                _DeviceWidget.HideItem("T_MeterVerifyBasic");
                _DeviceWidget.ShowItem("T_MeterVerify");
            }
            else
            {
                meterVerProf.Visible = false;
                meterVerBasic.Visible = true;
                _DeviceWidget.ShowItem("T_MeterVerifyBasic");
                _DeviceWidget.HideItem("T_MeterVerify");
            }
            _DeviceWidget.ClearHotItem("MeterVerifyBasic");
        }
    }
}
