/*
 * Switches the device view to the concentration trend widget set. Execute deactivates the current
 * widget, launches the use case by name, then reactivates the widget.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ConcentrationOperation class.
    /// </summary>
    class ConcentrationOperation : OperationBase
    {

        /// <summary>
        /// Constructor of ConcentrationOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public ConcentrationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of ConcentrationOperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Device and _DeviceWidget are inherited from OperationBase. If there is no device,
            // nothing is deactivated or launched and the caller gets false.
            if (Device == null)
            {
                _Log.Error("ConcentrationOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("TrendConcentrationWidgetSet");
            // The use case has already been launched by this point. So false here only means that
            // no widget was available to reactivate.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
