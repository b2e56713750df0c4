/*
 * Opens the Modbus write widget set as a modeless popup on the device. The current widget is
 * deactivated before the use case is launched and reactivated afterwards. Execute returns false
 * when there is no device, or when there is no widget to reactivate.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// This class is used to execute the Write Modbus Data Operation.
    /// </summary>
    internal class WriteModbusDataOperation : OperationBase, IOperation
    {
        #region Constructor & Initialization

        public WriteModbusDataOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            this._Log = logger;
        }

        #endregion Constructor & Initialization

        /// <summary>
        /// Operation for Write Modbus data.
        /// </summary>
        public bool Execute()
        {
            //Device null check
            if (this.Device == null)
            {
                _Log.Error("WriteModbusDataOperation : Device is Null");
                return false;
            }

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.DeactivateWidget();
            }

            // The launch runs even when no widget exists, so a false result from the lines below
            // does not mean the popup failed to open.
            this.Device.LaunchUseCase("WriteModbusDataWidgetSet", PopupType.Modeless);

            if (this._DeviceWidget != null && this._DeviceWidget.Widget != null)
            {
                this._DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;

        }
    }
}
