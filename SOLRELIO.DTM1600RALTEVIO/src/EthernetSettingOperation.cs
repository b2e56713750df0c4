/*
 * Opens the EthernetSettingOperationWidgetSet use case as a modeless popup. The calling widget is
 * deactivated for the launch and reactivated afterwards.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class EthernetSettingOperation : OperationBase, IOperation {

    #region Constructors

    public EthernetSettingOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device is logged and returns false before any widget change. The true result means
    /// only that a widget existed to reactivate, not that the use case succeeded.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("EthernetSettingOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("EthernetSettingOperationWidgetSet", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
