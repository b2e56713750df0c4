/*
 * Shows or hides the stage 4 to 6 layouts of a device widget each time a device value changes,
 * choosing from the NoOfBatchStages and PercentTarget items. The base class delivers the change to
 * DeviceValueChanged. That method reads both items from _DeviceWidget and then sets all six
 * layouts, so the result depends only on the two current values and not on which item changed.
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
    /// <summary>
    /// Does the same as the stages 1 to 3 mediator, but for the layouts of stages 4 to 6.
    /// </summary>
    public class BatcherPercent46EnableDisable : DepPackageMethods.WidgetMediatorBase
    {
        public BatcherPercent46EnableDisable(string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, Utilities.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // Kept for the error lines DeviceValueChanged writes when the widget or its items are
            // missing.
            _Log = logger;
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs first, before the widget is checked and before any layout is
            // changed.
            base.DeviceValueChanged(sender, eventArgs);

            // Logs and returns when the widget or its device is null.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("BatcherPercent13EnableDisable :: DeviceValueChanged : _DeviceWidget is Null");
                return;
            }

            // The as casts give null when an item is missing or is no EnumDataItem, and the check
            // below catches both cases.
            var noOfBatchStages = _DeviceWidget.GetItem("NoOfBatchStages") as DL.EnumDataItem;
            var percentTarget = _DeviceWidget.GetItem("PercentTarget") as DL.EnumDataItem;

            // On any missing item or value the layouts are left as they were.
            if (noOfBatchStages == null || percentTarget == null || noOfBatchStages.Value == null || percentTarget.Value == null)
            {
                _Log.Error("BatcherPercent46EnableDisable :: DeviceValueChanged : Verification value is null.");
                return;
            }

            // Only a stage count of "2" shows any layout. PercentTarget "0" picks the percent
            // variants.
            if (noOfBatchStages.Value.ToString() == "2")
            {
                // Values are compared as text. NoOfBatchStages 2 with PercentTarget 0 shows
                // LayoutPercent4 to 6, and with PercentTarget 1 it shows LayoutNoPercent4 to 6.
                if (percentTarget.Value.ToString() == "0")
                {
                    // Each stage hides one variant and shows the other, so exactly one of each
                    // pair is visible.
                    _DeviceWidget.HideLayout("LayoutNoPercent4");
                    _DeviceWidget.ShowLayout("LayoutPercent4");
                    _DeviceWidget.HideLayout("LayoutNoPercent5");
                    _DeviceWidget.ShowLayout("LayoutPercent5");
                    _DeviceWidget.HideLayout("LayoutNoPercent6");
                    _DeviceWidget.ShowLayout("LayoutPercent6");

                }
                else
                {
                    _DeviceWidget.HideLayout("LayoutPercent4");
                    _DeviceWidget.ShowLayout("LayoutNoPercent4");
                    _DeviceWidget.HideLayout("LayoutPercent5");
                    _DeviceWidget.ShowLayout("LayoutNoPercent5");
                    _DeviceWidget.HideLayout("LayoutPercent6");
                    _DeviceWidget.ShowLayout("LayoutNoPercent6");

                }
            }
            else
            {
                // Hides both variants for stages 4 to 6 when batching is not two-stage.
                _DeviceWidget.HideLayout("LayoutPercent4");
                _DeviceWidget.HideLayout("LayoutNoPercent4");
                _DeviceWidget.HideLayout("LayoutPercent5");
                _DeviceWidget.HideLayout("LayoutNoPercent5");
                _DeviceWidget.HideLayout("LayoutPercent6");
                _DeviceWidget.HideLayout("LayoutNoPercent6");

            }
        }
    }
}
