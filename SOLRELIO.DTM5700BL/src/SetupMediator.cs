using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// setup mediator for display loop setup
    /// </summary>
    internal class SetupMediator : WidgetMediatorBase, IWidgetMediator
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupMediator"/> class.
        /// </summary>
        /// <param name="name">name of SetupMediator</param>
        /// <param name="dataConfiguration">DataConfiguration</param>
        /// <param name="widgetDefinition">WidgetDefinition </param>
        /// <param name="logger">ILogger</param>
        public SetupMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }


        /// <summary>
        /// Occurs when AfterSubscribe
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">SubscriptionEvent</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base subscription runs first so the widget exists. Then every setup page button
            // is enabled except Write, which is removed from the mask so the page cannot write to
            // the device.
            base.AfterSubscribe(sender, eventArgs);

            // Disables the button SetupButton.  //
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                ((MethodWidget)_DeviceWidget.Widget).SetButtonState(MethodPageButtonState.EnableAll & ~MethodPageButtonState.Write);
            }
        }
    }
}
