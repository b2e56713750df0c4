/*
 * Opens the AlertConditionDriveOverRangeWidget use case as a modeless popup. The calling widget is
 * deactivated around the launch.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
  class ViewDriveOverRangeDetailsOperation : OperationBase, IOperation {

    #region Constructors

    public ViewDriveOverRangeDetailsOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device is logged and returns false with no widget change. True is returned only when
    /// a widget existed and was reactivated after the launch.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("ViewDriveOverRangeDetailsOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      Device.LaunchUseCase("AlertConditionDriveOverRangeWidget", PopupType.Modeless);


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
