/*
 * Switches the device view to the standard volume flow rate widget set. Execute deactivates the
 * current widget, launches the use case, then reactivates the widget.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// StandardVolumeFlowRateOperation class.
    /// </summary>
    class StandardVolumeFlowRateOperation : OperationBase
    {
        /// <summary>
        /// Constructor of StandardVolumeFlowRateOperation class
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public StandardVolumeFlowRateOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of StandardVolumeFlowRateOperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Without the inherited Device, the method logs the problem and returns false before
            // anything is deactivated.
            if (Device == null)
            {
                _Log.Error("StandardVolumeFlowRateOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("StdVolumeFlowRateWidgetSet");
            // The launch has already happened by this point. The result is true only when a widget
            // was present to reactivate afterwards.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
