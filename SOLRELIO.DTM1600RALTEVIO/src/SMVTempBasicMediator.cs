using System.Linq;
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
    public class SMVTempBasicMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public SMVTempBasicMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        ///   This is public function is used for overriding from base class.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            var meterVeriBasic = _DeviceWidget.GetItem("T_MeterVerifyBasic");
            if (meterVeriBasic != null)
            {
                var dataItem = meterVeriBasic;
                // The device value true marks the item as enabled. A widget without the item is
                // skipped.
                var itemValue = new ItemValueResult() { Name = "T_MeterVerifyBasic", Value = true }; ;
                dataItem.SetDeviceValue(itemValue);
            }
            // Clearing hot items keeps this written value from counting as a user edit.
            _DeviceWidget.ClearAllHotItems();
        }
    }
}
