/*
 * Opens one of two modeless alert-simulation widgets, picked by the device variable
 * EnableAlertSimulationMode. The calling widget stays deactivated while the choice is made and the
 * widget is launched.
 */
using System;
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
   
  class SimulateAlertsOperation : OperationBase, IOperation {

    #region Constructors

    public SimulateAlertsOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false before deactivation. Otherwise the result reports only whether a
    /// widget was present to reactivate.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("SimulateAlertsOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      // A missing variable, a null value or a value that converts to false all open
      // SimulateAlertsDisableWidget. Only a value Convert.ToBoolean reads as true, such as the
      // string "True", opens SimulateAlertsWidget.
      IVariable enableAlertSimulationMode = Device.GetOrCreateVariable("EnableAlertSimulationMode");
      if (enableAlertSimulationMode != null && enableAlertSimulationMode.Value != null && (Convert.ToBoolean(enableAlertSimulationMode.Value))) {
        Device.LaunchUseCase("SimulateAlertsWidget", PopupType.Modeless);
      } else {
        Device.LaunchUseCase("SimulateAlertsDisableWidget", PopupType.Modeless);
      }

      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
