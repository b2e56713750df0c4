/*
 * After subscription, disables the LoadMatrixFilefromInternalMemory control when the widget's
 * byWriteProtectCode item reads "1", and enables it for any other value. The decision uses the
 * item value the widget already holds and does not read the device.
 */
using NLog;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO
{
    class DisableCMLoadInSecureModeMediator : WidgetMediatorBase
    {
        public DisableCMLoadInSecureModeMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Without a widget, an error is logged and the control keeps its current state.
            if (_DeviceWidget == null)
            {
                _Log.Error("DisableCMLoadInSecureModeMediator :: DeviceValueChanged : DeviceWidget is Null");
                return;
            }

            DataItem writeProtectDataItem = _DeviceWidget.GetItem("byWriteProtectCode");
            // A missing item or null value logs an error and leaves the control unchanged.
            if (writeProtectDataItem == null || writeProtectDataItem.Value == null)
            {
                _Log.Error("DisableCMLoadInSecureModeMediator :: DeviceValueChanged : writeProtect or writeProtect value is Null");
                return;
            }
            // The value is compared as text, so only "1" disables; for example, 0 or 2 enables the
            // control.
            if (writeProtectDataItem.Value.ToString() == "1")
            {
                EnableOrDisableControl(false);              
            }
            else
            {
                EnableOrDisableControl(true);
            }
        }

        private void EnableOrDisableControl(bool value)
        {            
            IControl loadFromMemoryControl = _DeviceWidget.GetControl("LoadMatrixFilefromInternalMemory");

            // A missing control is logged and skipped, so a layout without it causes no failure.
            if (loadFromMemoryControl == null)
            {
                _Log.Error("DisableCMLoadInSecureModeMediator :: EnableOrDisableControl : Verification value is NULL");
                return;
            }

            loadFromMemoryControl.Enabled = value;           
        }
    }
}
