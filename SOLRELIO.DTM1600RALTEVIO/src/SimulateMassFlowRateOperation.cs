/*
 * Opens one of two modal mass-flow simulation methods, chosen by the EnableSimulationMode data
 * item on the operation's widget controller. The calling widget is deactivated before the choice,
 * and both return paths after that reactivate it if present.
 */
using System;
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
   
  class SimulateMassFlowRateOperation : OperationBase, IOperation {

    #region Constructors

    public SimulateMassFlowRateOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false untouched. Afterwards, false means the flag was unreadable or no
    /// widget existed, and true means a method was launched and the widget reactivated.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("SimulateMassFlowRateOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      // Only a WidgetController exposes BindableItemCollection. Any other controller type, or a
      // missing or non-DataItem entry, ends up as a null item.
      WidgetController widgetController = _DeviceWidget as WidgetController;
      DataItem enableSimulationMode = widgetController == null ? null : (widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem);
      // No launch happens without a value. The reactivation here undoes the deactivation done
      // above before false is returned.
      if (enableSimulationMode == null || enableSimulationMode.DeviceValue == null) {
        if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
          _DeviceWidget.Widget.ActivateWidget();
        }
        return false;
      }
      // For example, a DeviceValue of false picks SimulatePrimaryPurposeMassMethod, and true picks
      // SimulateMassFlowRateMethod.
      bool val = Convert.ToBoolean(enableSimulationMode.DeviceValue);
      if (val) {
        Device.LaunchUseCase("SimulateMassFlowRateMethod", PopupType.Modal);
      } else {
        Device.LaunchUseCase("SimulatePrimaryPurposeMassMethod", PopupType.Modal);
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
