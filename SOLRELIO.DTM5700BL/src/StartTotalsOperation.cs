using System;
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class StartTotalsOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public StartTotalsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml StartTotalsOperation contains the logic to execute what is to be performed when user performs StartTotalsOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            bool result = false;
            // The resource provider supplies the dialog texts, so a missing one fails the same way
            // as a missing device, under the same log message.
            if (Device == null || null == _DeviceWidget || null == _DeviceWidget.ResourceProvider)
            {
                _Log.Error("StartTotalsOperation :: Execute : Device is Null");
                return false;
            }
            // Nothing is written until the user confirms. Button2, the second of the OK/Cancel
            // pair, is passed as the preselected default.
            var view = Device.ShowUserDialog(_DeviceWidget.ResourceProvider.GetString("res_StartAllTotalizer"), _DeviceWidget.ResourceProvider.GetString("StartAllTotals"),  SOLRELIOMessageBoxButtons.OKCancel, MessageBoxImage.Asterisk, SOLRELIOMessageBoxDefaultButton.Button2, true);
            // Brings the parent window back to the front after the dialog closes, whether the user
            // confirmed or cancelled.
            if (_DeviceWidget.ParentWindow != null)
            {
                IntPtr windowHandle = DTMPopupWindow.GetWindowHandle(_DeviceWidget.ParentWindow);
                DTMPopupWindow.SetForegroundWindow(windowHandle);
            }
            // Any answer other than OK returns false and writes nothing.
            if (view == SOLRELIOMessageBoxResults.OK)
            {
                ItemValueCollection requestObjects = new ItemValueCollection();
                requestObjects.Add(new ItemValue("StartTotalization", true));

                // Success requires a write status code that is not an error.
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                result = !StatusCode.IsError(Device.Write(new OperationContext() { Priority = OperationPriority.High }, requestObjects, out results, out diagnostics));
            }
            return result;
        }
    }
}
