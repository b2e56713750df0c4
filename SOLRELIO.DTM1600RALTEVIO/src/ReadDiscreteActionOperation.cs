/*
 * Launches the ReadDiscreteActionMethod use case with the Block popup type rather than Popup,
 * keeping the owning widget deactivated around the launch call.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ReadDiscreteAction operation class for Device operations
    /// </summary>
    internal class ReadDiscreteActionOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the ReadDiscreteActionOperation class.
        /// </summary>
        public ReadDiscreteActionOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ReadDiscreteActionOperation : Device is Null");
                // No device means no launch and no change to the widget.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("ReadDiscreteActionMethod", Common.PopupType.Block);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // Reached after launching when no widget exists; the result reports the widget, not
            // the use case.
            return false;
        }
    }
}
