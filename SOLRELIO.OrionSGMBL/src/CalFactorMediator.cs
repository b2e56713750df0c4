/*
 * Keeps a viscosity calibration page in step with the device's viscosity range selection.
 * Initialization sets the bound selection item to 0. After that, each device value change shows
 * one of four range group boxes, the one whose number matches the selection index, and hides the
 * other three. When a pending write includes the selection index, the pre-write hook also writes
 * the same value straight to the device under a second variable name.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Controls;
using SOLRELIO.Client;

namespace SOLRELIO.OrionSGMBL
{
    class CalFactorMediator : WidgetMediatorBase
    {
        public CalFactorMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            // Setting 0 here makes grp1 the group that DeviceValueChanged shows until the
            // selection changes.
            DataItem item = this._DeviceWidget.GetOrCreateBindableDataItem("MBUS_ViscRangeSelIndex_Hart");
            if (item != null)
            {
                item.SetValue(0);
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            WidgetController controller = sender as WidgetController;
            // Nothing is done until the controller has bindable items, because the lookups below
            // index that collection by name.
            if (controller.BindableItemCollection.Count > 0)
            {
                IControl control = this._DeviceWidget.GetControl("MBUS_ViscRangeSelIndex_Hart");
                ItemCollection itemCollection = new ItemCollection();
                // If the item is missing or is not an EnumDataItem, rangeIndex is null and the
                // group visibility stays as it was.
                EnumDataItem rangeIndex = controller.BindableItemCollection["MBUS_ViscRangeSelIndex_Hart"] as EnumDataItem;
                GroupBoxLayout grp1 = this._DeviceWidget.GetControl("grpViscosityRange1") as GroupBoxLayout;
                GroupBoxLayout grp2 = this._DeviceWidget.GetControl("grpViscosityRange2") as GroupBoxLayout;
                GroupBoxLayout grp3 = this._DeviceWidget.GetControl("grpViscosityRange3") as GroupBoxLayout;
                GroupBoxLayout grp4 = this._DeviceWidget.GetControl("grpViscosityRange4") as GroupBoxLayout;

                if (rangeIndex != null)
                {
                    // An index outside 0 to 3 matches no case and leaves all four groups
                    // unchanged, while a negative value makes Convert.ToUInt32 throw an
                    // OverflowException. Example: index 2 hides grp1, grp2 and grp4 and shows
                    // grp3.
                    switch (Convert.ToUInt32(rangeIndex.Value))
                    {
                        case 0:
                            rangeIndex.Value = 0;
                            grp1.Visible = true;
                            grp2.Visible = false;
                            grp3.Visible = false;
                            grp4.Visible = false;
                            break;
                        case 1:
                            rangeIndex.Value = 1;
                            grp1.Visible = false;
                            grp2.Visible = true;
                            grp3.Visible = false;
                            grp4.Visible = false;
                            break;
                        case 2:
                            rangeIndex.Value = 2;
                            grp1.Visible = false;
                            grp2.Visible = false;
                            grp3.Visible = true;
                            grp4.Visible = false;
                            break;
                        case 3:
                            rangeIndex.Value = 3;
                            grp1.Visible = false;
                            grp2.Visible = false;
                            grp3.Visible = false;
                            grp4.Visible = true;
                            break;
                    }
                }
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // Only writes that carry the selection index trigger the extra write. All other writes
            // get just the base handling.
            if (eventArgs.ItemValueCollection.Contains("MBUS_ViscRangeSelIndex_Hart"))
            {
                ItemValueCollection Items = new ItemValueCollection();
                // The new selection value is copied unchanged under MBUS_ViscRangeSwitchIndex, so
                // the device receives the same index on both variables.
                Items.Add(new ItemValue("MBUS_ViscRangeSwitchIndex", eventArgs.ItemValueCollection["MBUS_ViscRangeSelIndex_Hart"].Value));
                DiagnosticInfoCollection diagnosticInfo;
                ItemResultCollection results;
                // This write runs synchronously inside the hook. The returned results and
                // diagnostics are not inspected, and nothing here cancels the main write if this
                // one fails.
                this.Device.Write(new OperationContext(), Items, out results, out diagnosticInfo);
            }
        }
    }
}
