/*
 * Switches between two alternative layouts according to SensorTypeCode. A value of 0 shows
 * CurveTubeLayout and hides TseriesLayout, and any other value does the reverse, so the two are
 * always set opposite to each other. Device reads and user edits apply the same rule, each after
 * its base handler runs.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    internal class CharacterizationTypeMediator : WidgetMediatorBase
    {
        public CharacterizationTypeMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }



        /// <summary>
        /// Device ValueChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "SensorTypeCode")
            {
                // Convert.ToInt16 turns a null value into 0, so a missing SensorTypeCode value
                // selects the curve/tube layout; non-numeric text throws FormatException.
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    _DeviceWidget.HideLayout("TseriesLayout");
                    _DeviceWidget.ShowLayout("CurveTubeLayout");
                }
                else
                {
                    _DeviceWidget.ShowLayout("TseriesLayout");
                    _DeviceWidget.HideLayout("CurveTubeLayout");
                }
            }

        }

        /// <summary>
        /// User Value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Events without an item or an item name leave both layouts unchanged.
            if (eventArgs.Item == null || eventArgs.Item.Name == null)
            {
                return;
            }
            // Changes to any other item have no effect on the layouts.
            if (eventArgs.Item.Name == "SensorTypeCode")
            {
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    _DeviceWidget.HideLayout("TseriesLayout");
                    _DeviceWidget.ShowLayout("CurveTubeLayout");
                }
                else
                {
                    _DeviceWidget.ShowLayout("TseriesLayout");
                    _DeviceWidget.HideLayout("CurveTubeLayout");
                }
            }
        }
    }
}
