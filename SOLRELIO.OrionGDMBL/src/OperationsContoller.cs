/*
 * Opens a device popup for one measured quantity: a class per quantity, each passing its own
 * use-case name to Device.LaunchUseCase with PopupType.OrionCommon. Every Execute follows the same
 * sequence: stop if there is no Device, deactivate the current widget if there is one, launch the
 * popup, then reactivate the widget. Device, _DeviceWidget and _Log come from OperationBase and
 * are shared by all seven operations. The bool result reports whether a widget was reactivated,
 * not only whether the popup was launched.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows.Threading;
using System.Windows;

namespace SOLRELIO.OrionGDMBL
{
    /// <summary>
    /// Operation to display Density widget screen popup
    /// </summary>
    internal class ViewDensityOperation : OperationBase
    {

        #region Constructor
        /// <summary>
        /// Passes the widget controller and logger to OperationBase, which supplies the Device and
        /// _DeviceWidget that Execute reads.
        /// </summary>
        public ViewDensityOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // Keeps the logger in _Log, the field the null-Device branch of Execute writes to.
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Returns false without launching anything when Device is null; otherwise launches the
        /// density popup and returns true only if a widget could be reactivated afterwards.
        /// </summary>
        public bool Execute()
        {
            // Without a Device there is nothing to launch the use case on, so this check must come
            // before any widget handling.
            if (Device == null)
            {
                _Log.Error("ViewDensityOperation :: Execute : Device is Null");
                return false;
            }

            // Both _DeviceWidget and its Widget may be null, so deactivation is skipped when
            // either is missing and the launch still goes ahead.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The use-case name selects which popup opens; each operation differs from the others
            // only in this string and in its log text.
            Device.LaunchUseCase("DensityWidgetSet", PopupType.OrionCommon);

            // Both references are read again after the launch instead of reusing the earlier
            // check, so the reactivation step sees their current values.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached when Device exists but there is no widget. For example, with Device set and
            // _DeviceWidget null, the popup is still launched, yet Execute returns false.
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Operation to display Temperature widget screen popup
    /// </summary>
    internal class ViewTemperatureOperation : OperationBase
    {
        #region Constructor
        public ViewTemperatureOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Uses the same deactivate, launch, reactivate sequence as the density operation, but
        /// opens the temperature popup.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewTemperatureOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // Only the use-case name differs from the other operations; the popup type stays
            // OrionCommon.
            Device.LaunchUseCase("TemperatureWidgetSet", PopupType.OrionCommon);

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
    /// Operation to display Sensor Time Period widget screen popup
    /// </summary>
    internal class ViewSensorTimePeriodOperation : OperationBase
    {

        #region Constructor
        public ViewSensorTimePeriodOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Opens the sensor time period popup. It returns false for a missing Device and also when
        /// the widget is missing.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewSensorTimePeriodOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The name must match a use case the Device knows, because this code passes it through
            // unchanged.
            Device.LaunchUseCase("SensorTimePeriodWidgetSet", PopupType.OrionCommon);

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
    /// Operation to display Input Voltage widget screen popup
    /// </summary>
    internal class ViewInputVoltageOperation : OperationBase
    {
        #region Constructor
        public ViewInputVoltageOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Opens the input voltage popup, pausing the current widget around the launch.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewInputVoltageOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The widget is deactivated before this call and reactivated only after it returns.
            Device.LaunchUseCase("InputVoltageWidgetSet", PopupType.OrionCommon);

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
    /// Operation to display Board Temperature widget screen popup
    /// </summary>
    internal class ViewBoardTemperatureOperation : OperationBase
    {

        #region Constructor
        public ViewBoardTemperatureOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Opens the board temperature popup. A true result means both the launch and the widget
        /// reactivation took place.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewBoardTemperatureOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // This popup is distinct from the temperature popup because it passes its own use-case
            // name.
            Device.LaunchUseCase("BoardTemperatureWidgetSet", PopupType.OrionCommon);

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
    /// Operation to display Pickoff Amplitude widget screen popup
    /// </summary>
    internal class ViewPickoffAmplitudeOperation : OperationBase
    {
        #region Constructor
        public ViewPickoffAmplitudeOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Opens the pickoff amplitude popup using the same guard and widget handling as the other
        /// operations.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewPickoffAmplitudeOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // The use-case name is spelled "PickOffAmp…", not the full class name, so any rename
            // has to keep this string in step with the device's use-case name.
            Device.LaunchUseCase("PickOffAmpWidgetSet", PopupType.OrionCommon);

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
    /// Operation to display Drive Gain widget screen popup
    /// </summary>
    internal class ViewDriveGainOperation : OperationBase
    {
        #region Constructor
        public ViewDriveGainOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }
        #endregion

        #region Execute
        /// <summary>
        /// Opens the drive gain popup. If Device is null it logs an error and leaves the widget
        /// untouched.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ViewDriveGainOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            // Launches with the shared OrionCommon popup type used by every operation here.
            Device.LaunchUseCase("DriveGainWidgetSet", PopupType.OrionCommon);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // As in the other operations, false here means the popup may still have opened, but no
            // widget was reactivated.
            return false;
        }
        #endregion
    }

}
