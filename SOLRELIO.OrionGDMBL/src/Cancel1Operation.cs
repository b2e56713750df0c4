/*
 * Asks the current device widget to close through OnRequestCloseDeviceWidget. Returns true when a
 * widget was there to ask and false when Widget is null.
 */
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionGDMBL
{
    class Cancel1Operation :OperationBase, IOperation
    {

        public Cancel1Operation(IWidgetController deviceDataConfiguration, ILogger logger) 
            :base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            if (null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.OnRequestCloseDeviceWidget();
                return true;
            }
            return false;
          }
    }
}
