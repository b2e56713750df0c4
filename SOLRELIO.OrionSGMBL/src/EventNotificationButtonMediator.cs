using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Widget Mediator for Event Notificattion Button
    /// </summary>
    internal class EventNotificationButtonMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventNotificationButtonMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public EventNotificationButtonMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// This method called when a device value has changed.
        /// </summary>
        /// <param name="eventArgs">Event arguments that passed with the event. </param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (null == eventArgs || null == eventArgs.Item)
            {
                return;
            }

            // Only the three burst control indexes affect the button, so any other item change is
            // ignored.
            if (eventArgs.Item.Name == "BurstControlIndex0" || eventArgs.Item.Name == "BurstControlIndex1" || eventArgs.Item.Name == "BurstControlIndex2")
            {
                EnableOrDisableButton();
            }
        }

        /// <summary>
        /// Enable/Disable the Button
        /// </summary>
        private void EnableOrDisableButton()
        {
            if (null == this._DeviceWidget || null == this._DeviceWidget.Device)
            {
                _Log.Error("EventNotificationButtonMediator :: EnableOrDisableButton : verification value is NULL");
                return;
            }

            DataItem burstControlIndex0Item = this._DeviceWidget.GetItem("BurstControlIndex0");
            DataItem burstControlIndex1Item = this._DeviceWidget.GetItem("BurstControlIndex1");
            DataItem burstControlIndex2Item = this._DeviceWidget.GetItem("BurstControlIndex2");
            IControl eventNotificationButton = this._DeviceWidget.GetControl("EventNotificationOperation");

            // If any item, its value, or the button is missing, the button keeps its current
            // state.
            if (null == burstControlIndex0Item || null == burstControlIndex1Item || null == burstControlIndex2Item || null == eventNotificationButton || null == burstControlIndex0Item.Value || null == burstControlIndex1Item.Value || null == burstControlIndex2Item.Value)
            {
                return;
            }

            if (Convert.ToInt16(burstControlIndex0Item.Value) == 1 || Convert.ToInt16(burstControlIndex1Item.Value) == 1 || Convert.ToInt16(burstControlIndex2Item.Value) == 1)
                _DeviceWidget.EnableControl(eventNotificationButton);
            else
                _DeviceWidget.DisableControl(eventNotificationButton);
        }
    }
}
