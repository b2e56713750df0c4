using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using System;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Mediator that switches between the curved-tube and T-series layouts based on the sensor type
    /// code.
    /// </summary>
    public class CharacterizationTypeMediator : DeviceUI.Mediators.WidgetMediatorBase, UI.IWidgetMediator, IDisposable
    {
        public CharacterizationTypeMediator(string name, UI.IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Function to Show or hide the curve tube layout control
        /// </summary>
        /// <param name="condition">condition</param>
        private void ShoworHideCurveTube(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CharacterizationTypeMediator :: ShoworHideCurveTube :Verification value is Null");
                return;
            }

            // Getting the UI control CurveTubeLayout widget on UI by its control name
            var ui = _DeviceWidget.GetControl("CurveTubeLayout");
            if (ui != null)
            {
                // Only a StackLayout gets its visibility set; a control of any other type is
                // ignored without logging.
                var sl = ui as SOLRELIO.Controls.StackLayout;
                if (sl != null)
                {
                    sl.Visible = condition;
                }
            }
            else
                _Log.Error("CharacterizationTypeMediator :: ShoworHideCurveTube :CurveTubeLayout value is Null");
        }

        /// <summary>
        /// Function to Show or hide the T-series layout control
        /// </summary>
        /// <param name="condition">condition</param>
        private void ShoworHideTseries(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("CharacterizationTypeMediator :: ShoworHideTseries Verification is Null");
                return;
            }

            // Getting the UI control TseriesLayout widget on UI by its control name
            var ui = _DeviceWidget.GetControl("TseriesLayout");
            if (ui != null)
            {
                var sl = ui as SOLRELIO.Controls.StackLayout;
                if (sl != null)
                {
                    sl.Visible = condition;
                }
            }
            else
                _Log.Error("CharacterizationTypeMediator :: ShoworHideTseries TseriesLayout is Null");
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Check the name of the Sensor Type Code and get the Enum code value
            if (eventArgs.Item.Name == "SensorTypeCode")
            {
                // Sensor type 0 selects the curved-tube layout; every other value, including
                // unknown ones, selects T-series, so exactly one layout is visible.
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    ShoworHideCurveTube(true); // show  CurveTubeLayout
                    ShoworHideTseries(false); // hide TseriesLayout
                }
                else
                {
                    ShoworHideCurveTube(false);// hide CurveTubeLayout
                    ShoworHideTseries(true); // show TseriesLayout
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }
    }
}
