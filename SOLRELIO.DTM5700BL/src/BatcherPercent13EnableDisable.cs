/*
 * Shows one layout from each of three Percent/NoPercent pairs, or hides all six, whenever a device
 * value changes. After the base handler runs, it needs the device widget, its device, and both
 * NoOfBatchStages and PercentTarget as enum items with values. With two batch stages, a
 * PercentTarget of "0" shows the three Percent layouts, and any other target shows the three
 * NoPercent layouts. Any stage count other than two hides every layout.
 */
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Feature;

using Utilities= SOLRELIO.Util;
using DepCommon = SOLRELIO.Common;
using DepControls = SOLRELIO.Controls;
using DerivedVariablesFeature = SOLRELIO.Feature;
using DL = SOLRELIO.Data;
using UI = SOLRELIO.UI;
using DepPackageMethods = SOLRELIO.DeviceUI.Mediators;


namespace SOLRELIO.DTM5700BL
{
    public class BatcherPercent13EnableDisable : DepPackageMethods.WidgetMediatorBase
    {
        public BatcherPercent13EnableDisable(string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, Utilities.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The error is logged and the method returns when there is no device widget or device.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("BatcherPercent13EnableDisable :: DeviceValueChanged : _DeviceWidget is Null");
                return;
            }

            // The "as" cast yields null when an item exists but is not an EnumDataItem; the check
            // below treats that the same as a missing item.
            var noOfBatchStages = _DeviceWidget.GetItem("NoOfBatchStages") as DL.EnumDataItem;
            var percentTarget = _DeviceWidget.GetItem("PercentTarget") as DL.EnumDataItem;

            if (noOfBatchStages == null || percentTarget == null || noOfBatchStages.Value == null || percentTarget.Value == null)
            {
                _Log.Error("BatcherPercent13EnableDisable :: DeviceValueChanged : Verification value is null.");
                return;
            }

            // Both values are compared by their string forms. Example: a stage count of 3 takes
            // the else branch and hides all six layouts.
            if (noOfBatchStages.Value.ToString() == "2")
            {
                if (percentTarget.Value.ToString() == "0")
                {
                    // Within each pair, one layout is hidden and its partner shown, so exactly one
                    // of each pair stays visible.
                    _DeviceWidget.HideLayout("LayoutNoPercent");
                    _DeviceWidget.ShowLayout("LayoutPercent");
                    _DeviceWidget.HideLayout("LayoutNoPercent2");
                    _DeviceWidget.ShowLayout("LayoutPercent2");
                    _DeviceWidget.HideLayout("LayoutNoPercent3");
                    _DeviceWidget.ShowLayout("LayoutPercent3");
                }
                else
                {
                    _DeviceWidget.HideLayout("LayoutPercent");
                    _DeviceWidget.ShowLayout("LayoutNoPercent");
                    _DeviceWidget.HideLayout("LayoutPercent2");
                    _DeviceWidget.ShowLayout("LayoutNoPercent2");
                    _DeviceWidget.HideLayout("LayoutPercent3");
                    _DeviceWidget.ShowLayout("LayoutNoPercent3");
                }
            }
            else
            {
                _DeviceWidget.HideLayout("LayoutPercent");
                _DeviceWidget.HideLayout("LayoutNoPercent");
                _DeviceWidget.HideLayout("LayoutPercent2");
                _DeviceWidget.HideLayout("LayoutNoPercent2");
                _DeviceWidget.HideLayout("LayoutPercent3");
                _DeviceWidget.HideLayout("LayoutNoPercent3");
            }
        }
    }
}
