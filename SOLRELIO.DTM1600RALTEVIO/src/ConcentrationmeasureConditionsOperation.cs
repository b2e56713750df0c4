/*
 * Launches the "ConcentrationmeasurnmentErrorWidgetSet" use case on the device. The current widget
 * is deactivated beforehand and reactivated once LaunchUseCase returns.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ConcentrationmeasureConditionsOperation : OperationBase, IOperation
    {
        public ConcentrationmeasureConditionsOperation(IWidgetController deviceDataConfiguration, Logger logger)
           : base(deviceDataConfiguration, logger)
        {
        }

        #region Methods

        /// <summary>
        /// Executes the required code after selecting in the device tree
        /// </summary>
        public  bool Execute()
        {
            // Without a device nothing is deactivated or launched; the error is logged and false
            // is returned.
            if (Device == null)
            {
                _Log.Error("ConcentrationmeasureConditionsOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null)
            {
                if (_DeviceWidget.Widget != null)
                    _DeviceWidget.Widget.DeactivateWidget();
            }
           Device.LaunchUseCase("ConcentrationmeasurnmentErrorWidgetSet");
            if (_DeviceWidget != null)
            {
                if (_DeviceWidget.Widget != null)
                {
                    // True comes only from this branch, so a null _DeviceWidget or Widget gives
                    // false even though the use case was still launched.
                    _DeviceWidget.Widget.ActivateWidget();
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
