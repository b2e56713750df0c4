/*
 * Keeps the unit labels and values of each output's and input's dependent fields in step with the
 * variable that output is set to. After the first usable subscription response, AfterSubscribe
 * passes each source-code item found in the response to UpdateUnits. UpdateUnits looks up that
 * variable's definition on the device and, through SetUnitDataItemForItem, puts its unit on the
 * related text controls. AfterWriteItems rereads damping items once they have been written.
 * UpdateRelatedItems, SetMethodButtonState and EnableDisableControl act on the same widget,
 * mapping a source item or code to rereads, method button state and control visibility.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Data;

using SOLRELIO.DeviceUI.Mediators;
using System.Windows;
namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// MA output mediator.
    /// </summary>
    class MAOutputMediators : WidgetMediatorBase
    {
        /// <summary>
        /// Defines if PV Unit is updated for the first time or not.
        /// </summary>
        private Boolean _IsPVUnitUpdated;

        /// <summary>
        /// Initializes a new instance of the <see cref="MAOutputMediators"/> class.
        /// </summary>
        /// <param name="name">The name of the widget mediator.</param>
        /// <param name="Controller">The data configuration used by the mediator.</param>
        /// <param name="widgetDefinition">The definition of the corresponding widget.
        ///  Note: This can be null if a widget definition is not associated with this mediator.</param>
        /// <param name="logger">The logger to use for logging this mediator's actions.</param>
        public MAOutputMediators(string name, IWidgetController Controller,
            WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, Controller, widgetDefinition, logger)
        {
            // Every guard and debug message in this class writes to _Log.
            _Log = logger;
        }
        /// <see cref="WidgetMediatorBase" />
        public override void AfterSubscribe(Object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs first, so it still sees responses that the checks below turn
            // away.
            base.AfterSubscribe(sender, eventArgs);

            // Without a widget and its device, no item or control can be looked up, so nothing is
            // done.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAOutputMediators :: AfterSubscribe :  Verification value is Null");
                return;
            }
            // A response with no result collection is turned away too, because every branch below
            // looks names up in that collection.
            if (eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("MAOutputMediators :: AfterSubscribe :  Response value is Null");
                return;
            }
            // Units are set only for the first usable subscription response. A response that is
            // null or has an error status does not set the flag, so a later response can still set
            // the units.
            if (!_IsPVUnitUpdated)
            {
                // The flag is set before any name is checked. So a good response that holds none
                // of the six source names still uses up the one-time update, and a later response
                // carrying PrimaryMAOVariableCode is then ignored.
                _IsPVUnitUpdated = true;

                // The primary and HART secondary codes are checked independently, so a response
                // containing both updates both groups of units.
                if (eventArgs.Response.ResultCollection.Contains("PrimaryMAOVariableCode"))
                {
                    //Get PV unit on response to PV ID read.
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("PrimaryMAOVariableCode"));
                    // The item comes from the widget by name, not from the response. UpdateUnits
                    // picks its branch from the item's name, so the name given here must match the
                    // branch it is meant for.
                    UpdateUnits(arg);

                }
                // The remaining names are tested the same way, each on its own, so one response
                // can update units for several outputs and the mA input.
                if (eventArgs.Response.ResultCollection.Contains("SecondaryVariableCodeHART"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("SecondaryVariableCodeHART"));
                    UpdateUnits(arg);
                }
                if (eventArgs.Response.ResultCollection.Contains("TertiaryMAOSource"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("TertiaryMAOSource"));
                    UpdateUnits(arg);
                }
                if (eventArgs.Response.ResultCollection.Contains("MilliampInputSource"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("MilliampInputSource"));
                    UpdateUnits(arg);
                }
                if (eventArgs.Response.ResultCollection.Contains("SecondaryfrequencyOutputSource"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("SecondaryfrequencyOutputSource"));
                    UpdateUnits(arg);
                }
                if (eventArgs.Response.ResultCollection.Contains("FreqPulseOutputVariableCode"))
                {
                    DataItemEventArgs arg = new DataItemEventArgs(_DeviceWidget.GetItem("FreqPulseOutputVariableCode"));
                    UpdateUnits(arg);
                }
            }
        }

        /// <summary>
        /// Updates the the related items.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // Each list below is sent with RefreshAsync so the device values are read again.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAOutputMediators :: UpdateRelatedItems :verification value is Null");
                return;
            }
            // Item must not be null here, because its name is read without a check.
            if(eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // For the primary output, the rereads are the 4 mA and 20 mA range values, both
                // sensor limits, the minimum span, the added damping and the flow cutoff.
                ItemCollection dataCollection = new ItemCollection();
                dataCollection.Add(new Item("PrimaryVariableAt4mA"));
                dataCollection.Add(new Item("PrimaryVariableAt20mA"));
                dataCollection.Add(new Item("PrimaryLowerSensorLimit"));
                dataCollection.Add(new Item("PrimaryUpperSensorLimit"));
                dataCollection.Add(new Item("PrimaryMinimumSpan"));
                dataCollection.Add(new Item("AddedDampingOnPrimaryMaOutput"));
                dataCollection.Add(new Item("FlowCutoffForPrimaryMaOutput"));
                _DeviceWidget.RefreshAsync(dataCollection);
            }
            // The secondary list has the same seven roles as the primary one, under its own item
            // names.
            if (eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {
                ItemCollection dataCollection = new ItemCollection();
                dataCollection.Add(new Item("SecondaryVariableAt4mA"));
                dataCollection.Add(new Item("SecondaryVariableAt20mA"));
                dataCollection.Add(new Item("SecondaryLowerSensorLimit"));
                dataCollection.Add(new Item("SecondaryUpperSensorLimit"));
                dataCollection.Add(new Item("SecondaryMinimumSpan"));
                dataCollection.Add(new Item("AddedDampingOnSecondaryMaOutput"));
                dataCollection.Add(new Item("FlowCutoffForSecondaryMaOutput"));
                _DeviceWidget.RefreshAsync(dataCollection);
            }
            // The tertiary list also has seven items, but its range value names follow a different
            // pattern from the primary and secondary ones.
            if (eventArgs.Item.Name == "TertiaryMAOSource")
            {
                ItemCollection dataCollection = new ItemCollection();
                dataCollection.Add(new Item("LowerRangeValuema3"));
                dataCollection.Add(new Item("Upperrangevaluema3"));
                dataCollection.Add(new Item("TertiaryLowerSensorLimit"));
                dataCollection.Add(new Item("TertiaryUpperSensorLimit"));
                dataCollection.Add(new Item("TertiaryMinimumSpan"));
                dataCollection.Add(new Item("TertiaryMAODamping"));
                dataCollection.Add(new Item("TertiaryMAOCutoff"));
                _DeviceWidget.RefreshAsync(dataCollection);
            }
            if (eventArgs.Item.Name == "MilliampInputSource")
            {
                ItemCollection dataCollection = new ItemCollection();
                // The mA input only has its two range endpoints reread.
                dataCollection.Add(new Item("mAISourceValueAt4mA"));
                dataCollection.Add(new Item("mAISourceValueAt20mA"));
                _DeviceWidget.RefreshAsync(dataCollection);
            }
            // Both frequency outputs reread three items: the flow rate factor, pulses per unit and
            // units per pulse.
            if (eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
            {
                ItemCollection dataCollection = new ItemCollection();
                dataCollection.Add(new Item("FO2FlowRateFactor"));
                dataCollection.Add(new Item("FO2PulsesPerUnit"));
                dataCollection.Add(new Item("FO2UnitsPerPulse"));
                _DeviceWidget.RefreshAsync(dataCollection);
            }
            if(eventArgs.Item.Name == "FreqPulseOutputVariableCode")
            {
                ItemCollection dataCollection = new ItemCollection();
                dataCollection.Add(new Item("FrequencyOutputFlowrate"));
                dataCollection.Add(new Item("FrequencyOutputPulsesPerUnit"));
                dataCollection.Add(new Item("FrequencyOutputUnitsPerPulse"));
                _DeviceWidget.RefreshAsync(dataCollection);
            }
            
        }

        /// After Write Items.
        public override void AfterWriteItems(Object source, SOLRELIO.Client.ResultItemsEventArgs eventArgs)
        {
            // This guard also covers the base handler, so when the widget or either device
            // reference is missing, base.AfterWriteItems does not run.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || this.Device == null)
            {
                _Log.Error("MAOutputMediators :: AfterWriteItems :verification value is Null");
                return;
            }
            // The base handler runs before the reread is queued.
            base.AfterWriteItems(source, eventArgs);
            if (eventArgs != null && eventArgs.ItemResultCollection != null)
            {
                // Written item names are gathered into one collection, so all the matching rereads
                // go out in a single request.
                ItemCollection iWriteItems = new ItemCollection();
                foreach (ItemResult iResult in eventArgs.ItemResultCollection)
                {
                    // MAIDamping is matched here too, though none of the source lists in
                    // UpdateRelatedItems contain it.
                    if (iResult.Name == ("AddedDampingOnPrimaryMaOutput") || iResult.Name == ("AddedDampingOnSecondaryMaOutput")
                        || iResult.Name == ("TertiaryMAODamping") || iResult.Name == ("MAIDamping"))
                    {
                        // A new Item made from the name only is added, so the refresh reads the
                        // stored value back from the device.
                        iWriteItems.Add(new Item(iResult.Name));
                    }
                }
                // No refresh is sent when none of the written items is a damping item.
                if (iWriteItems.Count > 0)
                {
                    _DeviceWidget.RefreshAsync(iWriteItems);
                }
            }
        }

        /// <summary>
        /// Updates the units.
        /// </summary>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {

            // The unit definitions come from this.Device, so that reference is checked as well as
            // the widget's device.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || this.Device == null)
            {
                _Log.Error("MAOutputMediators :: UpdateUnits :verification value is Null");
                return;
            }

            // Each of the six blocks tests the name on its own, and a name can match at most one
            // of them. For example, a call for SecondaryVariableCodeHART logs the "Failed to get"
            // debug line for the five other names, while a match whose definition is missing logs
            // nothing.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // An item that is not an EnumDataItem casts to null and is skipped without a log.
                EnumDataItem eData = eventArgs.Item as EnumDataItem;
                if (eData != null && eData.CurrentEnumDataValue != null)
                {
                    // The unit comes from the definition of the selected variable. If no
                    // definition is found, the fields keep their old unit.
                    VariableDefinition mDef = Device.GetVariableDefinition(eData.CurrentEnumDataValue.Name);
                    // The selected enum value's name is used as the variable name for the
                    // definition lookup.
                    if (mDef != null)
                    {
                        SetUnitDataItemForItem("PrimaryVariableAt4mA", mDef.Unit);
                        SetUnitDataItemForItem("PrimaryVariableAt20mA", mDef.Unit);
                        SetUnitDataItemForItem("PrimaryLowerSensorLimit", mDef.Unit);
                        SetUnitDataItemForItem("PrimaryUpperSensorLimit", mDef.Unit);
                        SetUnitDataItemForItem("PrimaryMinimumSpan", mDef.Unit);
                        // The added damping field is left out of this list.
                        SetUnitDataItemForItem("FlowCutoffForPrimaryMaOutput", mDef.Unit);
                        
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get PrimaryMAOVariableCode value");
            }
            // The secondary output sets units on the same six roles as the primary one.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {
                EnumDataItem eData = eventArgs.Item as EnumDataItem;
                if (eData != null && eData.CurrentEnumDataValue != null)
                {
                    VariableDefinition mDef = Device.GetVariableDefinition(eData.CurrentEnumDataValue.Name);
                    if (mDef != null)
                    {
                        SetUnitDataItemForItem("SecondaryVariableAt4mA", mDef.Unit);
                        SetUnitDataItemForItem("SecondaryVariableAt20mA", mDef.Unit);
                        SetUnitDataItemForItem("SecondaryLowerSensorLimit", mDef.Unit);
                        SetUnitDataItemForItem("SecondaryUpperSensorLimit", mDef.Unit);
                        SetUnitDataItemForItem("SecondaryMinimumSpan", mDef.Unit);
                        SetUnitDataItemForItem("FlowCutoffForSecondaryMaOutput", mDef.Unit);
                        
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get SecondaryVariableCodeHART value");
            }
            // The tertiary output sets units on six items: both range values, both sensor limits,
            // the span and the cutoff.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "TertiaryMAOSource")
            {
                EnumDataItem eData = eventArgs.Item as EnumDataItem;
                if (eData != null && eData.CurrentEnumDataValue != null)
                {
                    VariableDefinition mDef = Device.GetVariableDefinition(eData.CurrentEnumDataValue.Name);
                    if (mDef != null)
                    {
                        SetUnitDataItemForItem("LowerRangeValuema3", mDef.Unit);
                        SetUnitDataItemForItem("Upperrangevaluema3", mDef.Unit);
                        SetUnitDataItemForItem("TertiaryLowerSensorLimit", mDef.Unit);
                        SetUnitDataItemForItem("TertiaryUpperSensorLimit", mDef.Unit);
                        SetUnitDataItemForItem("TertiaryMinimumSpan", mDef.Unit);
                        SetUnitDataItemForItem("TertiaryMAOCutoff", mDef.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get TertiaryMAOSource value");
            }
            // The mA input sets units only on its two range values.
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "MilliampInputSource")
            {
                EnumDataItem eData = eventArgs.Item as EnumDataItem;
                if (eData != null && eData.CurrentEnumDataValue != null)
                {
                    VariableDefinition mDef = Device.GetVariableDefinition(eData.CurrentEnumDataValue.Name);
                    if (mDef != null)
                    {
                        SetUnitDataItemForItem("mAISourceValueAt4mA", mDef.Unit);
                        SetUnitDataItemForItem("mAISourceValueAt20mA", mDef.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get MilliampInputSource value");
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
            {
                EnumDataItem eData = eventArgs.Item as EnumDataItem;
                if (eData != null && eData.CurrentEnumDataValue != null)
                {
                    VariableDefinition mDef = Device.GetVariableDefinition(eData.CurrentEnumDataValue.Name);
                    if (mDef != null)
                    {
                        // Only the flow rate factor field takes the variable's unit. The
                        // pulses-per-unit and units-per-pulse fields are left unchanged.
                        SetUnitDataItemForItem("FO2FlowRateFactor", mDef.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get SecondaryfrequencyOutputSource value");
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "FreqPulseOutputVariableCode")
            {
                EnumDataItem eData = eventArgs.Item as EnumDataItem;
                if (eData != null && eData.CurrentEnumDataValue != null)
                {
                    VariableDefinition mDef = Device.GetVariableDefinition(eData.CurrentEnumDataValue.Name);
                    if (mDef != null)
                    {
                        SetUnitDataItemForItem("FrequencyOutputFlowrate", mDef.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get FreqPulseOutputVariableCode value");
            }
        }
        /// <summary>
        /// Sets the unit data item for item.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="unit">The unit.</param>
        private void SetUnitDataItemForItem(String itemName, String unit)
        {
            // The same guard as UpdateUnits, repeated because this method looks controls up on its
            // own.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || this.Device == null)
            {
                _Log.Error("MAOutputMediators :: SetUnitDataItemForItem :verification value is Null");
                return;
            }
            // The control is found by the item's name, so each unit goes to the control that
            // shares that name.
            IControl control = _DeviceWidget.GetControl(itemName);
            // Controls that are not TextControl instances are skipped, since only a TextControl
            // takes a unit data item here.
            if ((control != null) && (control is TextControl))
            {
                TextControl numericControl = control as TextControl;
                if (numericControl != null)
                {
                    // A null or empty unit is passed on as an empty string, which replaces any
                    // earlier unit.
                    if (!string.IsNullOrEmpty(unit))
                        numericControl.SetUnitDataItem(unit);
                    else
                        numericControl.SetUnitDataItem("");
                }
            }
        }
        /// <summary>
        /// Sets the state of the method button.
        /// </summary>
        private void SetMethodButtonState(string controlName)
        {
            // unitName stays empty when the item is not an enum, or when the definition or its
            // unit is missing. The else branch below then disables the method button.
            string unitName = String.Empty;
            EnumDataItem item = _DeviceWidget.GetItem(controlName) as EnumDataItem;
            if (item != null && item.CurrentEnumDataValue != null)
            {
                // This lookup uses the widget's device, while UpdateUnits uses this.Device.
                var variableDefinition = _DeviceWidget.Device.GetVariableDefinition(item.CurrentEnumDataValue.Name);
                if (variableDefinition != null && variableDefinition.Unit != null)
                {
                    // The unit text is used as a name to look up among the hot items.
                    unitName = variableDefinition.Unit.ToString();
                }
            }
            // Both branches below can only disable the button. It is disabled when there are no
            // hot items, when no unit was found, or when the hot items lack all five fault names
            // and the unit name.
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            if (hotItems != null && !(String.IsNullOrEmpty(unitName)))
            {
                // This condition is true only when every listed name is absent.
                if (!(hotItems.Contains("PrimaryOutputFaultCode")
                    || hotItems.Contains("SecondaryOutputFaultCode")
                    || hotItems.Contains("TertiaryMAOFaultIndication")
                    || hotItems.Contains("FrequencyOutputFaultCode")
                    || hotItems.Contains("FO2FaultIndication")
                    || hotItems.Contains(unitName)))
                {
                    (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.Disable);
                }
            }
            else
            {
                (_DeviceWidget.Widget as MethodWidget).SetButtonState(MethodPageButtonState.Disable);
            }
        }
        /// <summary>
        /// Enables the disable control based on enum type.
        /// </summary>
        /// <param name="enumType">Type of the enum.</param>
        /// <param name="controlName">Name of the control.</param>
        private void EnableDisableControl(Int32 enumType, String controlName)
        {
            // All three references are checked, though only the widget is used after this guard.
            if (Device == null || _DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAOutputMediators :: EnableDisableControl() : Device or _DeviceWidget or _DeviceWidget.Device is NULL");
                return;
            }
            // A missing control is logged with its name and leaves visibility unchanged.
            IControl control = _DeviceWidget.GetControl(controlName);
            if (control == null)
            {
                _Log.Error(string.Format("MAOutputMediators :: EnableDisableControl : Failed to get the control {0}", controlName));
                return;
            }
            // This code list is shorter than the one in MAODirectionMediator. For example, codes
            // 73, 75, 78 and 81 show the direction control there, but here they reach the default
            // case and leave the control as it is.
            switch (enumType)
            {
                // Codes 0, 5, 16, 23, 26, 29, 62 and 91 show the control. Unlike
                // MAODirectionMediator, no group is shown with it.
                case 0:
                case 5:
                case 16:
                case 23:
                case 26:
                case 29:
                case 62:
                case 91:
                    _DeviceWidget.ShowControl(control);
                    break;
                // Codes 74, 79 and 205, which hide the direction control in MAODirectionMediator,
                // are missing from this hide list.
                case 1:
                case 3:
                case 15:
                case 19:
                case 20:
                case 21:
                case 22:
                case 32:
                case 47:
                case 53:
                case 55:
                case 56:
                case 207:
                case 208:
                case 219:
                case 228:
                    _DeviceWidget.HideControl(control);
                    break;
                // Any other code, such as 2 or 73, leaves the control's visibility as the previous
                // code set it.
                default:
                    break;
            }
        }
    }
}
