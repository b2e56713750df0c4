using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// FixFrequencyOutputMediator
    /// </summary>
    class FixFrequencyOutputMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Helper that fixes and releases the frequency output; created once per mediator and
        /// shared by close, value-change and subscribe handlers.
        /// </summary>
        private FOFixUnfixHelper _loopHelper;
        /// <summary>
        /// Initializes a new instance of the <see cref="FixFrequencyOutputMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="deviceWidget">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public FixFrequencyOutputMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, deviceWidget, widgetDefinition,logger)
        {
            _loopHelper = new FOFixUnfixHelper(_DeviceWidget); 
        }

        /// <summary>
        /// Things to do after a data item has been added to the underlying collection for this mediator's widget.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The data item event args with the data item that has been added</param>
        public override void DataItemAdded(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            // Any missing widget, device or item name stops here, so the default fix value is
            // never written without a live device.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
            {
                _Log.Debug("FixFrequencyOutputMediator :: DataItemAdded :verification value is NULL");
                return;
            }

            // Only the widget named "FixFrequencyOutput2Widget" targets output 2; every other
            // widget name falls through to output 1.
            if (_DeviceWidget.Name == "FixFrequencyOutput2Widget")
            {
                // Pre-fills the fix entry with 10 each time a data item is added, so the entry
                // shows 10 when the screen opens.
                _DeviceWidget.SetValue("FixFO2OutputTo", 10);
            }
            else
            {
                _DeviceWidget.SetValue("FixFO1OutputTo", 10);
            }
        }

        /// <summary>
        /// Things to do before close widget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // The fixed value is released on close so the output does not stay fixed after the
            // screen goes away; the widget name picks which output's item is released.
            if (_DeviceWidget.Name == "FixFrequencyOutput2Widget")
            {
                UnFix("FO2FixedValue");
            }
            else
            {
                UnFix("FixedFrequency");
            }            
        }        

        /// <summary>
        /// Unfix method 
        /// </summary>
        /// <param name="name">Name parameter</param>
        private void UnFix(string name)
        {
            // The callback is empty, so the result of the release is neither checked nor reported.
            _loopHelper.UnFixFO(name, callback => { });
        }

        /// <summary>
        /// Covers the event that occurs when this device receives a new data value from the device.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The data item event args</param>
        public override void DeviceValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only these two status bits change the shown fix state; any other item passes through
            // to the base handler alone.
            if (eventArgs.Item.Name == "Register5590Bit2" || eventArgs.Item.Name == "Register5588Bit0")
            {
                _loopHelper.SetFOStatus(eventArgs.Item.Name);                
            }
        }

        /// <summary>
        /// After Subscription is done, set the frequency output fix status.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The subscription event args</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Reads the fix status once after subscribing, so the screen starts in step with the
            // device before any change arrives.
            if (_DeviceWidget.Name == "FixFrequencyOutput2Widget")
            {
                _loopHelper.SetFOStatus("Register5590Bit2");                
            }
            else
            {
                _loopHelper.SetFOStatus("Register5588Bit0");                
            }
        }
    }
}
