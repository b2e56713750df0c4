/*
 * Enables or disables one calibration control to follow the device's write-protection item,
 * checked again on each device value change. DeviceValueChanged reads byWriteProtectCode, turns
 * its text into a flag and passes it to EnableOrDisableControl, which looks the control up and
 * sets Enabled. A missing item or null value is logged and leaves the control as it was.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Turns the ZeroCalibration control off while write protection is "1", and re-checks it on
    /// every device value change.
    /// </summary>
    internal class DisableCalibrationInSecureModeMediator : WidgetMediatorBase
    {
       public DisableCalibrationInSecureModeMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // _DeviceWidget is not null-checked before this use.
            DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
            if (writeProtect?.Value == null)
            {
                _Log.Error("DisableCalibrationInSecureModeMediator :: DeviceValueChanged : writeProtect or writeProtect value is Null");
                return;
            }
            // Only the exact text "1" disables the control, so "01", "2" or any other non-null
            // value enables it.
            if (writeProtect.Value.ToString() == "1")
            {
                EnableOrDisableControl(false);
            }
            else
            {
                EnableOrDisableControl(true);
            }
        }
        private void EnableOrDisableControl(bool value)
        {
            IControl control = _DeviceWidget.GetControl("ZeroCalibration");
            // When the control is not found, the error is logged and its state stays unchanged.
            if ((control == null) || (_DeviceWidget == null))
            {
                _Log.Error("DisableCalibrationInSecureModeMediator :: EnableOrDisableControl : control or  _DeviceWidget is NULL");
                return;
            }
            control.Enabled = value;
        }
    }
}
