/*
 * Asks the operation's widget to close itself when there is one; Execute returns true whether or
 * not a widget was there.
 */
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
namespace SOLRELIO.DeviceUI.Operations
{
    public class CloseOperation : OperationBase, IOperation, System.IDisposable
    {
        public CloseOperation(IWidgetController DeviceDataConfiguration, ILogger logger)
            : base(DeviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// _DeviceWidget must be set; only its Widget may be null.
        /// </summary>
        public bool Execute()
        {
            if (_DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.OnRequestCloseDeviceWidget();
            }
            return true;
        }
    }
}
