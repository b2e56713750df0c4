/*
 * Starts one of two temperature simulation use cases, chosen by the device value of the
 * "EnableSimulationMode" item on the widget controller. Execute deactivates the current widget,
 * reads the flag, launches the matching use case and reactivates the widget.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
using SOLRELIO.Data;

namespace SOLRELIO.OrionGDMBL
{
    internal class SimulateTemperatureOperation : OperationBase
    {
        public SimulateTemperatureOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SimulateTemperatureOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // Only a concrete WidgetController exposes BindableItemCollection here. Any other
            // controller type yields a null item and takes the early false return.
            WidgetController widgetController = _DeviceWidget as WidgetController;
            DataItem item = widgetController == null ? null : widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem;
            // The widget is reactivated on this exit too, so a missing flag or a null DeviceValue
            // leaves the UI as it was found.
            if (item == null || item.DeviceValue == null)
            {
                if (_DeviceWidget != null && _DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                }
                return false;
            }

            // For example, a DeviceValue of 1 converts to true and launches
            // "SimulateTemperatureMethod", while 0 launches "SimulatePrimaryPurposeTempMethod". An
            // unparsable string throws FormatException.
            if (Convert.ToBoolean(item.DeviceValue))
            {
                Device.LaunchUseCase("SimulateTemperatureMethod", PopupType.None);
            }
            else
            {
                Device.LaunchUseCase("SimulatePrimaryPurposeTempMethod", PopupType.None);
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
