/*
 * Opens the "EnterMatrixDataWidgetSet" use case on the device. Execute places the launch between
 * deactivating and reactivating the current widget held by OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.OrionGDMBL
{
    internal class EnterMatrixOperation : OperationBase
    {
        public EnterMatrixOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        /// <summary>
        /// A null Device is logged and returns false. A missing _DeviceWidget or Widget still lets
        /// the launch run, but the result is then false.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("EnterMatrixOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("EnterMatrixDataWidgetSet", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
