/*
 * Deactivates the current widget, launches the "LdOptimizationWidgetSet" use case on the device,
 * then reactivates the widget.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class LDOptimizationOperation : OperationBase, IOperation
    {
        public  LDOptimizationOperation(IWidgetController deviceDataConfiguration, Logger logger)
         : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Returns false for a null Device, which is logged, or for a missing widget; returns true
        /// once the widget is reactivated.
        /// </summary>
        public  bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("LDOptimizationOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null)
            {
                // Deactivating before the launch pairs with the reactivation below; both are
                // skipped when the widget is absent.
                if (_DeviceWidget.Widget != null)
                    _DeviceWidget.Widget.DeactivateWidget();
            }
           Device.LaunchUseCase("LdOptimizationWidgetSet");
            if (_DeviceWidget != null)
            {
                if (_DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                    return true;
                }
            }
            return false;
        }
    }
}
