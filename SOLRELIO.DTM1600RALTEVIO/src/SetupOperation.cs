/*
 * Launches the SetupMethodWidgetSet use case as a popup for the device, deactivating the owning
 * widget before the launch call and reactivating it afterwards.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Setup operation class for Device operations
    /// </summary>
    internal class SetupOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the SetupOperation class.
        /// </summary>
        public SetupOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Returns true only when a widget was reactivated; no device means false with nothing
        /// launched.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SetupOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("SetupMethodWidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The launch still happened; only the widget was missing.
            return false;
        }
    }
}
