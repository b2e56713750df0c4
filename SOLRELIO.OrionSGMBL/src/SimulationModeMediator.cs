/*
 * Lets the two simulation settings be used only while simulation is switched on. Every device
 * value change first goes through the base handler. The handler then checks the
 * DEN_EnableOrionSimulation item again and enables or disables DEN_SimulatedTimePeriod and
 * DEN_OrionSimulatedTemperature to match it.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Data;



namespace SOLRELIO.OrionSGMBL
{
    class SimulationModeMediator : WidgetMediatorBase
    {
        public SimulationModeMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, ILogger logger)
                : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;

        }

        /// <summary>
        /// DeviceValue Changed
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="eventArgs">DataItemEventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            //Enable Disable Items
            EnableDisableItems();

        }

        /// <summary>
        /// Reads the switch from the device widget's item rather than from the event arguments, so
        /// the check runs on any value change, not just on changes to the switch itself.
        /// </summary>
        private void EnableDisableItems()
        {
            SOLRELIO.Data.DataItem Control_Value = _DeviceWidget.GetItem("DEN_EnableOrionSimulation");

            if (Control_Value != null)
            {
                if (Control_Value.Value != null)
                {
                    // Only a value that converts to 1 enables the items; 0 or any other number
                    // disables them, while a missing item or a null value leaves them as they
                    // were.
                    if (System.Convert.ToInt16(Control_Value.Value) == 1)
                    {
                        _Log.Debug("SelectDeviceMeasurementPage : DEN_EnableOrionSimulation : " + Control_Value.Value);
                        _DeviceWidget.EnableItems("DEN_SimulatedTimePeriod", "DEN_OrionSimulatedTemperature");
                    }
                    else
                    {
                        _Log.Debug("SelectDeviceMeasurementPage : DEN_EnableOrionSimulation : " + Control_Value.Value);
                        _DeviceWidget.DisableItems("DEN_SimulatedTimePeriod", "DEN_OrionSimulatedTemperature");
                    }
                }
            }

        }
    }
}
