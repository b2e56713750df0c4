/*
 * After a subscription completes, sets the unit data item of three pre-warning text controls
 * according to PercentTarget. AfterSubscribe passes control to UpdateUnits. UpdateUnits checks the
 * device widget, its device, the mediator's Device, the PercentTarget enum item and the three
 * controls, then calls SetUnitDataItemForItem once for each control. That method checks the widget
 * and PercentTarget again, then gives a TextControl the "Percentage" unit item when PercentTarget
 * is "0" and "BatchUnits" otherwise. Controls that are not TextControls are left as they are.
 */
using Utilities= SOLRELIO.Util;
using DepCommon = SOLRELIO.Common;
using DepControls = SOLRELIO.Controls;
using DerivedVariablesFeature = SOLRELIO.Feature;
using DL = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using DepPackageMethods = SOLRELIO.DeviceUI.Mediators;
using PercentTargetEnableDisable = SOLRELIO.Feature;

using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Feature;

using TextControl = SOLRELIO.Controls.TextControl;

namespace SOLRELIO.DTM5700BL
{
    public class UpdateUnitMediator : DepPackageMethods.WidgetMediatorBase
    {
        public UpdateUnitMediator(string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, Utilities.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            UpdateUnits(eventArgs);
        }

        private void UpdateUnits(SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("UpdateUnitMediator :: UpdateUnits :verification value is Null");
                return;
            }

            // The "as" cast gives null when PercentTarget is missing or not an EnumDataItem;
            // either case stops here with the check below.
            var percentTarget = _DeviceWidget.GetItem("PercentTarget") as DL.EnumDataItem;

            UI.IControl preWarningRange1 = _DeviceWidget.GetControl("PreWarn1");
            UI.IControl preWarningRange2 = _DeviceWidget.GetControl("PreWarn2");
            UI.IControl preWarningRange3 = _DeviceWidget.GetControl("PreWarn3");            

            // The item's value is not checked here; a null value gets through and is caught in
            // SetUnitDataItemForItem, which logs once for each of the three controls.
            if (preWarningRange1 == null || preWarningRange2 == null || preWarningRange3 == null || percentTarget == null)
            {
                _Log.Error("UpdateUnitMediator :: UpdateUnits :Control is Null");
                return;
            }

            SetUnitDataItemForItem(preWarningRange1);
            SetUnitDataItemForItem(preWarningRange2);
            SetUnitDataItemForItem(preWarningRange3);
        }

        private void SetUnitDataItemForItem(UI.IControl control)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("UpdateUnitMediator :: SetUnitDataItemForItem :verification value is Null");
                return;
            }

            // The item is fetched again on each call, so all three controls use the same current
            // PercentTarget value.
            var percentTarget = _DeviceWidget.GetItem("PercentTarget") as DL.EnumDataItem;
            if (percentTarget == null || percentTarget.Value == null)
            {
                _Log.Error("UpdateUnitMediator :: SetUnitDataItemForItem :percentTarget is Null");
                return;
            }

           
            if (control != null && control is SOLRELIO.Controls.TextControl)
            {
                    DepControls.TextControl textControl = control as TextControl;

                    if (textControl != null)
                    {
                        // Example: PercentTarget 0 gives "Percentage"; 1 or any other non-null
                        // value gives "BatchUnits".
                        if (percentTarget.Value.ToString() == "0")
                        {
                           textControl.SetUnitDataItem("Percentage");
                        }
                        else
                        {
                            textControl.SetUnitDataItem("BatchUnits");
                        }
                    }
                }
           
        }
    }
}
