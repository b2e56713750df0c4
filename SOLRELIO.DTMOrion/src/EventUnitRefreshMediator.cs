using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// EventUnitRefresh - As it extend WidgetMediatorBase it has customwrite and user valuechanged functionality.
    /// </summary>
    internal class EventUnitRefreshMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="DTMOrion.EventUnitRefreshMediator"/> class.
        /// </summary>
        /// <param name="name"> Name.</param>
        /// <param name = "Controller" > DataConfiguration.</param>
        /// <param name = "logger" > Logger.</param>
        public EventUnitRefreshMediator(
          string name,
          IWidgetController Controller, WidgetDefinition widgetDefinition,
          ILogger logger) : base(name, Controller, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// User value changed used to track all the variable user value changed event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="eventArgs">Data Item event arguments.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // This check has no work after it, so user changes do nothing beyond the base
            // handling.
            if (_DeviceWidget is null || _DeviceWidget.Device is null)
            {
                return;
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

    }
}
