/*
 * Enables the DEN_PressureOffset and PressureMeasurementType items unless
 * EnableCoriolisPressureComp reads "2", which disables them. The check runs only when the device
 * reports a change to that setting, not on subscription or user edits.
 */
using System.Windows.Threading;
using SOLRELIO.DeviceUI;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.OrionGDMBL
{
    internal class ConfigureExternalInputMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ConfigureExternalInputMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "EnableCoriolisPressureComp")
            {
                EnableDisableItems("EnableCoriolisPressureComp");
            }
        }

        private void EnableDisableItems(string name)
        {
            if (_DeviceWidget == null)
                return;

            EnumDataItem EnableCoriolisPressComp = _DeviceWidget.GetItem(name) as EnumDataItem;

            if (EnableCoriolisPressComp != null && EnableCoriolisPressComp.Value != null)
            {
                // The value is compared as a string. Any value other than "2" enables both items,
                // and a missing item or null value leaves them as they are.
                if (EnableCoriolisPressComp.Value.ToString() == "2")
                {
                    _DeviceWidget.DisableItems(new string[] {"DEN_PressureOffset", "PressureMeasurementType" });                                     
                }
                else
                {
                    _DeviceWidget.EnableItems(new string[] { "DEN_PressureOffset", "PressureMeasurementType" });
                }
            }
        }
    }
}
