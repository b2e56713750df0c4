/*
 * Launches the device's FactoryResetMethod use case with the Block popup type, deactivating the
 * owning widget beforehand and reactivating it once the launch call returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// RestoreFactoryConfiguration operation class for Device operations
    /// </summary>
    internal class RestoreFactoryConfigurationOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the RestoreFactoryConfigurationOperation class.
        /// </summary>
        public RestoreFactoryConfigurationOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// True requires both a device and a widget; with a device but no widget, the reset method
        /// is still launched and false is returned.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("RestoreFactoryConfigurationOperation :: Execute : Device is Null");
                // Nothing is launched and the widget state is unchanged.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("FactoryResetMethod", Common.PopupType.Block);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
