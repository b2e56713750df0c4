using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    ///   This class sets the PWLLicensed item to true when subscribing.
    /// </summary>
    public class PWLEnabledMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public PWLEnabledMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///   This function is overriden in mediator and sets devuce value for PwlLicensed entity as true.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            var pWLLicensed = _DeviceWidget.GetItem("PWLLicensed");
            if (pWLLicensed != null)
            {
                var dataItem = pWLLicensed;
                var itemValue = new ItemValueResult() { Name = "T_MeterVerifyBasic", Value = true }; ;
                // The value true is written as a device value, and hot items are cleared
                // afterwards so it is not seen as a pending user change.
                dataItem.SetDeviceValue(itemValue);
            }
            _DeviceWidget.ClearAllHotItems();
        }
    }
}
