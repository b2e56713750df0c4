/*
 * Switches the unit shown on three pre-warning text controls according to the PercentTarget enum
 * item. After a subscription, UpdateUnits checks the widget, its device and this mediator's
 * device, then looks up PreWarn4 to PreWarn6 and PercentTarget. If any of these is missing, it
 * logs an error and stops. Otherwise it passes each control to SetUnitDataItemForItem, which reads
 * PercentTarget again and picks the Percentage or BatchUnits unit item.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700BL
{
    public class UpdateUniPresetMediator: WidgetMediatorBase
    {
        public UpdateUniPresetMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
           
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            UpdateUnits(eventArgs);
        }
        private void UpdateUnits(SubscriptionEvent eventArgs)
        {

            if (_DeviceWidget == null || _DeviceWidget.Device == null || this.Device == null)
            {
                _Log.Error("UpdateUniPresetMediator :: UpdateUnits :verification value is Null");
                return;
            }

            EnumDataItem eData = _DeviceWidget.GetItem("PercentTarget") as EnumDataItem;
            IControl preWarningRange4 = _DeviceWidget.GetControl("PreWarn4");
            IControl preWarningRange5 = _DeviceWidget.GetControl("PreWarn5");
            IControl preWarningRange6 = _DeviceWidget.GetControl("PreWarn6");
            // One missing control or item stops the update for all three, so none is switched
            // while the others stay on the old unit.
            if (preWarningRange4 == null || preWarningRange5 == null || preWarningRange6 == null || eData == null)
            {
                _Log.Error("MAOutputMediators :: UpdateUnits :Control is Null");
                return;
            }
            SetUnitDataItemForItem(preWarningRange4);
            SetUnitDataItemForItem(preWarningRange5);
            SetUnitDataItemForItem(preWarningRange6);
        }
        /// <summary>
        /// Re-checks the widget and device state and reads PercentTarget afresh, so it does not
        /// rely on the checks in UpdateUnits; a control that is null or not a TextControl is left
        /// unchanged.
        /// </summary>
        private void SetUnitDataItemForItem(IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || this.Device == null)
            {
                _Log.Error("UpdateUniPresetMediator :: SetUnitDataItemForItem :verification value is Null");
                return;
            }
            EnumDataItem eData = _DeviceWidget.GetItem("PercentTarget") as EnumDataItem;
            if (eData == null || eData.Value == null)
            {
                _Log.Error("UpdateUnitMediator :: SetUnitDataItemForItem :percentTarget is Null");
                return;
            }
            if ((control != null) && ((control) is TextControl))
            {
                TextControl numericControl = (control) as TextControl;
                if ((numericControl != null))
                {
                    // The comparison uses the value's string form: a value whose ToString gives
                    // "0" selects Percentage, while "1" or any other text selects BatchUnits.
                    if (eData.Value.ToString()== "0")
                        numericControl.SetUnitDataItem("Percentage");
                    else
                        numericControl.SetUnitDataItem("BatchUnits");
                }
            }
        }
    }
}
