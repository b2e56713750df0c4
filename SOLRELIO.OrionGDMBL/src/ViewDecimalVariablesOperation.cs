/*
 * Opens the use case named by OperationDefinition.Value on the device. The current widget is
 * deactivated before the launch and reactivated after it, through members inherited from
 * OperationBase.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DeviceUI;
namespace SOLRELIO.OrionGDMBL
{
    internal class ViewDecimalVariablesOperation : OperationBase
    {
        public ViewDecimalVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger) : base(deviceDataConfiguration, logger) { }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewDecimalVariablesOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The use-case name is not fixed in this class, so which set opens depends on
            // OperationDefinition.Value when Execute is called.
            Device.LaunchUseCase(OperationDefinition.Value, PopupType.Normal);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }
}
