/*
 * Opens the AlertConditionProcessAberrationWidget use case as a modeless popup. The calling widget
 * is deactivated around the launch and reactivated afterwards.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class ViewProcessAberrationDetailsOperation : OperationBase, IOperation {

    #region Constructors

    public ViewProcessAberrationDetailsOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false with the widget untouched. After launching, true is returned
    /// only when _DeviceWidget and its Widget are both non-null.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("ViewProcessAberrationDetailsOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("AlertConditionProcessAberrationWidget", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
