/*
 * Keeps a widget's FluidType and ProductionType selectors in step with the single device parameter
 * SnapShotOutputType, and shows or hides the widget's sections to match. On a write,
 * BeforeWriteItems folds the chosen pair into a SnapShotOutputType code and can strip the two
 * selectors from the write. AfterWriteItems clears their hot marks once that code is written with
 * good status. In the other direction, SetEnumItems reads SnapShotOutputType back asynchronously,
 * sets FluidType from it and rebuilds the visible sections. DeviceValueChanged triggers that read
 * after license or SnapShotOutputType changes and retoggles the shrinkage sub-layout, while
 * AfterSubscribe sets NetOilAction's enabled state from ProductionType.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
using System;
using System.Collections.Generic;

namespace SOLRELIO.DTM1600RALTEVIO
{
    ///<summary>
    /// AdvancePhaseMeasurementMediator class.
    /// </summary>   
    public class AdvancePhaseMeasurementMediator : WidgetMediatorBase
    {
        #region Varaiable Block
        bool IsLabelUpdated;
        #endregion

        ///<summary>
        /// AdvancePhaseMeasurementMediator Constructor.
        /// </summary>
        ///<param name="name">Name</param>
        ///<param name="dataConfiguration">Dataconfiguration</param>
        ///<param name="widgetDefinition">WidgetDefinition</param>
        public AdvancePhaseMeasurementMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The same logger is also handed to the base constructor; _Log is what every error
            // path in this class writes to.
            _Log = logger;
        }

        /// <summary>
        /// After subscription, disables NetOilAction when the widget's ProductionType converts to 0
        /// and enables it for any other number; with no ProductionType item or a null value the
        /// enabled state is left as it was.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            DataItem productionType = _DeviceWidget.GetItem("ProductionType");

            if (productionType != null && productionType.Value != null)
            {
                // Convert.ToInt16 lets a stored number 0 and a string "0" both compare as zero.
                if (Convert.ToInt16(productionType.Value) == 0)
                {
                    _DeviceWidget.DisableItem("NetOilAction");
                }
                else
                {
                    _DeviceWidget.EnableItem("NetOilAction");
                }
            }
        }

        /// <summary>
        /// Value change event to handle 
        /// </summary>
        /// <param name="sender">Device</param>
        /// <param name="eventArgs">DataItemEventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The FluidType enum list is refreshed first, and then SetEnumItems writes a FluidType
            // value into it derived from the device's SnapShotOutputType, so the order of these
            // two calls matters.
            if (eventArgs.Item.Name == "FeatureKeyCodePermanentLicense" || eventArgs.Item.Name == "FeatureKeyCodeLicense")
            {
                RefreshEnumItems("FluidType");
                SetEnumItems();
            }

            // SetEnumItems does not use the value in eventArgs; it reads SnapShotOutputType from
            // the device again before mapping it back onto FluidType and the sections.
            if (eventArgs.Item.Name == "SnapShotOutputType")
            {
                SetEnumItems();
            }

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name != null)
            {
                // Either change reruns EnableDisableLayout, which looks only at
                // ShrinkageFactorCal; the return skips the log call below.
                if (eventArgs.Item.Name == "ShrinkageFactorCal" || eventArgs.Item.Name == "FluidType")
                {
                    EnableDisableLayout();
                    return;
                }
            }

            // Any item other than ShrinkageFactorCal and FluidType ends here, after whatever
            // handling the checks above did.
            _Log.Error("AdvancePhaseMeasurementMediator :: DeviceValueChanged :  Verification value is Null");
        }

        /// <summary>
        /// BeforeWriteItems
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            // Translates the selectors in an outgoing write into a SnapShotOutputType code.
            // FluidType 1, 2 and 4 map straight to 0, 5 and 6, while FluidType 0 and 3 also need
            // ProductionType. That value is taken from the write itself or, failing that, from the
            // widget's current item.
            base.BeforeWriteItems(source, eventArgs);

            // Both guards return before any mapping, leaving the collection exactly as the caller
            // built it.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("EventNotificationMediator :: BeforeWriteItems : verification value is NULL");
                return;
            }

            if (eventArgs == null || eventArgs.ItemValueCollection == null)
            {
                _Log.Error("EventNotificationMediator :: BeforeWriteItems : verification value is NULL");
                return;
            }

            // This block runs only when the write carries a non-null FluidType; a write holding
            // ProductionType without FluidType is handled by the block further down.
            if (eventArgs.ItemValueCollection.Contains("FluidType") && eventArgs.ItemValueCollection["FluidType"].Value != null)
            {
                switch (eventArgs.ItemValueCollection["FluidType"].Value.ToString())
                {
                    case "0":
                        // Example: FluidType "0" with ProductionType "0" in the write adds
                        // SnapShotOutputType 2; any other ProductionType string, such as "1", adds
                        // 4.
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
                            // ProductionType is not part of this write, so the widget's current
                            // value decides; if that item is missing or null, no
                            // SnapShotOutputType is added at all.
                            var productionType = _DeviceWidget.GetItem("ProductionType");
                            if (productionType != null && productionType.Value != null)
                            {
                                if (productionType.Value.ToString() == "0")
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

                    // FluidType 1, 2 and 4 give a fixed code whatever ProductionType is.
                    case "1":
                        eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 0));
                        break;

                    case "2":
                        eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 5));
                        break;

                    case "3":
                        // Same pattern as case "0" but with code 1 for ProductionType "0" and 3
                        // otherwise, e.g. FluidType "3" with ProductionType "1" gives 3.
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
                            var productionType = _DeviceWidget.GetItem("ProductionType");
                            if (productionType != null && productionType.Value != null)
                            {
                                if (productionType.Value.ToString() == "0")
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

                    // An unlisted FluidType adds no code, yet the removals below still run.
                    default:
                        break;
                }

                // Removing both selectors leaves SnapShotOutputType as the item that carries them
                // to the device. It also means the next block's condition fails, since
                // ProductionType is gone from the collection.
                if (eventArgs.ItemValueCollection.Contains("FluidType"))
                {
                    var temp = eventArgs.ItemValueCollection["FluidType"];

                    if (temp != null)
                    {
                        eventArgs.ItemValueCollection.Remove(temp);
                    }
                }

                if (eventArgs.ItemValueCollection.Contains("ProductionType"))
                {
                    var temp = eventArgs.ItemValueCollection["ProductionType"];

                    if (temp != null)
                    {
                        eventArgs.ItemValueCollection.Remove(temp);
                    }
                }
            }
            // Runs only when FluidType is absent from the write and ProductionType is present. The
            // widget's current FluidType supplies the other half, and ProductionType is not
            // removed on this path.
            if (!eventArgs.ItemValueCollection.Contains("FluidType") && eventArgs.ItemValueCollection.Contains("ProductionType") && eventArgs.ItemValueCollection["ProductionType"].Value != null)
            {
                switch (eventArgs.ItemValueCollection["ProductionType"].Value.ToString())
                {
                    // With ProductionType "0", a current FluidType "0" gives 2 and "3" gives 1;
                    // other FluidType values add nothing, matching the first block's table.
                    case "0":
                        var fluidType = _DeviceWidget.GetItem("FluidType");
                        if (fluidType != null && fluidType.Value != null)
                        {
                            switch (fluidType.Value.ToString())
                            {
                                case "0":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 2));
                                    break;
                                case "3":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 1));
                                    break;

                                default:
                                    break;
                            }

                        }
                        break;
                    // ProductionType "1" gives 4 for FluidType "0" and 3 for FluidType "3".
                    // ProductionType values other than "0" and "1" add nothing here, whereas the
                    // first block treats any non-"0" value like "1".
                    case "1":
                        var fluidType1 = _DeviceWidget.GetItem("FluidType");
                        if (fluidType1 != null && fluidType1.Value != null)
                        {
                            switch (fluidType1.Value.ToString())
                            {
                                case "0":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 4));
                                    break;
                                case "3":
                                    eventArgs.ItemValueCollection.Add(new ItemValue("SnapShotOutputType", 3));
                                    break;

                                default:
                                    break;
                            }

                        }
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// When BeforeWriteItems folded the selectors into SnapShotOutputType, that item's result
        /// is the one that reports on them. Only when it is present with a good status are the hot
        /// marks on ProductionType and FluidType cleared.
        /// </summary>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            if (eventArgs.ItemResultCollection.Contains("SnapShotOutputType") && StatusCode.IsGood(eventArgs.ItemResultCollection["SnapShotOutputType"].StatusCode))
            {
                _DeviceWidget.ClearHotItem("ProductionType");
                _DeviceWidget.ClearHotItem("FluidType");
            }
        }

        /// <summary>
        /// Shows ShrinkageFactSubLayout when ShrinkageFactorCal converts to a non-zero number and
        /// hides it for 0; a missing item or null value leaves the layout as it is. SetEnumItems
        /// repeats this check inline for codes 2, 4 and 6.
        /// </summary>
        private void EnableDisableLayout()
        {
            if (_DeviceWidget == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediator :: EnableDisableLayout : DeviceWidget is NUll");
                return;
            }
            DataItem shrinkRefCal = _DeviceWidget.GetItem("ShrinkageFactorCal");
            if (shrinkRefCal != null && shrinkRefCal.Value != null)
            {
                if (Convert.ToInt16(shrinkRefCal.Value) == 0)
                {
                    _DeviceWidget.HideLayout("ShrinkageFactSubLayout");
                }
                else
                {
                    _DeviceWidget.ShowLayout("ShrinkageFactSubLayout");
                }
            }
        }

        /// <summary>
        /// Set Enum items based on the SnapShotOutputType
        /// </summary>
        private void SetEnumItems()
        {
            // Asks the device for SnapShotOutputType, then in the callback sets FluidType and
            // shows or hides sections. The mapping is the inverse of BeforeWriteItems' table, e.g.
            // code 4 sets FluidType 0 and code 3 sets FluidType 3.
            if (_DeviceWidget == null || Device == null || _DeviceWidget.Device == null)
            {
                _Log.Error("AdvancePhaseMeasurementMediator :: ReadAsync : _DeviceWidget or Device or _DeviceWidget.Device is NULL");
                return;
            }

            ItemCollection itemCollection = new ItemCollection();
            // A one-item collection, so the read returns only SnapShotOutputType.
            itemCollection.Add(new Item("SnapShotOutputType"));

            // The callback may run after this method returns, so it checks _DeviceWidget and its
            // Device again before touching the widget.
            _DeviceWidget.Device.ReadAsync(new OperationContext(), itemCollection, (readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null || _DeviceWidget == null || _DeviceWidget.Device == null)
                {
                    _Log.Error("AdvancePhaseMeasurementMediator :: ReadAsync : ReadResponse is NULL");
                    return;
                }

                // A missing or null result changes nothing, and any code outside 0 to 6 falls to
                // the empty default.
                if (readResponse.ResultCollection.Contains("SnapShotOutputType") && readResponse.ResultCollection["SnapShotOutputType"].Value != null)
                {
                    switch (readResponse.ResultCollection["SnapShotOutputType"].Value.ToString())
                    {
                        // Code 0 sets FluidType 1 and hides ProductionType, NetOilAction, both
                        // mist items and each listed group.
                        case "0":
                            _DeviceWidget.SetValue("FluidType", 1);
                            _DeviceWidget.HideItem("ProductionType");
                            _DeviceWidget.HideLayout("GasLayout");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.HideLayout("WellSetupGroup");
                            _DeviceWidget.HideLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.HideLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;

                        // Codes 1 and 3 do identical work here, both setting FluidType 3.
                        // BeforeWriteItems produces 1 for ProductionType "0" and 3 otherwise, but
                        // ProductionType itself is not set from the code.
                        case "1":
                            _DeviceWidget.SetValue("FluidType", 3);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.HideLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;

                        // Codes 2 and 4 likewise share their steps with FluidType 0: they show the
                        // reference, well setup, APM, averaging, shrinkage and NetOilAction
                        // sections and hide ShrinkageFactorGasLayout.
                        case "2":
                            _DeviceWidget.SetValue("FluidType", 0);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.ShowItem("NetOilAction");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.ShowLayout("ShrinkageFact");
                            _DeviceWidget.HideLayout("ShrinkageFactorGasLayout");
                            // Same rule as EnableDisableLayout: the sub-layout shows only for a
                            // non-zero ShrinkageFactorCal.
                            DataItem shrinkRefCal = _DeviceWidget.GetItem("ShrinkageFactorCal");
                            if (shrinkRefCal != null && shrinkRefCal.Value != null)
                            {
                                if (Convert.ToInt16(shrinkRefCal.Value) == 0)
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
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.HideLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;

                        case "4":
                            _DeviceWidget.SetValue("FluidType", 0);
                            _DeviceWidget.ShowItem("ProductionType");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.HideItem("PreMistAveragingPeriod");
                            _DeviceWidget.HideItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.ShowItem("NetOilAction");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.ShowLayout("ShrinkageFact");
                            _DeviceWidget.HideLayout("ShrinkageFactorGasLayout");
                            DataItem shrinkRefCal1 = _DeviceWidget.GetItem("ShrinkageFactorCal");
                            if (shrinkRefCal1 != null && shrinkRefCal1.Value != null)
                            {
                                if (Convert.ToInt16(shrinkRefCal1.Value) == 0)
                                {
                                    _DeviceWidget.HideLayout("ShrinkageFactSubLayout");
                                }
                                else
                                {
                                    _DeviceWidget.ShowLayout("ShrinkageFactSubLayout");
                                }
                            }
                            break;
                        // Code 5 sets FluidType 2 and is the only case that shows
                        // PreMistAveragingPeriod and PostMistAdjustmentDelay.
                        case "5":
                            _DeviceWidget.SetValue("FluidType", 2);
                            _DeviceWidget.HideItem("ProductionType");
                            _DeviceWidget.HideLayout("GasLayout");
                            _DeviceWidget.HideLayout("ReferenceDataGroup");
                            _DeviceWidget.HideLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("APMSetupGroup");
                            _DeviceWidget.HideItem("NetOilAction");
                            _DeviceWidget.ShowItem("PreMistAveragingPeriod");
                            _DeviceWidget.ShowItem("PostMistAdjustmentDelay");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            _DeviceWidget.HideLayout("ShrinkageFact");
                            break;
                        // Code 6 sets FluidType 4 and leaves APMSetupGroup, NetOilAction and both
                        // mist items in whatever state an earlier call left them.
                        case "6":
                            _DeviceWidget.SetValue("FluidType", 4);
                            _DeviceWidget.HideItem("ProductionType");
                            _DeviceWidget.ShowLayout("GasLayout");
                            _DeviceWidget.ShowLayout("ReferenceDataGroup");
                            _DeviceWidget.ShowLayout("WellSetupGroup");
                            _DeviceWidget.ShowLayout("ShrinkageFact");
                            _DeviceWidget.HideLayout("ShrinkageFactorGasLayout");
                            _DeviceWidget.ShowLayout("AverageReportingInterval");
                            DataItem shrinkRefCal2 = _DeviceWidget.GetItem("ShrinkageFactorCal");
                            if (shrinkRefCal2 != null && shrinkRefCal2.Value != null)
                            {
                                if (Convert.ToInt16(shrinkRefCal2.Value) == 0)
                                {
                                    _DeviceWidget.HideLayout("ShrinkageFactSubLayout");
                                }
                                else
                                {
                                    _DeviceWidget.ShowLayout("ShrinkageFactSubLayout");
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// GetPrefixLabel
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        private string GetPrefixLabel(string itemName)
        {
            // Maps ConfigInventry1 to ConfigInventry7 onto their resource strings; any other name,
            // an empty name, or a missing Device or ResourceProvider yields the empty string.
            var str = string.Empty;

            if (Device == null || Device.ResourceProvider == null || string.IsNullOrEmpty(itemName))
            {
                return str;
            }
            switch (itemName)
            {
                case "ConfigInventry1":
                    str = Device.ResourceProvider.GetString("res_configinventory1");
                    break;

                case "ConfigInventry2":
                    str = Device.ResourceProvider.GetString("res_configinventory2");
                    break;

                case "ConfigInventry3":
                    str = Device.ResourceProvider.GetString("res_configinventory3");
                    break;

                case "ConfigInventry4":
                    str = Device.ResourceProvider.GetString("res_configinventory4");
                    break;

                case "ConfigInventry5":
                    str = Device.ResourceProvider.GetString("res_configinventory5");
                    break;

                case "ConfigInventry6":
                    str = Device.ResourceProvider.GetString("res_configinventory6");
                    break;

                case "ConfigInventry7":
                    str = Device.ResourceProvider.GetString("res_configinventory7");
                    break;

            }

            return str;
        }
    }
}
