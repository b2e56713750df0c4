/*
 * Enables or disables the CurveNConcUnits_Str8 item according to the CurveNConcUnitsCode enum
 * item. The check runs once after subscription and again whenever a device value change names
 * CurveNConcUnitsCode. Both paths go through EnableDisableItems, which reads the current item from
 * the widget rather than from the event.
 */
namespace SOLRELIO.OrionSGMBL
{
    #region using

    using System;

    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Configuration;
    using SOLRELIO.Data;
    using SOLRELIO.Controls;
    using SOLRELIO.DeviceUI;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;


    #endregion



    internal class ConcentrationLabelMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ConcentrationLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Changes to any other item get only the base handling.
            if (eventArgs.Item.Name == "CurveNConcUnitsCode")
            {
                EnableDisableItems("CurveNConcUnitsCode");
            }
        }

        #region HouseKeeping Methods
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Applies the rule once after subscribing, so the item's state is set even if
            // CurveNConcUnitsCode never changes afterwards.
            EnableDisableItems("CurveNConcUnitsCode");
        }

        /// <summary>
        /// Leaves the target untouched when the widget is absent, or the named item is missing, is
        /// not an EnumDataItem, or has no value.
        /// </summary>
        private void EnableDisableItems(string name)
        {
            if (_DeviceWidget is null)
            {
                return;
            }
            DataItem compType = _DeviceWidget.GetItem(name);
            if (compType is EnumDataItem && (EnumDataItem)compType is not null && ((EnumDataItem)compType).Value is not null)
            {

                // The comparison is on text: only a value whose string form is exactly "105"
                // disables the string item, and any other value, such as 104, enables it.
                if (((EnumDataItem)compType).Value.ToString() == "105")
                {
                    _DeviceWidget.DisableItems("CurveNConcUnits_Str8");
                }
                else
                {
                    _DeviceWidget.EnableItems("CurveNConcUnits_Str8");
                }
            }
        }
        #endregion

    }
}
