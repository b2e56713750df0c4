/*
 * Opens the "EnableDisableAppWidgetSet" use case on the device through Execute. The current widget
 * is deactivated before the launch and reactivated after it, using the Device, _DeviceWidget and
 * _Log members inherited from OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.OrionGDMBL
{
    internal class EnabledisableOperation : OperationBase
    {
        public EnabledisableOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        /// <summary>
        /// A null Device is logged and returns false before any widget call. Otherwise the result
        /// is true only when a widget exists to reactivate, even though the launch has already run.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("EnabledisableOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("EnableDisableAppWidgetSet", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
