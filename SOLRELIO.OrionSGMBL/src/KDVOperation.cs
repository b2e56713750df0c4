/*
 * Runs the "KDVMethod" use case in a modal popup. The calling device widget is deactivated
 * beforehand and reactivated after LaunchUseCase returns.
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
   internal class KDVOperation : OperationBase, IOperation
    {
        public KDVOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // A missing Device is logged and ends the call with false; no deactivation or launch
            // happens.
            if (Device == null)
            {
                _Log.Error("KDVOperation :: Execute : Device is Null");
                return false;
            }
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                   widget.DeactivateWidget();
                }
            }

          


            Device.LaunchUseCase("KDVMethod", PopupType.MODALPOPUP);

            // The second lookup of Widget decides the result: true only when a widget exists to be
            // reactivated.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // Returned after the launch when _DeviceWidget or its Widget is null.
            return false;
        }
        #endregion
    }
}
