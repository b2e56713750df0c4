using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    ///   This class is for Showing MeterVerBasic when dynamic item is Meter Verify Basic=True.
    /// </summary>
    public class SMVBasicMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public SMVBasicMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///   Set the event to be true in the device when subscribing 
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            var meterVeriBasic = _DeviceWidget.GetItem("MeterVerifyBasic");
            if (meterVeriBasic != null)
            {
                var dataItem = meterVeriBasic;
                // Writing true as the device value makes the basic meter verification item show as
                // enabled. A widget without the item is skipped.
                var itemValue = new ItemValueResult {Name = "MeterVerifyBasic", Value = true};
                dataItem.SetDeviceValue(itemValue);
            }
            // Hot items are cleared after the write, so this value is not treated as a pending
            // user change.
            _DeviceWidget.ClearAllHotItems();
        }
    }
}
