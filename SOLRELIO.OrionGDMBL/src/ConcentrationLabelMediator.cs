/*
 * Enables the CurveNConcUnits_Str8 item unless the CurveNConcUnitsCode unit code reads "105", in
 * which case it disables it. The check runs once after subscription, so the first display is
 * right, and again on each device change of the unit code.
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
    internal class ConcentrationLabelMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ConcentrationLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "CurveNConcUnitsCode")
            {
                EnableDisableItems("CurveNConcUnitsCode");
            }
        }

        /// <summary>
        /// The item values are in place once subscription has finished. Running the check here sets
        /// the initial state before any change event arrives.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableItems("CurveNConcUnitsCode");
        }

        private void EnableDisableItems(string name)
        {
            if (_DeviceWidget == null)
                return;

            EnumDataItem dataItemConcentrationUnit = _DeviceWidget.GetItem(name) as EnumDataItem;

            if (dataItemConcentrationUnit != null && dataItemConcentrationUnit.Value != null)
            {
                // The value is compared in its string form. Any code other than "105" enables the
                // item, and a null value changes nothing.
                if (dataItemConcentrationUnit.Value.ToString() == "105")
                {
                    _DeviceWidget.DisableItems(new string[] { "CurveNConcUnits_Str8" });
                }
                else
                {
                    _DeviceWidget.EnableItems(new string[] { "CurveNConcUnits_Str8" });
                }
            }
        }
    }
}
