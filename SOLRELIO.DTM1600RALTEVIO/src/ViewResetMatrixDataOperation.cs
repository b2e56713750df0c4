/*
 * Launches the ResetMatrixDataMethod use case with the Block popup type, deactivating the owning
 * widget first and reactivating it once the launch call returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ViewResetMatrixData operation class for Device operations
    /// </summary>
    internal class ViewResetMatrixDataOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the ViewResetMatrixDataOperation class.
        /// </summary>
        public ViewResetMatrixDataOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Returns true only after reactivating a widget; a missing device yields false with no
        /// launch.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewResetMatrixDataOperation : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("ResetMatrixDataMethod", Common.PopupType.Block);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // Reached when the launch ran without a widget to restore.
            return false;
        }
    }
}
