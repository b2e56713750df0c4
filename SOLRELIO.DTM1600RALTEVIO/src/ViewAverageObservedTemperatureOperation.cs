/*
 * Switches the device view to the average temperature widget set. The current widget is
 * deactivated before the use case is launched and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ViewAverageObservedTemperatureOperation class
    /// </summary>
    class ViewAverageObservedTemperatureOperation : OperationBase
    {
        /// <summary>
        /// Constructor of ViewAverageObservedTemperatureOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public ViewAverageObservedTemperatureOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of ViewAverageObservedTemperatureOperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Device is inherited from OperationBase. If it is missing, the method logs and
            // returns false without deactivating anything.
            if (Device == null)
            {
                _Log.Error("ViewAverageObservedTemperatureOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("AverageTemperatureWidgetSet");
            // Reaching false here means the use case was launched but no widget was available to
            // reactivate.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
