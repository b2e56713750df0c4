/*
 * Launches the MostTestResultWidgetSet use case as a popup for the device, deactivating the owning
 * widget before the call and activating it afterwards if it exists.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// MostTestResult operation class for Device operations
    /// </summary>
    internal class MostTestResultOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the MostTestResultOperation class.
        /// </summary>
        public MostTestResultOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Returns false either when there is no device, in which case nothing is launched, or when
        /// there is no widget after the launch.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("MostTestResultOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                // Deactivation is skipped silently when no widget is attached; the launch still
                // goes ahead.
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("MostTestResultWidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
