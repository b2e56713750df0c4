/*
 * Opens one of two modal density-simulation methods, chosen by the EnableSimulationMode data item
 * bound to the operation's widget controller. The widget is deactivated before the choice, and
 * both return paths after that reactivate it when it exists.
 */
using System;
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
   
  class SimulateDensityOperation : OperationBase, IOperation {

    #region Constructors

    public SimulateDensityOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false before any widget change. Later returns are false when the flag
    /// can't be read or no widget exists.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("SimulateDensityOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      // The flag is read through WidgetController.BindableItemCollection. A _DeviceWidget that is
      // not a WidgetController leaves enableSimulationMode null.
      WidgetController widgetController = _DeviceWidget as WidgetController;
      DataItem enableSimulationMode = widgetController == null ? null : (widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem);
      // With no readable flag, nothing is launched. The widget was already deactivated above, so
      // it is reactivated here before returning false.
      if (enableSimulationMode == null || enableSimulationMode.DeviceValue == null) {
        if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
          _DeviceWidget.Widget.ActivateWidget();
        }
        return false;
      }
      // For example, a DeviceValue of true launches SimulateDensityMethod, and false launches
      // SimulatePrimaryPurposeDensityMethod.
      bool val = Convert.ToBoolean(enableSimulationMode.DeviceValue);
      if (val) {
        Device.LaunchUseCase("SimulateDensityMethod", PopupType.Modal);
      } else {
        Device.LaunchUseCase("SimulatePrimaryPurposeDensityMethod", PopupType.Modal);
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
