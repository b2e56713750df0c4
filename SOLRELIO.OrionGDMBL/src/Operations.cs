/*
 * Each class here is an operation that a host runs through Execute, and each uses the Device,
 * _DeviceWidget, _Log and OperationDefinition members it inherits from OperationBase. Most of the
 * classes open one named device use case. They log and return false when Device is null. Otherwise
 * they deactivate the owning widget, call Device.LaunchUseCase with a fixed name and popup type,
 * then reactivate the widget, and they report true only if a widget was there to reactivate. The
 * two fix/unfix classes work differently: they branch on OperationDefinition.Value, refuse to act
 * while any hot item fails its input mask, and pass the SetOutputTo value to a TrimHelper whose
 * callback clears that hot item when the request succeeds. ViewConfigureBurstVariablesOperation
 * reads two items from the controller's bindable collection to choose which of two burst use cases
 * to open.
 */
using System;

using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI;
using SOLRELIO.Controls;
using SOLRELIO.DTMOrion;
using SOLRELIO.DTM;




namespace SOLRELIO.OrionGDMBL
{
    /// <summary>
    /// This class Variable Mapping Operation.
    /// </summary>
    class VariableMappingOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public VariableMappingOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Keeps the logger in _Log; Execute writes its null-Device error through it.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // With no Device the operation stops at once and returns false, before the widget is
            // touched, so this path never leaves the widget deactivated.
            if (Device == null)
            {
                _Log.Error("VariableMappingOperation :: Execute : Device is Null");
                return false;
            }

            // The owning widget is deactivated while the use case runs. Both null checks let the
            // launch still happen when the controller or its widget is absent.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // Opens the use case named VariableMapping as a desktop dialog. The widget is
            // reactivated as soon as this call returns.
            Device.LaunchUseCase("VariableMapping", PopupType.DesktopDialog);
            // The result shows only whether a widget was there to reactivate. If Device is present
            // and there is no widget, the use case still opens but Execute returns false.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }
    
    

    /// <summary>
    /// This class Change To Alert Severity Operation.
    /// </summary>
    class ChangeAlertSeverityOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ChangeAlertSeverityOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Same logger setup as the other launch operations; _Log is read only by the
            // null-Device branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // When Device is null, logs an error tagged with this class name and returns false;
            // nothing else runs.
            if (Device == null)
            {
                _Log.Error("ChangeAlertSeverityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // Launches ChangeAlertSeverityMethod as a desktop dialog. The deactivate and
            // reactivate calls sit on either side of it, so keep that order if this step moves.
            Device.LaunchUseCase("ChangeAlertSeverityMethod", PopupType.DesktopDialog);
            // True only when the widget existed and was reactivated.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Alert Severity Operation.
    /// </summary>
    class ViewAlertSeverityOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewAlertSeverityOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Stores the logger used for this class's null-Device error.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // The early return leaves the widget active when there is no device to launch against.
            if (Device == null)
            {
                _Log.Error("ViewAlertSeverityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // ViewAlertSeverityMethod opens as a desktop dialog. The view and change
            // alert-severity classes differ only in this name and in their log tag.
            Device.LaunchUseCase("ViewAlertSeverityMethod", PopupType.DesktopDialog);
            // If the widget is missing, Execute returns false even though the use case was
            // launched.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View External Inputs Operation.
    /// </summary>
    class ViewExternalInputsOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewExternalInputsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the error path below.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // With no Device, logs and returns false, leaving the widget state unchanged.
            if (Device == null)
            {
                _Log.Error("ViewExternalInputsOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // ExternalInputsWidgetSet is launched as a WindowsForm popup, whereas the method-named
            // use cases above use DesktopDialog.
            Device.LaunchUseCase("ExternalInputsWidgetSet", PopupType.WindowsForm);
            // This check matches the guard before deactivation, so the widget is reactivated only
            // if it existed to be deactivated.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class mA Output Loop Test Operation.
    /// </summary>
    class mAOutputLoopTestOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public mAOutputLoopTestOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Keeps the logger for the null-Device message.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Nothing is launched without a Device; false tells the caller the operation did not
            // run.
            if (Device == null)
            {
                _Log.Error("mAOutputLoopTestOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // Opens FixMilliamp1WidgetSet in a WindowsForm popup while the widget is deactivated.
            Device.LaunchUseCase("FixMilliamp1WidgetSet", PopupType.WindowsForm);
            // Returns true only after reactivating an existing widget.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class mA Output 2 Loop Test Operation.
    /// </summary>
    class mAOutput2LoopTestOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public mAOutput2LoopTestOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the error branch of Execute.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Same early exit as the first loop-test operation, with this class named in the log
            // text.
            if (Device == null)
            {
                _Log.Error("mAOutput2LoopTestOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // Differs from mAOutputLoopTestOperation only in the use-case name: it opens
            // FixMilliamp2WidgetSet, also as a WindowsForm popup.
            Device.LaunchUseCase("FixMilliamp2WidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Discrete Loop Operation.
    /// </summary>
    class DiscreteLoopOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public DiscreteLoopOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the null-Device report.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false before touching the widget if there is no Device.
            if (Device == null)
            {
                _Log.Error("DiscreteLoopOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // FixDiscreteOutputWidgetSet opens as a WindowsForm popup. As above, the result
            // depends only on whether the widget could be reactivated.
            Device.LaunchUseCase("FixDiscreteOutputWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Discrete Output Operation.
    /// </summary>
    class DiscreteOutputOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public DiscreteOutputOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger used by the error branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // No Device means no launch and a false result.
            if (Device == null)
            {
                _Log.Error("DiscreteOutputOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // DiscreteOpMethod opens as a desktop dialog, while DiscreteLoopOperation opens the
            // WindowsForm set FixDiscreteOutputWidgetSet.
            Device.LaunchUseCase("DiscreteOpMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Device Reset Operation.
    /// </summary>
    class DeviceResetOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public DeviceResetOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the null-Device error.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // This guard keeps the reset use case from being requested when there is no Device.
            if (Device == null)
            {
                _Log.Error("DeviceResetOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // DeviceResetMethod runs as a desktop dialog. This class asks no confirmation of its
            // own before launching it.
            Device.LaunchUseCase("DeviceResetMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Restore Factory Configuration Operation.
    /// </summary>
    class RestoreFactoryConfigurationOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public RestoreFactoryConfigurationOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the error path.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // With no Device, returns false without deactivating the widget.
            if (Device == null)
            {
                _Log.Error("RestoreFactoryConfigurationOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // Launches FactoryResetMethod. This string differs from the class name, so search for
            // the string when tracing this action.
            Device.LaunchUseCase("FactoryResetMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Reset Flag Operation.
    /// </summary>
    class ResetFlagOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ResetFlagOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for Execute's error branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Fails early with a log entry tagged ResetFlagOperation when there is no Device.
            if (Device == null)
            {
                _Log.Error("ResetFlagOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // ResetConfigFlagMethod opens as a desktop dialog between the widget deactivation and
            // reactivation.
            Device.LaunchUseCase("ResetConfigFlagMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Perform UD Calculations Operation.
    /// </summary>
    class PerformUDCalculationsOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public PerformUDCalculationsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the null-Device message.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false with no launch when Device is null.
            if (Device == null)
            {
                _Log.Error("PerformUDCalculationsOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // UDCalculationMethod is launched as a desktop dialog. The outcome of the calculation
            // is not read here; only widget reactivation decides the result.
            Device.LaunchUseCase("UDCalculationMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Trim MA 1 Output Operation.
    /// </summary>
    class TrimMA1outputOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public TrimMA1outputOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the error branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Stops with false before any widget change when there is no Device.
            if (Device == null)
            {
                _Log.Error("TrimMA1outputOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // The use-case name is written TrimMa1OutputMethod, with a lower-case a unlike the
            // class name; the string is passed exactly as written.
            Device.LaunchUseCase("TrimMa1OutputMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Trim MA 2 Output Operation.
    /// </summary>
    class TrimMA2outputOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public TrimMA2outputOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the null-Device report.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Same early exit as the first trim operation, with this class named in the log text.
            if (Device == null)
            {
                _Log.Error("TrimMA2outputOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // TrimMa2OutputMethod is the secondary-output counterpart of TrimMa1OutputMethod and
            // also opens as a desktop dialog.
            Device.LaunchUseCase("TrimMa2OutputMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Locate Device Operation.
    /// </summary>
    class LocateDeviceOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public LocateDeviceOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for Execute's error path.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Without a Device, returns false and leaves the widget alone.
            if (Device == null)
            {
                _Log.Error("LocateDeviceOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // LocateDeviceMethod opens as a desktop dialog; the result again depends only on
            // widget reactivation.
            Device.LaunchUseCase("LocateDeviceMethod", PopupType.DesktopDialog);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Calibration Factors Operation.
    /// </summary>
    class CalibrationFactorsOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public CalibrationFactorsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the null-Device message.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false before any launch when there is no Device.
            if (Device == null)
            {
                _Log.Error("CalibrationFactorsOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // CalibrationFactorsWidgetSet is a widget set, so it opens as a WindowsForm popup
            // rather than a desktop dialog.
            Device.LaunchUseCase("CalibrationFactorsWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class Fix/Unfix Milliamp 1 Operation.
    /// </summary>
    class FixUnfixMilliamp1Operation : OperationBase
    {
        /// <summary>
        /// The same controller given to the base constructor; the fix path reads and clears the
        /// SetOutputTo hot item through it.
        /// </summary>
        IWidgetController _Controller;
        /// <summary>
        /// Helper that performs the loop-current check and sends the fix or unfix request. It is
        /// built from the same controller and logger.
        /// </summary>
        TrimHelper _TrimHelper;
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="controller">ControllerWidget DeviceData Description</param>
        public FixUnfixMilliamp1Operation(IWidgetController controller, ILogger logger)
            : base(controller, logger)
        {
            // The helper is created here, so each operation instance has its own TrimHelper.
            _TrimHelper = new TrimHelper(controller, logger);
            _Controller = controller;

        }
        #endregion
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Unlike the launch operations, a missing widget or device returns true, so the caller
            // sees success even though nothing was done.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return true;
            // OperationDefinition.Value selects the action. Any other value matches neither case
            // and Execute returns true without acting.
            switch (OperationDefinition.Value)
            {
                case "FixmA1Operation":
                    {
                        // If any hot item holds input that fails its mask, the fix is refused: a
                        // warning dialog is shown, the parent window is brought back to the front,
                        // and no request is sent.
                        if (_DeviceWidget.IsInValidHotItemsExist())
                        {
                            _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                            if (_DeviceWidget.ParentWindow != null)
                            {
                                // The dialog can move focus away, so the parent window's handle is
                                // looked up and made the foreground window again.
                                IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWnd);
                            }
                            return true;
                        }
                        // The loop-current check reports through this callback, and the fix
                        // request is sent only from inside it, so the check always comes before
                        // the fix. Execute does not wait for the outcome; it returns true in any
                        // case.
                        _TrimHelper.IsLoopCurrentEnabled((bool loopCallback) =>
                        {
                            // Convert.ToBoolean on a bool returns it unchanged. When the check
                            // reports false, the entered SetOutputTo value is discarded and a stop
                            // dialog is shown instead of fixing the output.
                            if (!Convert.ToBoolean(loopCallback))
                            {
                                _Controller.ClearHotItem("SetOutputTo");
                                Device.ShowUserDialog("LoopCurrentFixed", "res_mAOutput1Trim", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Stop, SOLRELIOMessageBoxDefaultButton.Button1, false);
                                // After the stop dialog, focus is returned to the controller's
                                // parent window in the same way as after the mask warning.
                                if (_Controller.ParentWindow != null)
                                {
                                    IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_Controller.ParentWindow);
                                    DTMPopupWindow.SetForegroundWindow(hWnd);
                                }
                                return;
                            }
                            else
                            {
                                // The value to fix the output at comes from the SetOutputTo item.
                                // If the item or its value is null, no request is sent and nothing
                                // is reported.
                                SOLRELIO.Data.DataItem fixValue = _Controller.GetItem("SetOutputTo");
                                if (fixValue != null && fixValue.Value != null)
                                {
                                    // FixUnFixPrimaryMA receives the entered value. Only when it
                                    // reports true is the value re-applied with SetValue and the
                                    // hot item cleared; on false the entered value is left in
                                    // place.
                                    _TrimHelper.FixUnFixPrimaryMA(fixValue.Value,(bool fixresult)=>
                                    {
                                        if (fixresult == true)
                                        {
                                            fixValue.SetValue(fixValue.Value);
                                            _Controller.ClearHotItem("SetOutputTo");
                                        }
                                    });
                                }
                            }
                        });

                        break;
                    }
                case "UnFixmA1Operation":
                    {
                        // Unfix sends 0 and ignores the result. This path runs no mask or
                        // loop-current check and leaves SetOutputTo untouched.
                        _TrimHelper.FixUnFixPrimaryMA(0,(bool fixresult) => { });
                        break;
                    }
            }
            return true;
        }
    }

    /// <summary>
    /// This class Fix/Unfix Milliamp 2 Operation.
    /// </summary>
    class FixUnfixMilliamp2Operation : OperationBase 
    {
        #region Constructor
        /// <summary>
        /// The same controller given to the base constructor, used to read and clear SetOutputTo.
        /// </summary>
        IWidgetController _Controller;
        /// <summary>
        /// Helper that sends the secondary-output fix or unfix request.
        /// </summary>
        TrimHelper _TrimHelper;

        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="controller">ControllerWidget DeviceData Description</param>
        public FixUnfixMilliamp2Operation(IWidgetController controller, ILogger logger)
            : base(controller, logger)
        {
            // Each instance builds its own TrimHelper from the controller and logger.
            _TrimHelper = new TrimHelper(controller, logger);
            _Controller = controller;
        }
        #endregion

        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // A missing widget or device makes Execute return true without doing anything, as in
            // the Milliamp 1 class.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return true;
            // The case labels are the same strings as in the Milliamp 1 class. The class chosen,
            // not the label, decides that the secondary output is targeted.
            string operation = this.OperationDefinition.Value;
            switch (operation)
            {
                case "FixmA1Operation":
                    {
                        // Input that fails its mask blocks the fix. The user is warned and the
                        // parent window is brought back to the front.
                        if (_DeviceWidget.IsInValidHotItemsExist())
                        {
                            _DeviceWidget.Device.ShowUserDialog("res_CharacterDoesNotMatchInputMask", "res_ApplicationTitle", SOLRELIOMessageBoxButtons.OK, MessageBoxImage.Warning, SOLRELIOMessageBoxDefaultButton.Button1, false);
                            if (_DeviceWidget.ParentWindow != null)
                            {
                                IntPtr hWnd = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                                DTMPopupWindow.SetForegroundWindow(hWnd);
                            }
                            return true;
                        }
                        // Unlike the Milliamp 1 fix, no loop-current check comes first: a non-null
                        // SetOutputTo value goes straight to FixUnfixSecondaryMA.
                        SOLRELIO.Data.DataItem fixValue = _Controller.GetItem("SetOutputTo");
                        if (fixValue != null && fixValue.Value != null)
                        {
                            // On a true result the value is re-applied and the hot item cleared.
                            // On false both stay as they were.
                            _TrimHelper.FixUnfixSecondaryMA(fixValue.Value, (bool fixResult) =>
                                {
                                    if (fixResult == true)
                                    {
                                        fixValue.SetValue(fixValue.Value);
                                        _Controller.ClearHotItem("SetOutputTo");
                                    }
                                });
                        }
                        break;
                    }
                case "UnFixmA1Operation":
                    {
                        // Unfix sends 0 to the secondary output and ignores the result; no mask
                        // check is made on this path.
                        _TrimHelper.FixUnfixSecondaryMA(0, (bool fixResult) => { });
                        break;
                    }
            }
            return true;
        }
    }

    /// <summary>
    /// This class View Display Display Variables Operation.
    /// </summary>
    class ViewDisplayVariablesOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewDisplayVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the null-Device message.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false before touching the widget when there is no Device.
            if (Device == null)
            {
                _Log.Error("ViewDisplayVariablesOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // The string DisplayvariablesWidgetSet has a lower-case v and is passed exactly as
            // written. It opens as a WindowsForm popup.
            Device.LaunchUseCase("DisplayvariablesWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Decimal Places Operation.
    /// </summary>
    class ViewDecimalPlacesOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewDecimalPlacesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the error branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // No Device means no launch and a false result.
            if (Device == null)
            {
                _Log.Error("ViewDecimalPlacesOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // DecimalPlacesWidgetSet opens as a WindowsForm popup while the widget is deactivated.
            Device.LaunchUseCase("DecimalPlacesWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Device Information Operation.
    /// </summary>
    class ViewDeviceInformationOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewDeviceInformationOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for Execute's error path.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Fails early with a log entry tagged with this class name when Device is null.
            if (Device == null)
            {
                _Log.Error("ViewDeviceInformationOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // The string here is DeviceInfoWidgetSet, shorter than the class name, which matters
            // when searching for this launch.
            Device.LaunchUseCase("DeviceInfoWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Variables Operation.
    /// </summary>
    class ViewVariablesOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the null-Device report.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false without any widget change if there is no Device.
            if (Device == null)
            {
                _Log.Error("ViewVariablesOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // Although the class is named ViewVariables, it launches VariableSetupWidgetSet.
            Device.LaunchUseCase("VariableSetupWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Trends Operation.
    /// </summary>
    class ViewTrendsOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewTrendsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the error branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Without a Device, logs and returns false.
            if (Device == null)
            {
                _Log.Error("ViewTrendsOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // TrendsWidgetSet opens as a WindowsForm popup; the result depends only on widget
            // reactivation.
            Device.LaunchUseCase("TrendsWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Communications Operation.
    /// </summary>
    class ViewCommunicationsOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewCommunicationsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the null-Device message.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Early false return when there is no Device to launch against.
            if (Device == null)
            {
                _Log.Error("ViewCommunicationsOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // HARTCommunicationsWidgetSet opens as a WindowsForm popup between widget deactivation
            // and reactivation.
            Device.LaunchUseCase("HARTCommunicationsWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }


    /// <summary>
    /// This class View Configure Burst Variables Operation.
    /// </summary>
    class ViewConfigureBurstVariablesOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewConfigureBurstVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for Execute's error path.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false before reading any burst items when Device is null.
            if (Device == null)
            {
                _Log.Error("ViewConfigureBurstVariablesOperation :: Execute : Device is Null");
                return false;
            }

            // The widget is deactivated before the burst items are read, so it stays inactive even
            // when no use case ends up being launched.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // This read needs _DeviceWidget to be a WidgetController so that
            // BindableItemCollection can be reached. The entries at BurstCommandIndex0 and
            // BurstControlIndex0 are taken as DataItem, and an entry of another type gives null.
            SOLRELIO.Data.DataItem bueseinStringOption1 = ((_DeviceWidget as WidgetController).BindableItemCollection)["BurstCommandIndex0"] as SOLRELIO.Data.DataItem;
            SOLRELIO.Data.DataItem whatIsBueseinCurrent1 = ((_DeviceWidget as WidgetController).BindableItemCollection)["BurstControlIndex0"] as SOLRELIO.Data.DataItem;
            // If either item or its UserValue is null, no use case is launched, yet the widget is
            // still reactivated and true can be returned.
            if (bueseinStringOption1 != null && whatIsBueseinCurrent1 != null && whatIsBueseinCurrent1.UserValue != null && bueseinStringOption1.UserValue != null)
            {
                // Both values are compared as strings. Control "1" with command "3" opens
                // BurstMessage2WidgetSet; any other pair, such as control "1" with command "2" or
                // control "0" with command "3", opens BurstMessage1WidgetSet.
                if (whatIsBueseinCurrent1.UserValue.ToString() == "1" && bueseinStringOption1.UserValue.ToString() == "3")
                    Device.LaunchUseCase("BurstMessage2WidgetSet", PopupType.WindowsForm);
                else
                    Device.LaunchUseCase("BurstMessage1WidgetSet", PopupType.WindowsForm);
            }
            // The result depends only on whether the widget could be reactivated, not on which
            // burst use case opened or whether one opened at all.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View External Device Polling Operation.
    /// </summary>
    class ViewExternalDevicePollingOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public ViewExternalDevicePollingOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger stored for the null-Device report.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // With no Device, returns false and leaves the widget untouched.
            if (Device == null)
            {
                _Log.Error("ViewExternalDevicePollingOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // The string reads ExternalDevicePoolingWidgetSet while the class name says Polling.
            // It is passed as written, so search for this string when tracing the launch.
            Device.LaunchUseCase("ExternalDevicePoolingWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// This class View Base Density Operation.
    /// </summary>
    class BaseDensityOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Class constructor
        /// </summary>   
        /// <param name="deviceDataConfiguration">ControllerWidget DeviceData Description</param>
        public BaseDensityOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Logger kept for the error branch.
            _Log = logger;
        }
        #endregion

        #region IOperation Members
        /// <summary>
        /// Runs the Launch Operation.
        /// </summary>
        public bool Execute()
        {
            // Returns false with a log entry tagged BaseDensityOperation when Device is null.
            if (Device == null)
            {
                _Log.Error("BaseDensityOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            // BaseDensityWidgetSet opens as a WindowsForm popup while the widget is deactivated.
            Device.LaunchUseCase("BaseDensityWidgetSet", PopupType.WindowsForm);
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                // True only after an existing widget is reactivated. A missing widget gives false
                // even though the use case ran.
                return true;
            }
            return false;
        }
        #endregion
    }
}
