/*
 * Opens the AlertConditionConfigErrorWidget use case as a modeless popup. The calling widget is
 * deactivated before the launch and reactivated afterwards.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class ViewConfigurationErrorDetailsOperation : OperationBase, IOperation {

    #region Constructors

    public ViewConfigurationErrorDetailsOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device is logged and returns false with the widget left as it was. True comes back
    /// only when a widget was present to reactivate.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("ViewConfigurationErrorDetailsOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("AlertConditionConfigErrorWidget", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
