/*
 * Launches the modal TrimmA3OutputMethod use case only when the operation definition's value
 * matches one expected name. The calling widget is deactivated around that step.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class TrimmAOutputOperation : OperationBase, IOperation {

    #region Constructors

    public TrimmAOutputOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false without widget changes. Otherwise the result depends only on
    /// whether a widget exists to reactivate.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("TrimmAOutputOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      // Any other definition value launches nothing, yet the widget is still reactivated and true
      // is still returned when it exists.
      if (OperationDefinition.Value == "TrimMAout3putOperation") {
        Device.LaunchUseCase("TrimmA3OutputMethod", PopupType.Modal);
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
