/*
 * Opens the WriteModbusDataWidgetSet use case as a popup. The owning widget, if any, is
 * deactivated before the launch call and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// WriteModbusData operation class for Device operations
    /// </summary>
    internal class WriteModbusDataOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the WriteModbusDataOperation class.
        /// </summary>
        public WriteModbusDataOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if(Device == null)
            {
                _Log.Error("WriteModbusDataOperation : Device is Null");
                // Logged and returned before any widget or device call.
                return false;
            }            

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("WriteModbusDataWidgetSet", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The launch has already run; false reports only the missing widget, not a failed
            // write, so callers cannot infer the use case outcome from it.
            return false;        
        }
    }
}
