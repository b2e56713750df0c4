/*
 * Picks and opens one of two burst-message dialogs for the device, based on the first burst slot's
 * control and command values in the widget's bindable items. Execute stops early without a device,
 * deactivates the widget while it reads those values and shows the dialog, then reactivates it.
 */
#region Namespaces

using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;

#endregion

namespace SOLRELIO.DTM5700BL 
{
    internal class ViewConfigureBurstVariablesOperation : DeviceUI.OperationBase
    {
        #region Public

        public ViewConfigureBurstVariablesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {
            // The logger is kept here as well as passed to the base, so Execute can report a
            // missing device.
            _Log = logger;
        }

        /// <summary>
        /// Launch burst config based on the type of burst variable to configure
        /// </summary>
        public bool Execute()        
        {
            if (null == base.Device)
            {
                _Log.Error("ViewConfigureBurstVariablesOperation :: Execute : Device is Null");
                return false;
            }

            //Deactivate Widget Before continuing
            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                // The widget is deactivated while the dialog is open and reactivated before
                // any return after this point.
                _DeviceWidget.Widget.DeactivateWidget();
            }

            DataItem DI_BurstCommandIndex0 = (((WidgetController)_DeviceWidget).BindableItemCollection["BurstCommandIndex0"] as DataItem);
            DataItem DI_BurstControl = (((WidgetController)_DeviceWidget).BindableItemCollection["BurstControlIndex0"] as DataItem);
            // A missing item or an unset control value ends the call with false before any dialog
            // opens.
            if (DI_BurstCommandIndex0 == null || DI_BurstControl == null || DI_BurstControl.UserValue == null)
            {
                if (null != _DeviceWidget && null != _DeviceWidget.Widget)
                {
                    _DeviceWidget.Widget.ActivateWidget();
                }
                return false;
            }

            // Values are compared as strings. Control "1" with command "3" opens the second set,
            // while control "1" with a null or "9" command opens the first.
            if (DI_BurstControl.UserValue.ToString() == "1" && DI_BurstCommandIndex0.UserValue != null && DI_BurstCommandIndex0.UserValue.ToString() == "3")
            {
                Device.LaunchUseCase("BurstMessage2WidgetSet",SOLRELIO.Common.PopupType.Dialog);
            }
            else
            {
                Device.LaunchUseCase("BurstMessage1WidgetSet",SOLRELIO.Common.PopupType.Dialog);
            }

          

            //Activate the Widget
            if (null != _DeviceWidget && null != _DeviceWidget.Widget)
            {
                _DeviceWidget.Widget.ActivateWidget();
                return true;
            }

            return false;

        }

        #endregion    
    }
}
