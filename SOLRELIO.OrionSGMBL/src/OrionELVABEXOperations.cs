/*
 * Provides device menu operations that each, when executed, deactivate the owning widget, launch
 * one named device use case as a dialog or modal popup, then reactivate the widget. Each class
 * uses Device, _DeviceWidget, _Log and OperationDefinition from OperationBase, with no state of
 * its own. The simulation operations first read the EnableSimulationMode item from the widget
 * controller's bindable items and choose between two use cases on its value. Execute reports true
 * only when a widget was present to reactivate after the launch, so false does not by itself mean
 * that no use case ran.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Opens the fixed external-inputs use case as a dialog, with the owning widget deactivated
    /// while it is launched.
    /// </summary>
    class ViewConfigureExternalInputsMethodOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public ViewConfigureExternalInputsMethodOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            // With no device there is nothing to launch, so it returns before touching the widget,
            // which is then never deactivated.
            if (Device == null)
            {
                _Log.Error("ViewConfigureExternalInputsMethodOperation :: Execute : Device is Null");
                return false;
            }

            // This guard checks _DeviceWidget.Device, while the following call goes through
            // _DeviceWidget.Widget, unlike the other operations here, which check Widget.
            if (_DeviceWidget != null && _DeviceWidget.Device != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The use case name is a fixed string here, not taken from OperationDefinition.
            Device.LaunchUseCase("ConfigExternalInputsMethod", PopupType.DIALOG);

            // The widget is reactivated only after LaunchUseCase returns, so deactivation spans
            // the whole launch call.
            if (_DeviceWidget != null && _DeviceWidget.Device != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Launches, as a modal popup, whatever use case OperationDefinition.Value names, so one class
    /// can serve several menu entries.
    /// </summary>
    class ViewSGMWCMOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public ViewSGMWCMOperation(SOLRELIO.UI.IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewSGMWCMOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The target comes from OperationDefinition.Value set on the base class, so this class
            // has no use case name of its own.
            Device.LaunchUseCase(OperationDefinition.Value, PopupType.MODAL);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Chooses between two temperature simulation use cases according to the device's
    /// EnableSimulationMode value.
    /// </summary>
    class SimulateTemperatureOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public SimulateTemperatureOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SimulateTemperatureOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The as cast yields null when _DeviceWidget is some other IWidgetController
            // implementation, which then goes down the same failure path as a missing item.
            WidgetController widgetController = _DeviceWidget as WidgetController;
            // An item missing from the collection, or one that is not a DataItem, leaves
            // enableSimulationState null.
            DataItem enableSimulationState = widgetController == null ? null : widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem;
            // With no readable mode the widget is reactivated before returning, so this early exit
            // does not leave it deactivated, and no use case is launched.
            if (enableSimulationState == null || enableSimulationState.DeviceValue == null)
            {
                if (_DeviceWidget != null && _DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                }
                return false;
            }
            // Convert.ToBoolean turns the raw device value into the choice. For example, true, the
            // string "True" or a non-zero number selects SimulateTemperatureMethod, and false or
            // zero selects SimulatePrimaryPurposeTempMethod.
            if (Convert.ToBoolean(enableSimulationState.DeviceValue))
            {
                Device.LaunchUseCase("SimulateTemperatureMethod", PopupType.DIALOG);
            }
            else
            {
                Device.LaunchUseCase("SimulatePrimaryPurposeTempMethod", PopupType.DIALOG);
            }

            // Both branches end here, so reactivation and the return value do not depend on which
            // use case was launched.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same flow as ViewSGMWCMOperation: it launches the use case named by
    /// OperationDefinition.Value as a modal popup between widget deactivation and reactivation.
    /// </summary>
    class ViewDecimalVariablesOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public ViewDecimalVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewDecimalVariablesOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The popup type is MODAL here, whereas the fixed-name simulation launches use DIALOG.
            Device.LaunchUseCase(OperationDefinition.Value, PopupType.MODAL);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Selects the specific gravity simulation use case from EnableSimulationMode, with the same
    /// flow as SimulateTemperatureOperation.
    /// </summary>
    class SimulateSpecificGravityOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public SimulateSpecificGravityOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SimulateSpecificGravityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // A controller that is not a WidgetController, or a missing or null
            // EnableSimulationMode value, leads to the early false return, with the widget
            // reactivated first.
            WidgetController widgetController = _DeviceWidget as WidgetController;
            DataItem enableSimulationState = widgetController == null ? null : widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem;
            if (enableSimulationState == null || enableSimulationState.DeviceValue == null)
            {
                if (_DeviceWidget != null && _DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                }
                return false;
            }
            // A true mode value launches SimulateSpecificGravityMethod, and false launches
            // SimulatePrimaryPurposeSGMethod.
            if (Convert.ToBoolean(enableSimulationState.DeviceValue))
            {
                Device.LaunchUseCase("SimulateSpecificGravityMethod", PopupType.DIALOG);
            }
            else
            {
                Device.LaunchUseCase("SimulatePrimaryPurposeSGMethod", PopupType.DIALOG);
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Selects the molecular weight simulation use case from EnableSimulationMode, with the same
    /// deactivate, read, launch and reactivate order as the other simulation operations.
    /// </summary>
    class SimulateMolecularWeightOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public SimulateMolecularWeightOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SimulateMolecularWeightOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The mode is read after deactivation, which is why each failure path below has to
            // reactivate the widget itself.
            WidgetController widgetController = _DeviceWidget as WidgetController;
            DataItem enableSimulationState = widgetController == null ? null : widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem;
            if (enableSimulationState == null || enableSimulationState.DeviceValue == null)
            {
                if (_DeviceWidget != null && _DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                }
                return false;
            }
            // For example, a device value of false launches SimulatePrimaryPurposeMWMethod rather
            // than SimulateMolecularWeightMethod.
            if (Convert.ToBoolean(enableSimulationState.DeviceValue))
            {
                Device.LaunchUseCase("SimulateMolecularWeightMethod", PopupType.DIALOG);
            }
            else
            {
                Device.LaunchUseCase("SimulatePrimaryPurposeMWMethod", PopupType.DIALOG);
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Selects the relative density simulation use case from EnableSimulationMode and follows the
    /// shared simulation flow.
    /// </summary>
    class SimulateRelativeDensityOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public SimulateRelativeDensityOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("SimulateRelativeDensityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // Same lookup as in the other simulation operations. The item key must match the name
            // in the controller's bindable collection exactly, or this operation always returns
            // false without launching.
            WidgetController widgetController = _DeviceWidget as WidgetController;
            DataItem enableSimulationState = widgetController == null ? null : widgetController.BindableItemCollection["EnableSimulationMode"] as DataItem;
            if (enableSimulationState == null || enableSimulationState.DeviceValue == null)
            {
                if (_DeviceWidget != null && _DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                }
                return false;
            }
            // A true value launches SimulateRelativeDensityMethod, and false launches
            // SimulatePrimaryPurposeRDMethod.
            if (Convert.ToBoolean(enableSimulationState.DeviceValue))
            {
                Device.LaunchUseCase("SimulateRelativeDensityMethod", PopupType.DIALOG);
            }
            else
            {
                Device.LaunchUseCase("SimulatePrimaryPurposeRDMethod", PopupType.DIALOG);
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Opens the temperature calibration use case as a modal popup, with the owning widget
    /// deactivated while it is launched.
    /// </summary>
    class TemperatureCalibrationWindowOperation : SOLRELIO.DeviceUI.OperationBase, SOLRELIO.Common.IOperation
    {
        public TemperatureCalibrationWindowOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("TemperatureCalibrationWindowOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The name is fixed here instead of coming from OperationDefinition, so this launch
            // does not change with the operation's configuration.
            Device.LaunchUseCase("TemperatureCalibrationWidget", PopupType.MODAL);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached when there is no widget. The calibration use case has still been launched,
            // but the operation reports false.
            return false;
        }
    }

}
