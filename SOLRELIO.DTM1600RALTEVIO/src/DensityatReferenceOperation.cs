/*
 * Switches the device view to the density-at-reference widget set. The current widget is
 * deactivated around the launch of that use case and then reactivated.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Density at reference temperature operation
    /// </summary>
    class DensityatReferenceOperation : OperationBase
    {
        /// <summary>
        /// Constructor of DensityatReferenceOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public DensityatReferenceOperation(IWidgetController deviceDataConfiguration, Logger logger)
           : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of DensityatReferenceOperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // If the inherited Device is missing, nothing is launched and the caller gets false.
            if (Device == null)
            {
                _Log.Error("DensityatReferenceOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("DensityAtReferenceWidgetSet");
            // False at this point means the use case was launched but no widget was present to
            // reactivate, not that the launch failed.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
