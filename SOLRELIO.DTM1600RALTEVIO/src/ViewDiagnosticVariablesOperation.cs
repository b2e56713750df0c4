/*
 * Opens the DiagnosticVariablesWidget use case as a modeless popup. The calling widget is
 * deactivated before the launch and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class ViewDiagnosticVariablesOperation : OperationBase, IOperation {

    #region Constructors

    public ViewDiagnosticVariablesOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device logs an error and returns false with the widget untouched. After launching,
    /// the result reflects only whether a widget was reactivated.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("ViewDiagnosticVariablesOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("DiagnosticVariablesWidget", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
