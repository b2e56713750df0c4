/*
 * Chooses one of two burst-message widget sets from the current values of two bound data items.
 * The chosen set is launched as a tabular popup while the calling device widget is deactivated,
 * and the widget is reactivated afterwards.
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
   internal class ViewConfigureBurstVariablesOperation : OperationBase, IOperation
    {
        public ViewConfigureBurstVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        #region IOperation implementation...

        
        public bool Execute()
        {
            // A null Device is logged and returns false before either data item is read.
            if (Device == null)
            {
                _Log.Error("ViewConfigureBurstVariablesOperation :: Execute : Device is Null");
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

            // Both items come from the controller's BindableItemCollection under fixed keys; an
            // entry that is not a DataItem becomes null through the as-cast and is then treated
            // like a missing item.
            var bItemcommand = (this._DeviceWidget as WidgetController).BindableItemCollection["BurstCommandIndex0"] as DataItem;
            var bItemcontrol = (this._DeviceWidget as WidgetController).BindableItemCollection["BurstControlIndex0"] as DataItem;

            // If either item or its UserValue is null, no use case is launched at all, yet the
            // widget is still reactivated and true can be returned.
            if (bItemcontrol != null && bItemcontrol.UserValue != null && bItemcommand != null && bItemcommand.UserValue != null)
            {
                // Values are compared by their exact string form. For example, control "1" with
                // command "3" opens BurstMessage2WidgetSet, while control "1" with command "9", or
                // control "0" with command "3", opens BurstMessage1WidgetSet.
                if (bItemcontrol.UserValue.ToString() == "1" && bItemcommand.UserValue.ToString() == "3")
                {

                    Device.LaunchUseCase("BurstMessage2WidgetSet", PopupType.TABULARPOPUP);

                }
                else
                {

                    Device.LaunchUseCase("BurstMessage1WidgetSet", PopupType.TABULARPOPUP);
                }
            }
          

            // The widget is read again after the branch, so its presence alone decides between
            // true and false.
            if (_DeviceWidget != null)
            {
                var widget = _DeviceWidget.Widget;
                if (widget != null)
                {
                  
                    widget.ActivateWidget();
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
