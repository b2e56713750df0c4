using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Mediator use to clear hot items so that same color is notshown across tabs.
    /// </summary>
    internal class FeatureKeyMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the FeatureKeyMediator class.
        /// </summary>
        /// <param name="name">Name unqiue to device and loop.</param>
        /// <param name="dataConfiguration">The WidgetController instance</param>
        /// <param name="widgetDefinition">The WidgetDefinition.</param>
        /// <param name="logger">logger reference</param>
        public FeatureKeyMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// Device data value changed handler.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="eventArgs">DataItemEventArgs.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs first, and the hot items are cleared only after it.
            base.DeviceValueChanged(sender, eventArgs);
            WidgetController control = sender as WidgetController;
            // Only a WidgetController sender is handled; other senders leave hot items as they
            // are.
            if (control == null || control.Device == null)
            {
                return;
            }

            // Clears every hot item on each device value change, not just the one that changed, so
            // no highlight carries across tabs.
            control.ClearAllHotItems();
        }

        /// <summary>
        /// Called when widget is activated.
        /// </summary>
        public override void OnWidgetActivate()
        {
            // No extra behaviour; activation is left entirely to the base class.
            base.OnWidgetActivate();
        }
    }
}
