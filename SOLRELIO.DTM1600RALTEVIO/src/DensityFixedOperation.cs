/*
 * Switches the device view to the fixed density widget set. Execute takes the current widget down,
 * launches that use case, then brings the widget back.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;
namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// DensityFixedOperation Class.
    /// </summary>
    class DensityFixedOperation : OperationBase
    {

        /// <summary>
        /// Constructor of DensityFixedOperation.
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        /// <param name="logger"></param>
        public DensityFixedOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Execute method of Densityfixedoperation
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Device comes from OperationBase. Without it, the method logs and returns false
            // before touching the widget.
            if (Device == null)
            {
                _Log.Error("DensityFixedOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("DensityFixedSGUnitsWidgetSet");
            // Returns true only when a widget exists to reactivate. The use case above is launched
            // either way.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
