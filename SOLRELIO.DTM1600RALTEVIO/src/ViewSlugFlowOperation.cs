/*
 * Opens the SlugFlowWidget use case as a modeless popup. The calling widget is deactivated before
 * the launch and reactivated after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class ViewSlugFlowOperation : OperationBase, IOperation {

    #region Constructors

    public ViewSlugFlowOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device is logged and returns false with the widget untouched. After the launch, true
    /// requires a widget to reactivate.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("ViewSlugFlowOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("SlugFlowWidget", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
