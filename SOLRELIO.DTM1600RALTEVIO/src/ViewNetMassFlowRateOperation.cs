/*
 * Switches the device view to the net mass flow rate widget set. The widget is deactivated around
 * the use case launch and reactivated afterwards.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ViewNetMassFlowRateOperation class
    /// </summary>
    class ViewNetMassFlowRateOperation : OperationBase
    {/// <summary>
     /// Constructor of ViewNetMassFlowRateOperation
     /// </summary>
     /// <param name="deviceDataConfiguration"></param>
     /// <param name="logger"></param>
        public ViewNetMassFlowRateOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of ViewNetMassFlowRateOperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Without the inherited Device, the method logs and returns false before changing the
            // widget.
            if (Device == null)
            {
                _Log.Error("ViewNetMassFlowRateOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("NetMassFlowRateWidgetSet");
            // False here means the use case has been launched but there was no widget to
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
