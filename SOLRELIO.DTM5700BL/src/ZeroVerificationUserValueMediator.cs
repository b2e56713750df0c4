/*
 * After each subscription, puts the method widget's buttons into the abort-only state, or logs an
 * error when the device widget or its inner widget is missing.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using System.Windows;

namespace SOLRELIO.DTM5700BL
{
    class ZeroVerificationUserValueMediator : WidgetMediatorBase
    {

        public ZeroVerificationUserValueMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

            base.AfterSubscribe(sender, eventArgs);
            // The inner widget is cast directly to MethodWidget, so it must be one. Any other
            // widget type makes the cast throw InvalidCastException.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {

                ((MethodWidget)_DeviceWidget.Widget).SetButtonState(MethodPageButtonState.AbortOnly);

            }
            else
            {
                _Log.Error("ZeroVerificationUserValueMediator :: AfterSubscribe : DeviceWidget is Null");
            }
        }

    }
}
