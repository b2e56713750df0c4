/*
 * Keeps four totalizer unit items in step with the device. For each of ContractTotal1 to
 * ContractTotal4 it reads the totalizer's selection code. It copies the matching inventory unit
 * code (InventoryUnit1Code to InventoryUnit7Code) into the paired ContractTotalNUnits item. The
 * refresh of all four runs once after subscription, and again on any device change to a totalizer
 * selection or to one of the seven inventory configurations. AttachAPMTotalsUnits is the one
 * shared step; the two event handlers differ only in what triggers it.
 */
using System;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;
using SOLRELIO.Common;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class APMTotalizerMediator : WidgetMediatorBase
    {
        private bool IsUnitUpdated;
        public APMTotalizerMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }


        /// <summary>
        /// Item names are compared exactly and case-sensitively. A change to any other item only
        /// runs the base handler.
        /// </summary>
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Any change to a totalizer selection or inventory configuration lands here, and all
            // four totalizer labels are recomputed.
            if (eventArgs.Item.Name == "ContractTotal1" || eventArgs.Item.Name == "ContractTotal2"
                || eventArgs.Item.Name == "ContractTotal3" || eventArgs.Item.Name == "ContractTotal4"
                || eventArgs.Item.Name == "ConfigInventry1" || eventArgs.Item.Name == "ConfigInventry2"
                || eventArgs.Item.Name == "ConfigInventry3" || eventArgs.Item.Name == "ConfigInventry4"
                || eventArgs.Item.Name == "ConfigInventry5" || eventArgs.Item.Name == "ConfigInventry6"
                || eventArgs.Item.Name == "ConfigInventry7")
            {
                AttachAPMTotalsUnits("ContractTotal1", "ContractTotal1Units");
                AttachAPMTotalsUnits("ContractTotal2", "ContractTotal2Units");
                AttachAPMTotalsUnits("ContractTotal3", "ContractTotal3Units");
                AttachAPMTotalsUnits("ContractTotal4", "ContractTotal4Units");
            }
        }
        /// <summary>
        /// Fills the unit items once the subscription is in place, without waiting for a device
        /// change.
        /// </summary>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            IsUnitUpdated = true;
            AttachAPMTotalsUnits("ContractTotal1", "ContractTotal1Units");
            AttachAPMTotalsUnits("ContractTotal2", "ContractTotal2Units");
            AttachAPMTotalsUnits("ContractTotal3", "ContractTotal3Units");
            AttachAPMTotalsUnits("ContractTotal4", "ContractTotal4Units");
        }
        /// <summary>
        /// The selection is taken from the device by name, through GetOrCreateVariable, while the
        /// inventory unit codes come from the widget. The method returns with nothing changed when
        /// either the device or the widget is null.
        /// </summary>
        private void AttachAPMTotalsUnits(string name, string unit)
        {
            if ((Device == null) || (_DeviceWidget==null))
            { return; }

            var totalizerUnitSelection = Device.GetOrCreateVariable(name);
            DataItem inventoryUnit1 = _DeviceWidget.GetItem("InventoryUnit1Code");
            DataItem inventoryUnit2 = _DeviceWidget.GetItem("InventoryUnit2Code");
            DataItem inventoryUnit3 = _DeviceWidget.GetItem("InventoryUnit3Code");
            DataItem inventoryUnit4 = _DeviceWidget.GetItem("InventoryUnit4Code");
            DataItem inventoryUnit5 = _DeviceWidget.GetItem("InventoryUnit5Code");
            DataItem inventoryUnit6 = _DeviceWidget.GetItem("InventoryUnit6Code");
            DataItem inventoryUnit7 = _DeviceWidget.GetItem("InventoryUnit7Code");
            // A null selection, a code with no case below, or a null inventory unit value each
            // leave the target unit item as it was.
            if (totalizerUnitSelection?.Value != null)
            {
                // Each case maps one selection code to one inventory slot: 4 to slot 1, 7 to 2, 18
                // to 3, 64 to 4, 25 to 5, 28 to 6 and 31 to 7. For example, a ContractTotal2 value
                // of 18 copies InventoryUnit3Code into ContractTotal2Units. Convert.ToInt16 throws
                // if the value is not numeric or falls outside the Int16 range.
                switch (Convert.ToInt16(totalizerUnitSelection.Value))
                {
                   case 4:
                        if (inventoryUnit1?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit1.Value);
                        }
                        break;
                    case 7:
                        if (inventoryUnit2?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit2.Value);
                        }
                        break;
                    case 18:
                        if (inventoryUnit3?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit3.Value);
                        }
                        break;
                    case 64:
                        if (inventoryUnit4?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit4.Value);
                        }
                        break;
                    case 25:
                        if (inventoryUnit5?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit5.Value);
                        }
                        break;
                    case 28:
                        if (inventoryUnit6?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit6.Value);
                        }
                        break;
                    case 31:
                        if (inventoryUnit7?.Value != null)
                        {
                            _DeviceWidget.SetValue(unit, inventoryUnit7.Value);
                        }
                        break;
                    default:
                        break;

                }
            }
          

        }
    }

}
