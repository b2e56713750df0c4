/*
 * Asks the current device widget to close itself through OnRequestCloseDeviceWidget.
 */
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionSGMBL
{
    internal class Cancel1Operation : OperationBase, IOperation
    {
        public Cancel1Operation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        public bool Execute()
        {
            // Both _DeviceWidget and its Widget must be non-null for the close request to be sent.
            // Device is not checked, and true comes back whether or not the request went out.
            if (_DeviceWidget != null)
            {

                if (_DeviceWidget.Widget != null)
                {
                    _DeviceWidget.Widget.OnRequestCloseDeviceWidget();
                }
            }

         return true;
        }
        #endregion
    }
}
