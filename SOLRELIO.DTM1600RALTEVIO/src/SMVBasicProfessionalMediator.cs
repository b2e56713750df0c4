using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    ///   This class shows or hides the MeterVerifyBasic and MeterVerify controls in the widget based on the meter verification license
    /// </summary>
    public class SMVBasicProfessionalMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public SMVBasicProfessionalMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///   This function is override in mediator which checks whether meter verification is licensed and hides or shows the controls accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            if (_DeviceWidget == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("SMVBasicProfessionalMediator :: AfterSubscribe : DeviceWidget or eventArgs.Response or eventArgs.Response.ResultCollection is null");
                return;
            }
            
            var meterVerBas = _DeviceWidget.GetControl("MeterVerifyBasic");
            if (meterVerBas == null)
            {
                _Log.Error("SMVBasicProfessionalMediator :: AfterSubscribe : meterVerBas is null.");
                return;
            }
            
            var meterVerProf = _DeviceWidget.GetControl("MeterVerify");
            if (meterVerProf == null)
            {
                _Log.Error("SMVBasicProfessionalMediator :: AfterSubscribe : meterVerProf is null.");
                return;
            }

            const string propValue = "IsMeterVerificationFeatureLicensed";

            // The item visibility and the control Visible flag are both set, so the widget's item
            // list and the drawn control stay in step.
            if (Device.IsFeatureEnabled(propValue))
            {
                _DeviceWidget.HideItem("MeterVerifyBasic");
                _DeviceWidget.ShowItem("MeterVerify");
                meterVerBas.Visible = false;
                meterVerProf.Visible = true;
            }
            else
            {
                _DeviceWidget.ShowItem("MeterVerifyBasic");
                _DeviceWidget.HideItem("MeterVerify");
                meterVerBas.Visible = true;
                meterVerProf.Visible = false;
            }
            // Only the MeterVerifyBasic hot item is cleared, because it is the item set to true
            // when the subscription starts.
            _DeviceWidget.ClearHotItem("MeterVerifyBasic");
        }
    }
}
