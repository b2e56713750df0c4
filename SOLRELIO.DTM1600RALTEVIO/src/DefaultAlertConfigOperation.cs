/*
 * Opens the DefaultAlertMethod use case as a modal popup. The calling widget is deactivated before
 * the launch and reactivated after LaunchUseCase returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class DefaultAlertConfigOperation : OperationBase, IOperation {

    #region Constructors

    public DefaultAlertConfigOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false before the widget is touched. Otherwise the result is true only
    /// if a widget was present to reactivate, so a launch with no widget still returns false.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("DefaultAlertConfigOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("DefaultAlertMethod", PopupType.Modal);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
