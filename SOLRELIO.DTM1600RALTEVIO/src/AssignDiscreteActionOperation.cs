/*
 * Launches the device's AssignDiscreteActionMethodset use case as a popup. The owning widget, if
 * one exists, is deactivated for the duration of the launch call and activated again once the call
 * returns.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// AssignDiscreteAction operation class for Device operations
    /// </summary>
    internal class AssignDiscreteActionOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the AssignDiscreteActionOperation class.
        /// </summary>
        public AssignDiscreteActionOperation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("AssignDiscreteActionOperation : Device is Null");
                // With no device, nothing is launched and the widget keeps its current state.
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("AssignDiscreteActionMethodset", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The use case has still been launched here; false only reports that there was no
            // widget to reactivate.
            return false;

        }
    }
}
