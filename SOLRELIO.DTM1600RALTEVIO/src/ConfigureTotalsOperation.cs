/*
 * Opens the totalizer configuration popup. The hosting widget is deactivated, the
 * ConfigurationTotalizerWidget use case is launched modeless through the device, and the widget is
 * activated again before the result is returned.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System.Windows;
using SOLRELIO.DTM;
using System.Windows.Interop;
using SOLRELIO.Data;


namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ConfigureTotalsOperation : OperationBase
    {

        public ConfigureTotalsOperation(UI.IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        public bool Execute()
        {
            if (Device == null)
            {
                _Log.Error("ConfigureTotalsOperation :: Execute : Device is Null");
                return false;

            }

            // We need to stop cyclic communication while launching popup screen.
            if ((null != _DeviceWidget) && (null != _DeviceWidget.Widget))
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }


            Device.LaunchUseCase("ConfigurationTotalizerWidget", PopupType.Modeless);

            // This uses the same two null checks that guard the deactivation, so DeactivateWidget
            // and ActivateWidget are called as a pair for the same widget.
            if ((null != _DeviceWidget) && (null != _DeviceWidget.Widget))
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            // Reached when no widget is attached; the popup has been launched regardless.
            return false;
        }
    }

}
