/*
 * Closes and then disposes the popup window that the widget controller holds under the key
 * "myWindow". Execute returns true in every case.
 */
using System.Windows;
using System.Windows.Threading;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.DTM;

namespace SOLRELIO.OrionSGMBL
{
    internal class CancelOperation : OperationBase, IOperation
    {
        public CancelOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        public bool Execute()
        {
            if (_DeviceWidget != null)
            {
                // GetObject returns a plain object, so the as-cast to DTMPopupWindow screens out
                // both a missing entry and one of another type; either way there is nothing to
                // close.
                var widObj = this._DeviceWidget.GetObject("myWindow");
                if (widObj!=null)
                {
                    var popWindow = widObj as DTMPopupWindow;
                    if (popWindow != null)
                    {
                        popWindow.Close();
                        popWindow.Dispose();
                        popWindow = null;
                       

                    }
                }
            }

         return true;
        }
        #endregion
    }
}
