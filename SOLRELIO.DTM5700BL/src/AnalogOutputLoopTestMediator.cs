using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// AnalogOutputLoopTestMediator
    /// </summary>
    class AnalogOutputLoopTestMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Helper that fixes, releases and reports the analog output loop test state.
        /// </summary>
        private AOFixUnfixHelper _loopHelper;
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogOutputLoopTestMediator" /> class.
        /// </summary>
        /// <param name="name">The mediator name</param>
        /// <param name="deviceWidget">The widget controller</param>
        /// <param name="widgetDefinition">The widget definition</param>
        /// <param name="logger">The logger</param>
        public AnalogOutputLoopTestMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            _loopHelper = new AOFixUnfixHelper(deviceWidget, logger); 
        }         

        /// <summary>
        /// Things to do after a data item has been added to the underlying collection for this mediator's widget.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The data item event args with the data item that has been added</param>
        public override void DataItemAdded(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);

            // Stops without logging when widget, device or item is missing, so no default is
            // written.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
            {                
                return;
            }

            // The widget name picks one of three mA outputs; an unknown name does nothing.
            switch (_DeviceWidget.Name)
            {
                // Pre-fills the loop test entry with 0 each time a data item is added.
                case "mAOutput1LoopTestWidget": _DeviceWidget.SetValue("FixmA1OutputTo", 0);
                    break;
                case "mAOutput2LoopTestWidget": _DeviceWidget.SetValue("FixmA2OutputTo", 0);
                    break;
                case "mAOutput3LoopTestWidget": _DeviceWidget.SetValue("FixmA3OutputTo", 0);
                    break;
                default:
                    return;
            }            
        }

        /// <summary>
        /// Things to do before close widget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();            

            switch (_DeviceWidget.Name)
            {
                // On close the output is fixed to 0 for the chosen channel, with channels counted
                // from 0, so output 1 is channel 0; the empty callback ignores the result.
                case "mAOutput1LoopTestWidget": _loopHelper.FixAnalogOutput(0, 0, callback => { });
                    break;
                case "mAOutput2LoopTestWidget": _loopHelper.FixAnalogOutput(1, 0, callback => { });
                    break;
                case "mAOutput3LoopTestWidget": _loopHelper.FixAnalogOutput(2, 0, callback => { });
                    break;
                default:
                    return;
            }            
        }        

        /// <summary>
        /// After Subscription is done, set the AO Loop Test status.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The subscription event args</param>
        public override void AfterSubscribe(object sender, Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);            
            // Output 1 is shown by bit 6 of register 5587, output 2 by bit 2 of 5588 and output 3
            // by bit 4 of 5590.
            switch (_DeviceWidget.Name)
            {
                // Sets the initial loop test status once subscription has completed.
                case "mAOutput1LoopTestWidget": _loopHelper.SetAOStatus("Register5587Bit6");
                    break;
                case "mAOutput2LoopTestWidget": _loopHelper.SetAOStatus("Register5588Bit2");
                    break;
                case "mAOutput3LoopTestWidget": _loopHelper.SetAOStatus("Register5590Bit4");
                    break;
                default:
                    return;
            }           
        }
    }
}
