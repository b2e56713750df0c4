/*
 * Brings up the "ExternalInputsWidgetSet" widget set as a tabular popup. The calling device widget
 * is deactivated first and reactivated after LaunchUseCase returns.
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
   internal class ViewExternalInputsOperation : OperationBase, IOperation
    {
        public ViewExternalInputsOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // If Device is null, the error is logged and false returned before any widget call.
            if (Device == null)
            {
                _Log.Error("ViewExternalInputsOperation :: Execute : Device is Null");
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

          

            Device.LaunchUseCase("ExternalInputsWidgetSet", PopupType.TABULARPOPUP);

            // The widget is fetched anew after the launch; a non-null widget is reactivated and
            // gives true.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            // The use case has already been launched when this false is returned for a missing
            // widget.
            return false;
        }
        #endregion
    }
}
