/*
 * Opens the AlertConditionSensorFailedWidget use case as a modeless popup. The calling widget is
 * deactivated before the launch and reactivated afterwards.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class ViewSensorFailedDetailsOperation : OperationBase, IOperation {

    #region Constructors

    public ViewSensorFailedDetailsOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device logs an error and returns false untouched. Otherwise true means only that a
    /// widget existed to reactivate after the launch.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("ViewSensorFailedDetailsOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("AlertConditionSensorFailedWidget", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
