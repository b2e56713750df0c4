/*
 * Resets the ModelType value to 0 each time the widget's subscriptions are set up, after the base
 * setup has run.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionSGMBL
{
    class ModelTypeMediator : WidgetMediatorBase
    {
        public ModelTypeMediator(string name, IWidgetController controller, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, controller, widgetDefinition, logger)
        {
            _Log = logger;
        }
        /// <summary>
        /// Override InitializeSubscription to set default values
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Without a device widget there is nothing to write to, so the method logs an error
            // and leaves ModelType untouched.
            if (_DeviceWidget == null)
            {
                _Log.Error("ModelTypeMediator :: Initialize. Device Widget is NULL. returning.");
                return;
            }
            _DeviceWidget.SetValue("ModelType", 0);
        }
    }
}
