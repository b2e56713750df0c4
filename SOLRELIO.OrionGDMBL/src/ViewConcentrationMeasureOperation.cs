/*
 * Opens the "ConfigConcentrationMeasurementWidgetSet" use case on the device. Execute deactivates
 * the current widget for the launch and reactivates it afterwards, using members inherited from
 * OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.OrionGDMBL
{
    internal class ViewConcentrationMeasureOperation : OperationBase
    {
        public ViewConcentrationMeasureOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        /// <summary>
        /// A null Device is logged and returns false before any widget call. With no _DeviceWidget
        /// or Widget, the launch still happens but the result is false.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewConcentrationMeasureOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("ConfigConcentrationMeasurementWidgetSet", PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
