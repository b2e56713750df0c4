namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Class for Analog Output loop Test Mediator
    /// </summary>
    internal class AnalogOutputLoopTestMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// The instance of the helper class
        /// </summary>
        private AOFixUnfixHelper _loopHelper;

        /// <summary>
        /// Initializes a new instance of the AnalogOutputLoopTestMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="deviceWidget">The object implementing IDeviceWidget</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public AnalogOutputLoopTestMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            _loopHelper = new AOFixUnfixHelper(deviceWidget, logger);
        }

        /// <summary>
        /// Handles the stateevents of value item added.
        /// </summary>
        /// <param name="sender">The data item responsible for the event.</param>
        /// <param name="eventArgs">A DataItemEventArgs object that provides information about the event.</param>
        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);

            if (this._DeviceWidget == null || this._DeviceWidget.Device == null || eventArgs == null || eventArgs.Item == null || eventArgs.Item.Name == null)
            {
                return;
            }

            // Only the mA output 3 loop test widget gets the initial 0 value and the close-time
            // reset. Other widgets using this mediator are left untouched.
            if (_DeviceWidget.Name == "mAOutput3LoopTestWidget")
            {
                _DeviceWidget.SetValue("FixmA3OutputTo", 0d);
            }
        }

        /// <summary>
        /// Executes before close widget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            if (_DeviceWidget.Name == "mAOutput3LoopTestWidget")
            {
                // On close, the output is released (0 and fixed mode false), and the result is ignored.
                _loopHelper.FixAnalogOutput(0d, (bool callback) => 
                {
                    return; 
                }, false);
            }
        }
    }
}
