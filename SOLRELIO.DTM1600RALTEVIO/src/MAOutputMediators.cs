/*
 * Keeps the unit labels and dependent values of mA output, mA input and frequency output settings
 * in step with six selector items, each of which chooses the variable an output carries. On the
 * first error-free subscription response, AfterSubscribe wraps the widget's current item for each
 * selector present in the response and passes it to UpdateUnits. UpdateUnits looks up the variable
 * definition named by the selector's current enum entry and writes its unit onto the related text
 * controls through SetUnitDataItemForItem. UpdateRelatedItems maps the same selectors to lists of
 * items to re-read, and AfterWriteItems re-reads damping items after they are written.
 * _IsPVUnitUpdated is the class's only own state.
 */
using System;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using NLog;
 
namespace SOLRELIO.DTM1600RALTEVIO
{
    class MAOutputMediators : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// Set once the first valid subscription response has been handled. Nothing here resets it,
        /// so AfterSubscribe pushes units only once per mediator instance.
        /// </summary>
        bool _IsPVUnitUpdated = false;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="Controller"></param>
        /// <param name="widgetDefinition"></param>
        /// <param name="logger"></param>
        public MAOutputMediators(string name, IWidgetController Controller, SOLRELIO.Common.WidgetDefinition widgetDefinition, Logger logger)
                               : base(name, Controller, widgetDefinition, logger)
        {
            // Only the logger is kept here; the controller goes to the base class.
            _Log = logger;
        }
        #endregion

        #region Overrided Member
        /// <summary>
        /// Actions to be taken after subscribing to item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handler runs before the guards, so it sees every response, including the
            // ones rejected below.
            base.AfterSubscribe(sender, eventArgs);

            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAOutputMediators :: AfterSubscribe :  Verification value is Null");
                return;
            }
            // Responses with an error status are rejected before the flag is set, so a failed
            // subscription does not use up the one-time unit update.
            if(eventArgs == null || eventArgs.Response == null || eventArgs.Response.ResultCollection == null || SOLRELIO.Common.StatusCode.IsError(eventArgs.Response.Status))
            {
                _Log.Error("MAOutputMediators :: AfterSubscribe :  Response value is Null");
                return;
            }

            if (!_IsPVUnitUpdated)
            {
                // The flag is set before any selector is checked, so even if none of the six names
                // is in this response, later responses will not retry the update.
                _IsPVUnitUpdated = true;

                // The primary and HART secondary codes are checked independently, so a response
                // containing both updates both groups of units.
                if (eventArgs.Response.ResultCollection.Contains("PrimaryMAOVariableCode"))
                {
                    // The item passed on is the widget's own stored item, not the response entry.
                    // Contains only decides whether this selector took part in the subscription.
                    DataItemEventArgs args = new DataItemEventArgs(_DeviceWidget.GetItem("PrimaryMAOVariableCode"));
                    UpdateUnits(args);
                }
                if (eventArgs.Response.ResultCollection.Contains("SecondaryVariableCodeHART"))
                {
                    DataItemEventArgs args = new DataItemEventArgs(_DeviceWidget.GetItem("SecondaryVariableCodeHART"));
                    UpdateUnits(args);
                }
                if (eventArgs.Response.ResultCollection.Contains("TertiaryMAOSource"))
                {
                    DataItemEventArgs args = new DataItemEventArgs(_DeviceWidget.GetItem("TertiaryMAOSource"));
                    UpdateUnits(args);
                }
                if (eventArgs.Response.ResultCollection.Contains("MilliampInputSource"))
                {
                    DataItemEventArgs args = new DataItemEventArgs(_DeviceWidget.GetItem("MilliampInputSource"));
                    UpdateUnits(args);
                }               
                // The two frequency-output selectors are handled the same way, each only when it
                // appears in this response.
                if (eventArgs.Response.ResultCollection.Contains("SecondaryfrequencyOutputSource"))
                {
                    DataItemEventArgs args = new DataItemEventArgs(_DeviceWidget.GetItem("SecondaryfrequencyOutputSource"));
                    UpdateUnits(args);
                }
                if (eventArgs.Response.ResultCollection.Contains("FreqPulseOutputVariableCode1"))                 {
                    DataItemEventArgs args = new DataItemEventArgs(_DeviceWidget.GetItem("FreqPulseOutputVariableCode1"));
                    UpdateUnits(args);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// To update the related items to selected item 
        /// </summary>
        /// <param name="eventArgs"></param>
        private void UpdateRelatedItems(DataItemEventArgs eventArgs)
        {
            // Each selector name has its own list of dependent items, and only the list whose name
            // matches eventArgs.Item.Name is refreshed. An unknown name refreshes nothing.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("MAOutputMediators :: UpdateRelatedItems :verification value is Null");
                return;
            }
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // Seven primary items are re-read: the 4 mA and 20 mA values, both sensor limits,
                // the minimum span, damping and flow cutoff. UpdateUnits gives a unit to all of
                // them except the damping item.
                ItemCollection MAOPVArray = new ItemCollection();
                MAOPVArray.Add(new Item("PrimaryVariableAt4mA"));
                MAOPVArray.Add(new Item("PrimaryVariableAt20mA"));
                MAOPVArray.Add(new Item("PrimaryLowerSensorLimit"));
                MAOPVArray.Add(new Item("PrimaryUpperSensorLimit"));
                MAOPVArray.Add(new Item("PrimaryMinimumSpan"));
                MAOPVArray.Add(new Item("AddedDampingOnPrimaryMaOutput"));
                MAOPVArray.Add(new Item("FlowCutoffForPrimaryMaOutput"));
                // The whole list goes to RefreshAsync in one call, so the seven items are
                // requested together.
                _DeviceWidget.RefreshAsync(MAOPVArray, 0);
            }
            if (eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {
                ItemCollection SecVariable = new ItemCollection();
                SecVariable.Add(new Item("SecondaryVariableAt4mA"));
                SecVariable.Add(new Item("SecondaryVariableAt20mA"));
                SecVariable.Add(new Item("SecondaryLowerSensorLimit"));
                SecVariable.Add(new Item("SecondaryUpperSensorLimit"));
                SecVariable.Add(new Item("SecondaryMinimumSpan"));
                SecVariable.Add(new Item("AddedDampingOnSecondaryMaOutput"));
                SecVariable.Add(new Item("FlowCutoffForSecondaryMaOutput"));
                _DeviceWidget.RefreshAsync(SecVariable, 0);
            }
            if (eventArgs.Item.Name == "TertiaryMAOSource")
            {
                // Tertiary items follow the same seven-item pattern as primary and secondary, and
                // damping is again the one member that gets no unit.
                ItemCollection Source = new ItemCollection();
                Source.Add(new Item("LowerRangeValuema3"));
                Source.Add(new Item("Upperrangevaluema3"));
                Source.Add(new Item("TertiaryLowerSensorLimit"));
                Source.Add(new Item("TertiaryUpperSensorLimit"));
                Source.Add(new Item("TertiaryMinimumSpan"));
                Source.Add(new Item("TertiaryMAODamping"));
                Source.Add(new Item("TertiaryMAOCutoff"));
                _DeviceWidget.RefreshAsync(Source, 0);
            }
            // The mA input selector has only its two range-end values as dependents.
            if (eventArgs.Item.Name == "MilliampInputSource")
            {
                ItemCollection Milliampsource = new ItemCollection();
                Milliampsource.Add(new Item("mAISourceValueAt4mA"));
                Milliampsource.Add(new Item("mAISourceValueAt20mA"));
                _DeviceWidget.RefreshAsync(Milliampsource, 0);
            }
            if (eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
            {
                // Three frequency output items are re-read here, but UpdateUnits gives a unit only
                // to FO2FlowRateFactor.
                ItemCollection FOsource = new ItemCollection();
                FOsource.Add(new Item("FO2FlowRateFactor"));
                FOsource.Add(new Item("FO2PulsesPerUnit"));
                FOsource.Add(new Item("FO2UnitsPerPulse"));
                _DeviceWidget.RefreshAsync(FOsource, 0);
            }
            if (eventArgs.Item.Name == "FreqPulseOutputVariableCode1")
            {
               // The same holds for the first frequency output: three items are refreshed, and
               // only FrequencyOutputFlowrate gets a unit.
               ItemCollection FPOsource = new ItemCollection();
                FPOsource.Add(new Item("FrequencyOutputFlowrate"));
                FPOsource.Add(new Item("FrequencyOutputPulsesPerUnit"));
                FPOsource.Add(new Item("FrequencyOutputUnitsPerPulse"));
                _DeviceWidget.RefreshAsync(FPOsource, 0);
            }
        }

        /// <summary>
        /// To perform action after writing the value
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterWriteItems(object source, SOLRELIO.Client.ResultItemsEventArgs eventArgs)
        {
            // The guard comes before the base call, so when the widget or a device is missing, the
            // base AfterWriteItems does not run either.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("MAOutputMediators :: AfterWriteItems :verification value is Null");
                return;
            }
            base.AfterWriteItems(source, eventArgs);
            if (eventArgs != null && eventArgs.ItemResultCollection != null)
            {
                ItemCollection refreshDataItemCollection = new ItemCollection();
                // Only the four damping items are collected from the write results. For example,
                // results for PrimaryVariableAt4mA and TertiaryMAODamping lead to a refresh of
                // TertiaryMAODamping alone.
                foreach (ItemResult result in eventArgs.ItemResultCollection)
                {
                    if ((result.Name == "AddedDampingOnPrimaryMaOutput") || (result.Name == "AddedDampingOnSecondaryMaOutput") ||
                        (result.Name == "TertiaryMAODamping") || (result.Name == "MAIDamping")) 
                    {
                        refreshDataItemCollection.Add(new Item(result.Name));
                    }
                }
                // No refresh is sent for an empty collection, so writes that touch no damping item
                // cause no extra read.
                if (refreshDataItemCollection.Count > 0)
                {
                    _DeviceWidget.RefreshAsync(refreshDataItemCollection, 0);
                }
            }
        }
        
        /// <summary>
        /// To update the unit symbols of all items in the dependent drop sown box
        /// </summary>
        /// <param name="eventArgs"></param>
        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            // Each selector has its own if/else block, so every call runs all six name tests. Only
            // the matching block does work, and each of the other five writes a debug line. A call
            // for PrimaryMAOVariableCode therefore logs five "Failed to get" messages for the
            // other selectors.
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {
                _Log.Error("MAOutputMediators :: UpdateUnits :verification value is Null");
                return;
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // The name of the selector's current enum entry is the key into the device's
                // variable definitions. If the item is not an enum item or has no current entry,
                // no unit changes.
                EnumDataItem PrimaryMAOVariableCodeItem = eventArgs.Item as EnumDataItem;
                if (PrimaryMAOVariableCodeItem != null && PrimaryMAOVariableCodeItem.CurrentEnumDataValue != null)
                {
                    // The unit comes from the chosen variable's definition, so switching the
                    // selector to a variable with another unit relabels all six primary fields in
                    // one pass.
                    SOLRELIO.Common.VariableDefinition variableDefinition = Device.GetVariableDefinition(PrimaryMAOVariableCodeItem.CurrentEnumDataValue.Name);
                    if (variableDefinition != null)
                    {
                        SetUnitDataItemForItem("PrimaryVariableAt4mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryVariableAt20mA", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryLowerSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryUpperSensorLimit", variableDefinition.Unit);
                        SetUnitDataItemForItem("PrimaryMinimumSpan", variableDefinition.Unit);
                        SetUnitDataItemForItem("FlowCutoffForPrimaryMaOutput", variableDefinition.Unit);
                    }
                
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get PrimaryMAOVariableCode value");
            }

            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryVariableCodeHART")
            {
                EnumDataItem SecondaryVariableHARTItem = eventArgs.Item as EnumDataItem;
                if (SecondaryVariableHARTItem.CurrentEnumDataValue != null)
                {
                    // The secondary block mirrors the primary one and labels six of its seven
                    // refreshed items with the selected variable's unit.
                    SOLRELIO.Common.VariableDefinition SecondaryVariableDefinition = Device.GetVariableDefinition(SecondaryVariableHARTItem.CurrentEnumDataValue.Name);
                    if (SecondaryVariableDefinition != null)
                    {
                        SetUnitDataItemForItem("SecondaryVariableAt4mA", SecondaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryVariableAt20mA", SecondaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryLowerSensorLimit", SecondaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryUpperSensorLimit", SecondaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("SecondaryMinimumSpan", SecondaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("FlowCutoffForSecondaryMaOutput", SecondaryVariableDefinition.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get SecondaryVariableCodeHART value");
            }


            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "TertiaryMAOSource")
            {
                EnumDataItem TertiaryVariableHARTItem = eventArgs.Item as EnumDataItem;
                if (TertiaryVariableHARTItem != null && TertiaryVariableHARTItem.CurrentEnumDataValue != null)
                {
                    SOLRELIO.Common.VariableDefinition TertiaryVariableDefinition = Device.GetVariableDefinition(TertiaryVariableHARTItem.CurrentEnumDataValue.Name);
                    if (TertiaryVariableDefinition != null)
                    {
                        SetUnitDataItemForItem("LowerRangeValuema3", TertiaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("Upperrangevaluema3", TertiaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryLowerSensorLimit", TertiaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryUpperSensorLimit", TertiaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryMinimumSpan", TertiaryVariableDefinition.Unit);
                        SetUnitDataItemForItem("TertiaryMAOCutoff", TertiaryVariableDefinition.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get TertiaryMAOSource value");
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "MilliampInputSource")
            {
                EnumDataItem MilliampInputSource = eventArgs.Item as EnumDataItem;
                if (MilliampInputSource != null && MilliampInputSource.CurrentEnumDataValue != null)
                {
                    // The mA input selector drives only the units of its 4 mA and 20 mA values.
                    SOLRELIO.Common.VariableDefinition VariableCodeDefinition = Device.GetVariableDefinition(MilliampInputSource.CurrentEnumDataValue.Name);
                    if (VariableCodeDefinition != null)
                    {
                        SetUnitDataItemForItem("mAISourceValueAt4mA", VariableCodeDefinition.Unit);
                        SetUnitDataItemForItem("mAISourceValueAt20mA", VariableCodeDefinition.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get MilliampInputSource value");
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "SecondaryfrequencyOutputSource")
            {
                EnumDataItem FOSource = eventArgs.Item as EnumDataItem;
                if (FOSource != null && FOSource.CurrentEnumDataValue != null)
                {
                    SOLRELIO.Common.VariableDefinition FOSourceDefinition = Device.GetVariableDefinition(FOSource.CurrentEnumDataValue.Name);
                    if (FOSourceDefinition != null)
                    {
                        // For the second frequency output, only the flow-rate factor gets a unit.
                        // UpdateUnits does not touch the pulses-per-unit and units-per-pulse
                        // fields.
                        SetUnitDataItemForItem("FO2FlowRateFactor", FOSourceDefinition.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get SecondaryfrequencyOutputSource value");
            }
            if (eventArgs != null && eventArgs.Item != null && eventArgs.Item.Name == "FreqPulseOutputVariableCode1")
            {
                EnumDataItem FPOSource = eventArgs.Item as EnumDataItem;
                if (FPOSource != null && FPOSource.CurrentEnumDataValue != null)
                {
                    SOLRELIO.Common.VariableDefinition FPOSourceDefinition = Device.GetVariableDefinition(FPOSource.CurrentEnumDataValue.Name);
                    if (FPOSourceDefinition != null)
                    {
                        // Likewise, only the flow-rate item of the first frequency output takes
                        // its unit from the selected source.
                        SetUnitDataItemForItem("FrequencyOutputFlowrate", FPOSourceDefinition.Unit);
                    }
                }
            }
            else
            {
                _Log.Debug("MAOutputMediators :: UpdateUnits : Failed to get FreqPulseOutputVariableCode value");
            }
            
        }

        /// <summary>
        /// Set the Unit for the given item
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="unit"></param>
        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null || Device == null)
            {

                _Log.Error("MAOutputMediators :: SetUnitDataItemForItem :verification value is Null");
                return;
            }
            // The control is looked up under the item's name, so every name passed in must match a
            // control name in the widget.
            IControl control = _DeviceWidget.GetControl(itemName);
            // Only controls that are a TextControl get a unit. A missing control or any other
            // control type is skipped without logging.
            if (control != null && control is TextControl)
            {
                TextControl textControl = control as TextControl;
                if (textControl != null)
                {
                    // A null or empty unit is passed on as an empty string, so SetUnitDataItem
                    // always receives a non-null string.
                    if (!String.IsNullOrEmpty(unit))
                    {
                        textControl.SetUnitDataItem(unit);
                    }
                    else
                    {
                        textControl.SetUnitDataItem("");
                    }
                }
            }
        }
        #endregion 
    }
}
