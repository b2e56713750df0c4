/*
 * Opens the "ConcentrationMeasurementWidgetSet" use case on the device. Execute deactivates the
 * current widget, launches the use case and reactivates the widget, using members inherited from
 * OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.OrionGDMBL
{
    internal class ViewConcentrationMeasurnmentOperation : OperationBase
    {
        public ViewConcentrationMeasurnmentOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        /// <summary>
        /// A null Device is logged and returns false. A missing widget does not stop the launch,
        /// but the result is then false.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewConcentrationMeasurnmentOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("ConcentrationMeasurementWidgetSet", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
