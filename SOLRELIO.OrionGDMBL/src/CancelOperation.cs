/*
 * Closes and then disposes the popup window that the device widget holds under the key "myWindow",
 * and always reports true. Because the lookup uses an 'as' cast, a DTMPopupWindow has to be stored
 * under that key before Execute runs.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.DTM;


namespace SOLRELIO.OrionGDMBL
{
    class CancelOperation: OperationBase, IOperation
    {
        public CancelOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            :base(deviceDataConfiguration, logger)
        {
            _Log = logger;
        }

        public bool Execute()
        {
            DTMPopupWindow childwindow = _DeviceWidget.GetObject("myWindow") as DTMPopupWindow;
            childwindow.Close();
            childwindow.Dispose();
            return true;
        }
    }
}
