using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Widget Mediator for Feature key
    /// </summary>
    internal class FeatureKeyMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureKeyMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public FeatureKeyMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        ///<inheritdoc/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The sender must be a WidgetController with a device; otherwise nothing is cleared.
            WidgetController bridgeService = sender as WidgetController;
            if (null == bridgeService || null == bridgeService.Device)
                return;
            bridgeService.ClearAllHotItems();
        }

        ///<inheritdoc/>
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
        }
    }
}
