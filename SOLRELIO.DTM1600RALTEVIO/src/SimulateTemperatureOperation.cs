/*
 * Opens one of two modal temperature-simulation methods, chosen by the EnableSimulationMode data
 * item on the operation's widget controller. The flag's value is converted defensively, so an
 * unconvertible value ends the operation instead of throwing. The calling widget is deactivated
 * before the choice and reactivated on each return path that follows.
 */
using System;
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using NLog;
using SOLRELIO.Data;
using SOLRELIO.UI;

namespace SOLRELIO.DTM1600RALTEVIO {
   
  class SimulateTemperatureOperation : OperationBase, IOperation {

    #region Constructors

    public SimulateTemperatureOperation(IWidgetController deviceDataConfiguration, Logger logger)
      : base(deviceDataConfiguration, logger) {
     
    }
    #endregion

   
    /// <summary>
    /// A null Device returns false before deactivation. Every later false return first reactivates
    /// the widget if one exists.
    /// </summary>
    public bool Execute() {

      if (Device == null) {
        _Log.Error("SimulateTemperatureOperation :: Execute : Device is Null");
        return false;
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.DeactivateWidget();
      }

      // A _DeviceWidget that is not a WidgetController, or a missing or non-DataItem entry, yields
      // a null item and the early return below.
      WidgetController widgetController = _DeviceWidget as WidgetController;
      DataItem enableSimulationMode = widgetController == null ? null : (widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem);
      if (enableSimulationMode == null || enableSimulationMode.DeviceValue == null) {
        if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
          _DeviceWidget.Widget.ActivateWidget();
        }
        return false;
      }
      // Conversion failures are caught here rather than escaping. For example, a DeviceValue of
      // the string "yes" raises FormatException, leaves converted false, and leads to reactivation
      // and a false return with nothing launched.
      bool val = false;
      bool converted = false;
      try {
        val = Convert.ToBoolean(enableSimulationMode.DeviceValue);
        converted = true;
      } catch (FormatException) {
      } catch (InvalidCastException) {
      }
      if (!converted) {
        if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
          _DeviceWidget.Widget.ActivateWidget();
        }
        return false;
      }
      // A value of true launches SimulateTemperatureMethod, and false launches
      // SimulatePrimaryPurposeTempMethod.
      if (val) {
        Device.LaunchUseCase("SimulateTemperatureMethod", PopupType.Modal);
      } else {
        Device.LaunchUseCase("SimulatePrimaryPurposeTempMethod", PopupType.Modal);
      }


      if (_DeviceWidget != null && _DeviceWidget.Widget != null) {
        _DeviceWidget.Widget.ActivateWidget();
        return true;
      }
      return false;
    }
  }
}
