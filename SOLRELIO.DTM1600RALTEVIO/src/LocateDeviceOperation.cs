/*
 * Launches the LocateDeviceMethod use case as a modal popup. The calling widget is deactivated
 * first and reactivated once the launch call returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class LocateDeviceOperation : OperationBase, IOperation {

    #region Constructors

    public LocateDeviceOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false with the widget untouched. After a launch, true is returned only
    /// when _DeviceWidget and its Widget are both non-null.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("LocateDeviceOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("LocateDeviceMethod", PopupType.Modal);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
