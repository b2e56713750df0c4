/*
 * Launches the "UDCalculationMethod" use case on the device as a dialog. The current widget is
 * deactivated before the launch and reactivated after LaunchUseCase returns.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class PerformUDCalculationsOperation : OperationBase, IOperation
    {
        public PerformUDCalculationsOperation(IWidgetController deviceDataConfiguration, Logger logger)
         : base(deviceDataConfiguration, logger)
        {
        }

        #region Methods

        /// <summary>
        /// Executes the required code after selecting in the device tree
        /// </summary>
        public  bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("PerformUDCalculationsOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null)
            {
                if (_DeviceWidget.Widget != null)
                    _DeviceWidget.Widget.DeactivateWidget();
            }
           // The sibling operations launch widget sets; this one passes PopupType.Dialog as the
           // popup type.
           Device.LaunchUseCase("UDCalculationMethod", PopupType.Dialog);
            if (_DeviceWidget != null)
            {
                if (_DeviceWidget.Widget != null)
                {
                    // True only when a widget is present to reactivate; a null Device or a missing
                    // widget gives false.
                    _DeviceWidget.Widget.ActivateWidget();
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
