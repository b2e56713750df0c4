/*
 * Enables or disables the PerformAutoZero control from the widget's write-protect code: a code of
 * 1 disables it and any other code that parses as a byte enables it. The check runs on every
 * device value change this mediator receives, whichever item changed.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class DisableAutoCalibrationInSecureModeMediator : WidgetMediatorBase
    {
        public DisableAutoCalibrationInSecureModeMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            byte secureMode;
            DataItem writeProtect = _DeviceWidget.GetItem("byWriteProtectCode");
            if (writeProtect?.Value == null)
            {
                _Log.Error("DisableAutoCalibrationInSecureModeMediator :: DeviceValueChanged : writeProtect or writeProtect value is Null");
                return;
            }
            // The code is parsed from its text form. A value such as 300 or -1 fails the byte
            // parse, is logged, and leaves the control unchanged.
            if (!byte.TryParse(writeProtect.Value.ToString(), out secureMode))
            {
                _Log.Error("DisableAutoCalibrationInSecureModeMediator :: DeviceValueChanged : Failed to convert the value");
                return;
            }
            if (secureMode == 1)
            {
                EnableOrDisableControl(false);
            }
            else
            {
                EnableOrDisableControl(true);
            }
        }
        /// <summary>
        /// Looks the control up by its fixed name each time. If it is absent, the error is logged
        /// and the enabled state is not touched.
        /// </summary>
        private void EnableOrDisableControl(bool value)
        {
            IControl control = _DeviceWidget.GetControl("PerformAutoZero");
            if ((control == null) || (_DeviceWidget == null))
            {
                _Log.Error("DisableAutoCalibrationInSecureModeMediator :: EnableOrDisableControl : control or _DeviceWidget is NULL");
                return;
            }
            control.Enabled = value;
        }
    }
}
