/*
 * Drives the Advance Phase Measurement page of a device widget by enabling, showing and hiding
 * controls based on device values, and it folds the page's FluidType and ProductionType choices
 * into a single SnapShotOutputType write. On subscribe it sets up the drive gain threshold,
 * NetOilAction and shrinkage controls from the result and the widget's current items. Before a
 * write, BeforeWriteItems swaps FluidType and ProductionType in the batch for one
 * SnapShotOutputType code. After that code is written with a good status, AfterWriteItems clears
 * the hot state of the two page items. When SnapShotOutputType or a licence key changes,
 * SetEnumItems reads the code back asynchronously, sets FluidType from it and chooses which items
 * and layouts are visible.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public partial class AdvancePhaseMeasurementMediatorV2 : WidgetMediatorBase
    {
        /// <summary>
        /// Keeps the logger in _Log, which every handler here uses to report a missing argument or
        /// control before it returns early.
        /// </summary>
        public AdvancePhaseMeasurementMediatorV2(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Without a result collection there is nothing to evaluate, so all of the control
            // updates below are skipped.
            if (eventArgs == null || eventArgs.Response.ResultCollection == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : eventArgs or eventArgs.Response.ResultCollection is null");
                return;
            }

            // The drive gain section runs only when this subscription result carries the threshold
            // mode; otherwise those controls keep their current state.
            if (eventArgs.Response.ResultCollection.Contains("APMDriveGainThresholdMode")
                && eventArgs.Response.ResultCollection["APMDriveGainThresholdMode"].Value != null)
            {
                ushort gainThreshVaue = 0;
                // If the value does not parse as a ushort, gainThreshVaue stays 0 and the page is
                // treated like any mode other than 1, with the setpoint input enabled.
                ushort.TryParse(eventArgs.Response.ResultCollection["APMDriveGainThresholdMode"].Value.ToString(), out gainThreshVaue);

                // Each missing control below ends the whole handler, so the ProductionType and
                // shrinkage sections further down are skipped as well.
                var userInputSetPoint = _DeviceWidget.GetControl("UserInputDGThreshold");
                if (userInputSetPoint == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : UserInputDGThreshold is null");
                    return;
                }

                var driveGainThresh = _DeviceWidget.GetControl("APMDriveGainThresholdMode");
                if (driveGainThresh == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : driveGainThresh is null");
                    return;
                }

                // When the manual-only licence feature is enabled, the threshold mode control
                // cannot be changed; otherwise it stays editable.
                if (_DeviceWidget.Device.IsFeatureEnabled("IsAPMManualOnlyLicensed"))
                {
                    driveGainThresh.Enabled = false;
                }
                else
                {
                    driveGainThresh.Enabled = true;
                }

                var userInputUnit = _DeviceWidget.GetControl("UserInputDGThresholdUnit");
                if (userInputUnit == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : userInputUnit is null");
                    return;
                }

                // DensityHoldOverride is optional: when it is absent the handler carries on, and
                // when it is present it is disabled only in mode 1.
                var densityHoldOverrideControl = _DeviceWidget.GetControl("DensityHoldOverride");
                if (densityHoldOverrideControl != null)
                {
                    densityHoldOverrideControl.Enabled = gainThreshVaue == 1 ? false : true;
                }
                

                // In mode 1 the setpoint takes no user input, so its field shows the text "Not
                // Applicable" and the unit beside it is hidden; any other mode, such as 0,
                // re-enables the field and shows the unit again.
                if (gainThreshVaue == 1)
                {
                    userInputSetPoint.Enabled = false;
                    _DeviceWidget.SetValue("UserInputDGThreshold", "Not Applicable");
                    userInputUnit.Visible = false;
                }
                else
                {
                    userInputSetPoint.Enabled = true;
                    userInputUnit.Visible = true;
                }
            }

            // ProductionType is read from the widget's current item, not from this result, so it
            // applies even when the subscription did not carry it; without the item, the
            // NetOilAction and shrinkage sections are skipped.
            var prodType = _DeviceWidget.GetItem("ProductionType");

            if (prodType == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : item is null.");
                return;
            }

            ushort paraProdType = 0;
            // Convert.ToString turns a null value into an empty string, which fails to parse and
            // leaves paraProdType at 0.
            ushort.TryParse(Convert.ToString(prodType.Value), out paraProdType);

            if (eventArgs.Response.ResultCollection.Contains("NetOilAction")
                && eventArgs.Response.ResultCollection["NetOilAction"].Value != null)
            {
                var netOilAction = _DeviceWidget.GetControl("NetOilAction");
                if (netOilAction == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : APMAction is null");
                    return;
                }

                // NetOilAction is editable only when ProductionType is 1; the values 0, any other
                // number or unparsable text all disable it.
                if (paraProdType == 1)
                {
                    netOilAction.Enabled = true;
                }
                    
                else
                {
                    netOilAction.Enabled = false;
                }
                    
            }

            // The shrinkage flag is also taken from the widget item; the result collection only
            // decides whether this section runs at all.
            var enablePresq = _DeviceWidget.GetItem("ShrinkageFactorCal");

            if (eventArgs.Response.ResultCollection.Contains("ShrinkageFactorCal")
                && eventArgs.Response.ResultCollection["ShrinkageFactorCal"].Value != null)
            {
                var shrinkageFactSubLayout = _DeviceWidget.GetControl("ShrinkageFactSubLayout");
                if (shrinkageFactSubLayout == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterSubscribe : ShrinkSubLay is null");
                    return;
                }

                bool enableShrinkageFactCal = false;

                // bool.TryParse accepts only "true" or "false" text, ignoring case and surrounding
                // white space; any other text, for example "1", leaves the flag false and hides
                // the sublayout.
                bool.TryParse(enablePresq.Value.ToString(), out enableShrinkageFactCal);

                if (enableShrinkageFactCal)
                {
                    shrinkageFactSubLayout.Visible = true;
                }
                else
                {
                    shrinkageFactSubLayout.Visible = false;
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // A change to either licence key code can change which fluid types are offered, so the
            // FluidType enum list is rebuilt before SetEnumItems reads SnapShotOutputType back and
            // re-applies the page layout.
            if (eventArgs.Item.Name == "FeatureKeyCodePermanentLicense" || eventArgs.Item.Name == "FeatureKeyCodeLicense")
            {
                RefreshEnumItems("FluidType");
                SetEnumItems();
            }
            // When SnapShotOutputType itself changes, only FluidType and the layout need to follow
            // it, so the enum list is left as it is.
            if (eventArgs.Item.Name == "SnapShotOutputType")
            {
                SetEnumItems();
            }
        }

        /// <summary>
        /// The page shows FluidType and ProductionType as two separate items, but the batch sent on
        /// carries one SnapShotOutputType code built from them, with the two page items taken out.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: BeforeWriteItems : verification value is NULL");
                return;
            }

            if (eventArgs == null || eventArgs.ItemValueCollection == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: BeforeWriteItems : verification value is NULL");
                return;
            }

            string value;

            // FluidType 1 maps to code 0, 2 to 5 and 4 to 6 on their own. FluidType 0 and 3 also
            // depend on ProductionType: FluidType 0 gives 2 or 4, and FluidType 3 gives 1 or 3.
            // The lower code applies when ProductionType is "0", and the higher one for any other
            // value.
            if (eventArgs.ItemValueCollection.Contains("FluidType") && eventArgs.ItemValueCollection["FluidType"].Value != null)
            {
                value = eventArgs.ItemValueCollection["FluidType"].Value.ToString();
                switch (value)
                {
                    case "0":
                        // A ProductionType edited in the same batch takes precedence over the one
                        // on the widget; for example, FluidType "0" written together with
                        // ProductionType "1" adds code 4.
                        if (eventArgs.ItemValueCollection.Contains("ProductionType") && eventArgs.ItemValueCollection["ProductionType"].Value != null)
                        {
                            if (eventArgs.ItemValueCollection["ProductionType"].Value.ToString() == "0")
                            {
                                eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 2));
                            }
                            else
                            {
                                eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 4));
                            }
                        }
                        else
                        {
                            // When ProductionType is not in the batch, the widget's current value
                            // is used; if that item or its value is missing, no code is added for
                            // this case.
                            var item = _DeviceWidget.GetItem("ProductionType");
                            if (item != null && item.Value != null)
                            {
                                if (item.Value.ToString() == "0")
                                {
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 2));
                                }
                                else
                                {
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 4));
                                }
                            }
                        }
                        break;
                    case "1":
                        eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 0));
                        break;
                    case "2":
                        eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 5));
                        break;
                    case "3":
                        if (eventArgs.ItemValueCollection.Contains("ProductionType") && eventArgs.ItemValueCollection["ProductionType"].Value != null)
                        {
                            if (eventArgs.ItemValueCollection["ProductionType"].Value.ToString() == "0")
                            {
                                eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 1));
                            }
                            else
                            {
                                eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 3));
                            }
                        }
                        else
                        {
                            var item = _DeviceWidget.GetItem("ProductionType");
                            if (item != null && item.Value != null)
                            {
                                if (item.Value.ToString() == "0")
                                {
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 1));
                                }
                                else
                                {
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 3));
                                }
                            }
                        }
                        break;
                    case "4":
                        eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 6));
                        break;
                }

                // Both page items are removed after the switch whatever FluidType held, so a value
                // with no case, such as "7", leaves the batch with neither item and no
                // SnapShotOutputType code.
                if (eventArgs.ItemValueCollection.Contains("FluidType"))
                {
                    var fluidType = eventArgs.ItemValueCollection["FluidType"];
                    if (fluidType != null)
                    {
                        eventArgs.ItemValueCollection.Remove(fluidType);
                    }
                }

                if (eventArgs.ItemValueCollection.Contains("ProductionType"))
                {
                    var productionType = eventArgs.ItemValueCollection["ProductionType"];
                    if (productionType != null)
                    {
                        eventArgs.ItemValueCollection.Remove(productionType);
                    }
                }

            }

            // Handles an edit of ProductionType on its own; when FluidType was in the batch, the
            // block above has already removed both items, so this block does not run then.
            if (!eventArgs.ItemValueCollection.Contains("FluidType")
                && eventArgs.ItemValueCollection.Contains("ProductionType")
                && eventArgs.ItemValueCollection["ProductionType"].Value != null)
            {
                value = eventArgs.ItemValueCollection["ProductionType"].Value.ToString();
                // Only FluidType 0 and 3 on the widget depend on ProductionType. For any other
                // widget FluidType, or a ProductionType other than "0" or "1", ProductionType
                // stays in the batch unchanged.
                switch (value)
                {
                    // The code is rebuilt from the widget's FluidType and then ProductionType is
                    // removed; for example, ProductionType "0" with widget FluidType "3" adds code
                    // 1.
                    case "0":
                        var item = _DeviceWidget.GetItem("FluidType");
                        if (item != null && item.Value != null)
                        {
                            switch (item.Value.ToString())
                            {
                                case "0":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 2));
                                    eventArgs.ItemValueCollection.Remove(eventArgs.ItemValueCollection["ProductionType"]);
                                    break;
                                case "3":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 1));
                                    eventArgs.ItemValueCollection.Remove(eventArgs.ItemValueCollection["ProductionType"]);
                                    break;
                            }
                        }
                        break;
                    case "1":
                        var item1 = _DeviceWidget.GetItem("FluidType");
                        if (item1 != null && item1.Value != null)
                        {
                            switch (item1.Value.ToString())
                            {
                                case "0":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 4));
                                    eventArgs.ItemValueCollection.Remove(eventArgs.ItemValueCollection["ProductionType"]);
                                    break;
                                case "3":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 3));
                                    eventArgs.ItemValueCollection.Remove(eventArgs.ItemValueCollection["ProductionType"]);
                                    break;
                            }
                        }
                        break;
                }
            }

        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterWriteItems : verification value is NULL");
                return;
            }

            if (eventArgs == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: AfterWriteItems : eventArgs is NULL");
                return;
            }

            // The hot states of ProductionType and FluidType are cleared only when the
            // SnapShotOutputType write comes back with a good status, because BeforeWriteItems
            // took both items out of the batch and they have no result of their own here.
            if (eventArgs.ItemResultCollection.Contains("SnapShotOutputType")
                && StatusCode.IsGood(eventArgs.ItemResultCollection["SnapShotOutputType"].StatusCode))
            {
                _DeviceWidget.ClearHotItem("ProductionType");
                _DeviceWidget.ClearHotItem("FluidType");
            }
        }

        /// <summary>
        /// Reads SnapShotOutputType from the device and does all of its work inside the read
        /// callback, so the page changes only after the read completes.
        /// </summary>
        private void SetEnumItems()
        {
            if (_DeviceWidget == null || Device == null || _DeviceWidget.Device == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediatorV2 :: SetEnumItems : _DeviceWidget or Device or _DeviceWidget.Device is NULL");
                return;
            }
            ItemCollection items = new ItemCollection();
            items.Add(new Item("SnapShotOutputType"));
            _DeviceWidget.Device.ReadAsync(new OperationContext(), items, new DeviceReadCallback((readResponse) =>
            {
                // The widget is checked again inside the callback because the callback runs after
                // the read returns, and the widget or its device may be gone by then.
                if (readResponse == null || readResponse.ResultCollection == null || _DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediatorV2 :: ReadAsync : ReadResponse is NULL");
                    return;
                }
                if (readResponse.ResultCollection.Contains("SnapShotOutputType")
                    && readResponse.ResultCollection["SnapShotOutputType"].Value != null)
                {
                    var value = readResponse.ResultCollection["SnapShotOutputType"].Value.ToString();
                    // Code 0 sets FluidType 1, codes 1 and 3 set 3, codes 2 and 4 set 0, code 5
                    // sets 2 and code 6 sets 4. ProductionType itself is only shown or hidden
                    // here, never set, and a code with no case leaves the page unchanged.
                    switch (value)
                    {
                        // Code 0 hides ProductionType, the gas, reference data, well setup, APM
                        // setup, shrinkage and averaging layouts, and both mist timing items;
                        // DensityHoldOverride and NetOilAction are left as they were.
                        case "0":
                            _DeviceWidget.SetValue("FluidType", 1);
                            _DeviceWidget.HideItem("ProductionType");
                            _DeviceWidget.HideLayout("GasLayout");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.HideLayout("WellSetupGroup");
                            _DeviceWidget.HideLayout("APMSetupGroup");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            _DeviceWidget.HideLayout("AverageReportingInterval");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.HideLayout("APMSetupGroup");
                            break;
                        // Codes 1 and 3 give the same layout: gas, APM setup and averaging are
                        // shown, while well setup, reference data, shrinkage, NetOilAction and
                        // both mist items are hidden.
                        case "1":
                            _DeviceWidget.SetValue("FluidType", 3);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowItem("DensityHoldOverride");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.HideLayout("WellSetupGroup");
							_DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;
                        // Codes 2 and 4 give the same and fullest layout, adding well setup,
                        // reference data, NetOilAction and the shrinkage group, while the gas
                        // shrinkage layout stays hidden.
                        case "2":
                            _DeviceWidget.SetValue("FluidType", 0);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowItem("DensityHoldOverride");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.ShowLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.ShowItem("NetOilAction");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.ShowLayout("ShrinkageFact");
                            _DeviceWidget.HideLayout("ShrinkageFactorGasLayout");
                            // ShrinkageFactSubLayout follows the widget's ShrinkageFactorCal value
                            // read as a number: 0 hides it, any other number shows it, and a
                            // missing item or value leaves it as it was.
                            var enablePresq = _DeviceWidget.GetItem("ShrinkageFactorCal");
                            if (enablePresq != null && enablePresq.Value != null)
                            {
                                if (Convert.ToInt16(enablePresq.Value) == 0)
                                {
                                    _DeviceWidget.HideLayout("ShrinkageFactSubLayout");
                                }
                                else
                                {
                                    _DeviceWidget.ShowLayout("ShrinkageFactSubLayout");
                                }
                            }
                            break;
                        case "3":
                            _DeviceWidget.SetValue("FluidType", 3);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowItem("DensityHoldOverride");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.HideLayout("WellSetupGroup");
							_DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;
                        case "4":
                            _DeviceWidget.SetValue("FluidType", 0);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowItem("DensityHoldOverride");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.ShowLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.ShowItem("NetOilAction");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.ShowLayout("ShrinkageFact");
                            _DeviceWidget.HideLayout("ShrinkageFactorGasLayout");
                            var enablePresqGas = _DeviceWidget.GetItem("ShrinkageFactorCal");
                            if (enablePresqGas != null && enablePresqGas.Value != null)
                            {
                                if (Convert.ToInt16(enablePresqGas.Value) == 0)
                                {
                                    _DeviceWidget.HideLayout("ShrinkageFactSubLayout");
                                }
                                else
                                {
                                    _DeviceWidget.ShowLayout("ShrinkageFactSubLayout");
                                }
                            }
                            break;
                        // Code 5 hides ProductionType, DensityHoldOverride, the gas, well setup,
                        // reference data and shrinkage layouts, and NetOilAction, and it is the
                        // only case that shows the two mist timing items.
                        case "5":
                            _DeviceWidget.SetValue("FluidType", 2);
                            _DeviceWidget.HideItem("ProductionType");
                            _DeviceWidget.HideItem("DensityHoldOverride");
                            _DeviceWidget.HideLayout("GasLayout");
                            _DeviceWidget.HideLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.ShowItem("PreMistAveragingPeriod");
                            _DeviceWidget.ShowItem("PostMistAdjustmentDelay");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;
                        // Code 6 sets FluidType to 4 without showing or hiding anything, so the
                        // layout from the previous code stays in place.
                        case "6":
                            _DeviceWidget.SetValue("FluidType", 4);
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// Maps ConfigInventry1 to 7 to their matching resource strings; any other name, an empty
        /// name or a missing resource provider returns an empty string.
        /// </summary>
        private string GetPrefixLabel(string itemName)
        {
            string label = string.Empty;
            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                return label;
            }

            switch (itemName)
            {
                case "ConfigInventry1":
                    label = Device.ResourceProvider.GetString("res_configinventory1");
                    break;
                case "ConfigInventry2":
                    label = Device.ResourceProvider.GetString("res_configinventory2");
                    break;
                case "ConfigInventry3":
                    label = Device.ResourceProvider.GetString("res_configinventory3");
                    break;
                case "ConfigInventry4":
                    label = Device.ResourceProvider.GetString("res_configinventory4");
                    break;
                case "ConfigInventry5":
                    label = Device.ResourceProvider.GetString("res_configinventory5");
                    break;
                case "ConfigInventry6":
                    label = Device.ResourceProvider.GetString("res_configinventory6");
                    break;
                case "ConfigInventry7":
                    label = Device.ResourceProvider.GetString("res_configinventory7");
                    break;
            }
            return label;
        }

    }
}
