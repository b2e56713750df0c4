/*
 * Opens the ReadModbusDataWidgetSet use case as a popup on the device. When a widget is present,
 * it is deactivated before the launch call and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ReadModbusData operation class for Device operations
    /// </summary>
    internal class ReadModbusDataOperation : OperationBase
    {        
        /// <summary>
        /// Initializes a new instance of the ReadModbusDataOperation class.
        /// </summary>
        public ReadModbusDataOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if(Device == null)
            {
                _Log.Error("ReadModbusDataOperation : Device is Null");
                // Fails before touching the widget, so its active state is unchanged.
                return false;
            }            

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("ReadModbusDataWidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The use case has already been launched; false only means there was no widget to
            // reactivate.
            return false;
        }
    }
}
