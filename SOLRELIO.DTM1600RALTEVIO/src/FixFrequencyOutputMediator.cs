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
    /// Class for Fix Frequency Output Mediator
    /// </summary>
    internal class FixFrequencyOutputMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// The instance of the helper class
        /// </summary>
        private FOFixUnfixHelper _loopHelper;

        /// <summary>
        /// Initializes a new instance of the FixFrequencyOutputMediator class
        /// </summary>
        /// <param name="name">The name of the service</param>
        /// <param name="deviceWidget">The object implementing IDeviceWidget</param>
        /// <param name="widgetDefinition">The Widget definition information</param>
        /// <param name="logger">The logger</param>
        public FixFrequencyOutputMediator(string name, IWidgetController deviceWidget, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, deviceWidget, widgetDefinition, logger)
        {
            // This constructor does not assign _Log, so logging relies on the base class having
            // set it.
            _loopHelper = new FOFixUnfixHelper(this._DeviceWidget, logger);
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
                _Log.Debug("FixFrequencyOutputMediator :: DataItemAdded :verification value is NULL");
                return;
            }

            // The fix value starts at 0 whichever item was added.
            _DeviceWidget.SetValue("FixFO1OutputTo", 0d);
        }

        /// <summary>
        /// Executes before close widget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // On close, the helper is called with 0 for every widget name, and its result is
            // ignored.
            _loopHelper.FixUnFixFO(0d, (bool callback) => 
            {
                return; 
            }, false);
        }
    }
}
