/*
 * Closes the device widget when the operation runs, reporting success whether or not a widget was
 * attached.
 */
using System.Xml.Serialization;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.UI;
using NLog;


namespace SOLRELIO.DeviceUI.Operations
{
    public class CloseOperation : OperationBase
    {
        public CloseOperation(IWidgetController DeviceDataConfiguration, Logger logger)
            : base(DeviceDataConfiguration, logger)
        {
        }

        #region IOperation Members

        public bool Execute()
        {
            if (_DeviceWidget.Widget != null)
            {
                _DeviceWidget.Widget.OnRequestCloseDeviceWidget();
            }
            // True is returned even when Widget is null, so a missing widget is not reported as a
            // failure.
            return true;
        }

        #endregion
    }
}
