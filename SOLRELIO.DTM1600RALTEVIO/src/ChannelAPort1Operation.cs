/*
 * Opens the ChannelAPort1Widgetset use case as a popup on the device, with the owning widget
 * switched off before the launch and switched back on after it.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// ChannelAPort1 operation class for Device operations
    /// </summary>
    internal class ChannelAPort1Operation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the ChannelAPort1Operation class.
        /// </summary>
        public ChannelAPort1Operation(IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Returns true only when a widget was present to reactivate; a missing device returns
        /// false before anything is launched.
        /// </summary>
        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ChannelAPort1Operation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }
            Device.LaunchUseCase("ChannelAPort1Widgetset", Common.PopupType.Popup);

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }
            // The launch has happened but no widget exists, so the call still reports false.
            return false;            
        }
    }
}
