/*
 * Launches the "StartMeterVerificationMethod" use case as a popup, deactivating the host widget
 * before the launch and activating it again afterwards.
 */
using System;
using System.Windows;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI;
using SOLRELIO.Common;
using SOLRELIO.DTM;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Configuration;

namespace SOLRELIO.DTM5700BL
{
    class StartOperation : OperationBase, IOperation, IDisposable
    {
        public StartOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
        }

        /// <summary>
        /// Returns false and logs an error when Device is null, before the widget is touched.
        /// </summary>
        public bool Execute()
        {
            if (null == Device)
            {
                _Log.Error("SetupOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("StartMeterVerificationMethod", PopupType.Popup);
            // Checked again after the launch: the popup has already been started, so a false
            // result here does not mean nothing was launched.
            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;
        }
    }
}
