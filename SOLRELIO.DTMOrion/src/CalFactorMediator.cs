/*
 * Drives a calibration-factor widget that shows one of four viscosity range group boxes at a time,
 * chosen by the enumerated item MBUS_ViscRangeSelIndex_Hart. Initialize resets that index to 0.
 * Each device value change reads the index and makes the matching group the only visible one.
 * Before items are written, a changed index is also sent to the device under the name
 * MBUS_ViscRangeSwitchIndex. The selector item is created in Initialize, which is how the other
 * two methods find it in the bindable item collection.
 */
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using System;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    ///  Mediator for Cal Factor 
    /// </summary>
    internal class CalFactorMediator : WidgetMediatorBase
    {
        public CalFactorMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        #region Method
        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            // GetOrCreate puts the selector into the bindable items, so the lookup by name in
            // DeviceValueChanged can find it. Starting at 0 makes range 1 the group selected
            // first.
            var item = _DeviceWidget.GetOrCreateBindableDataItem("MBUS_ViscRangeSelIndex_Hart");
            if (item is not null)
            {
                item.SetValue(0);
            }
        }

        /// <inheritdoc/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            var widget = sender as WidgetController;
            // Nothing is done until the widget has bindable items. If the selector is absent or
            // not an EnumDataItem, the cast yields null and the switch is skipped.
            if (widget.BindableItemCollection.Count > 0)
            {
                var switchIndexDataItem = widget.BindableItemCollection["MBUS_ViscRangeSelIndex_Hart"] as EnumDataItem;
                var viscosityRange1Grp = this._DeviceWidget.GetControl("grpViscosityRange1") as GroupBoxLayout;
                var viscosityRange2Grp = this._DeviceWidget.GetControl("grpViscosityRange2") as GroupBoxLayout;
                var viscosityRange3Grp = this._DeviceWidget.GetControl("grpViscosityRange3") as GroupBoxLayout;
                var viscosityRange4Grp = this._DeviceWidget.GetControl("grpViscosityRange4") as GroupBoxLayout;

                if (switchIndexDataItem is not null)
                {
                    // Index n (0 to 3) shows grpViscosityRange(n+1) and hides the other three, so
                    // an index of 2 leaves only grpViscosityRange3 visible. Any other index
                    // matches no case and leaves visibility as it was.
                    switch (Convert.ToUInt32(switchIndexDataItem.Value))
                    {
                        case 0:
                            switchIndexDataItem.Value = 0;
                            viscosityRange1Grp.Visible = true;
                            viscosityRange2Grp.Visible = false;
                            viscosityRange3Grp.Visible = false;
                            viscosityRange4Grp.Visible = false;
                            break;

                        case 1:
                            switchIndexDataItem.Value = 1;
                            viscosityRange1Grp.Visible = false;
                            viscosityRange2Grp.Visible = true;
                            viscosityRange3Grp.Visible = false;
                            viscosityRange4Grp.Visible = false;
                            break;

                        case 2:
                            switchIndexDataItem.Value = 2;
                            viscosityRange1Grp.Visible = false;
                            viscosityRange2Grp.Visible = false;
                            viscosityRange3Grp.Visible = true;
                            viscosityRange4Grp.Visible = false;
                            break;

                        case 3:
                            switchIndexDataItem.Value =
                                3;
                            viscosityRange1Grp.Visible = false;
                            viscosityRange2Grp.Visible = false;
                            viscosityRange3Grp.Visible = false;
                            viscosityRange4Grp.Visible = true;
                            break;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            
            // Only writes that include the selector trigger this extra write. Its value is copied
            // into a separate collection under MBUS_ViscRangeSwitchIndex and written directly to
            // the device, and the per-item results and diagnostics are not examined.
            if (eventArgs.ItemValueCollection.Contains("MBUS_ViscRangeSelIndex_Hart"))
            {
                ItemValueCollection items = new ItemValueCollection();
                items.Add(new ItemValue("MBUS_ViscRangeSwitchIndex", eventArgs.ItemValueCollection["MBUS_ViscRangeSelIndex_Hart"].Value));
                DiagnosticInfoCollection diag;
                ItemResultCollection results;
                this.Device.Write(new OperationContext(), items, out results, out diag);
            }
        }
        #endregion
    }
}
