/*
 * After subscription, sets the hosting method widget's buttons to the Next state. The widget is
 * reached by casting _DeviceWidget.Widget to MethodWidget. If the device widget or its widget is
 * null, the mediator only logs an error and leaves the buttons unchanged. The base AfterSubscribe
 * always runs first.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ZeroVerificationUserValueMediator : WidgetMediatorBase
    {
        public ZeroVerificationUserValueMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if ((_DeviceWidget != null) && (_DeviceWidget.Widget != null))
            {
                (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.Next);
            }
            else
            {
                _Log.Error("ZeroVerificationUserValueMediator :: AfterSubscribe : DeviceWidget is Null");
            }
        }
    }

}
