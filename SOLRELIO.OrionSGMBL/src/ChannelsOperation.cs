/*
 * Runs the "ChannelsMethod" use case as a modal popup, with the calling device widget deactivated
 * around the LaunchUseCase call and reactivated afterwards.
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
   internal class ChannelsOperation : OperationBase, IOperation
    {
        public ChannelsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // A null Device is logged and yields false; the widget is then neither deactivated nor
            // reactivated.
            if (Device == null)
            {
                _Log.Error("ChannelsOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("ChannelsMethod", PopupType.MODALPOPUP);

            // The widget is looked up again after the launch, and true comes back only if one is
            // present to reactivate.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // false here can also mean the use case ran but no widget remained to reactivate.
            return false;
        }
        #endregion
    }
}
