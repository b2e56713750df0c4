/*
 * Launches the "BatcherWidgetSet" use case as content, deactivating the host widget before the
 * launch and activating it again afterwards.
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
    class BatcherOperation : OperationBase, IOperation, IDisposable
    {
        public BatcherOperation(IWidgetController deviceDataConfiguration, ILogger logger)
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
                _Log.Error("BatcherOperation :: Execute : Device is Null");
                return false;
            }

            if (_DeviceWidget != null && _DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.DeactivateWidget();
            }

            Device.LaunchUseCase("BatcherWidgetSet", PopupType.Content);
            // Checked again after the launch: the use case has already been started, so a false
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
