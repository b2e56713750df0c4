/*
 * Opens the "ConfigMatrixWidgetSet" use case on the device. Execute deactivates the current widget
 * before the launch and reactivates it afterwards, through members inherited from OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;

namespace SOLRELIO.OrionGDMBL
{
    internal class ViewConfigureMatrixOperation : OperationBase
    {
        public ViewConfigureMatrixOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }
        /// <summary>
        /// A null Device is logged and returns false. Otherwise the result is true only if a widget
        /// existed to reactivate.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewConfigureMatrixOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("ConfigMatrixWidgetSet", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
