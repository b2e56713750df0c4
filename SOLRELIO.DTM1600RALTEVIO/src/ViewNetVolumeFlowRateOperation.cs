/*
 * Switches the device view to the standard net volume flow rate widget set. Execute deactivates
 * the current widget, launches the use case, then reactivates the widget.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ViewNetVolumeFlowRateOperation class.
    /// </summary>
    class ViewNetVolumeFlowRateOperation : OperationBase
    {

        /// <summary>
        ///  Constructor of ViewNetVolumeFlowRateOperation.
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public ViewNetVolumeFlowRateOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of ViewNetVolumeFlowRateOperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // A missing inherited Device stops the method early with false, before any widget
            // change or launch.
            if (Device == null)
            {
                _Log.Error("ViewNetVolumeFlowRateOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("StdNetVolumeFlowRateWidgetSet");
            // The use case has already been launched. True is returned only if a widget was there
            // to reactivate.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
