/*
 * Turns one enumeration-typed device variable into a list of labelled choices and tracks which
 * choice matches its raw value. AttachEnumeration, called from the constructor when the definition
 * names an enumeration, clears the list. RefreshEnumItems then rebuilds it from an
 * EnumerationDefinition: it keeps entries that pass the device's feature-set filter, converts
 * their values to the variable's data type and localizes their labels. Raw values come from the
 * device (SetDeviceValue, ForceSetDeviceValue, SetValue) or from the user (SetUserValue,
 * SetManualValue). They are matched to an item by value string, alternate value, text or name, and
 * CurrentEnumDataValue holds the match. GetFormatedText turns the value back into display text.
 * For two output-unit variables it can follow a chain of other variable definitions and
 * synchronous device reads.
 */
using System;
using System.Globalization;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SOLRELIO.Data
{
    /// <summary>
    /// An EnumDataItem wraps a collection of EnumVariable values.
    /// It manages a list  for one equipment tag.
    ///     
    /// notes:
    ///     - shortname or description shown by it dependent(take from device?).
    ///       This class does not know about shortname or description
    /// </summary>
    public class EnumDataItem : DataItem
    {
        /// <summary>
        /// The definition last passed to AttachEnumeration. RefreshEnumItems builds items from it
        /// and OnCultureChanged reattaches it. While it is null, refreshing adds no items.
        /// </summary>
        protected EnumerationDefinition _EnumerationDefinition;
        /// <summary>
        /// Backing field of CurrentEnumDataValue, also reachable directly because it is public. It
        /// holds the selected item, or null when no item matches the value or the list was cleared.
        /// </summary>
        public EnumItem _CurrentEnumDataValue = null;

        public EnumDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Logger = logger;
            // The collection must exist before AttachEnumeration runs, because its first step,
            // RemoveAllEnumItems, clears it.
            Enumeration = new Enumeration();

            // Definition.Enum names an enumeration in the device configuration. Without one, the
            // list stays empty until AttachEnumeration is called from outside.
            if (!string.IsNullOrEmpty(Definition.Enum))
            {
                EnumerationDefinition enumDefinition = _Device.FDADeviceConfiguration.GetEnumeration(Definition.Enum);
                AttachEnumeration(enumDefinition);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // On explicit disposal, each item first loses the visibility handler so it no longer
            // calls back into this object, then is disposed. The collection and the selection are
            // then disposed and nulled before the base class cleans up.
            if (disposing)
            {
                if (Enumeration != null)
                {
                    foreach (var enumItem in Enumeration)
                    {
                        if (enumItem != null)
                        {
                            enumItem.PropertyChanged -= new PropertyChangedEventHandler(dataValue_PropertyChanged);
                            enumItem.Dispose();
                        }
                    }
                    Enumeration.Dispose();
                    Enumeration = null;
                }

                if (_CurrentEnumDataValue != null)
                {
                    _CurrentEnumDataValue.Dispose();
                    _CurrentEnumDataValue = null;
                }

                _EnumerationDefinition = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Attachment of enumeration definition to data item. Clears the existing enum item collection
        /// & refreshes with new enum items and current selected item.
        /// </summary>
        /// <param name="enumerationDefinition">EnumerationDefinition - Enumeration Definition to attach</param>
        public virtual void AttachEnumeration(EnumerationDefinition enumerationDefinition)
        {
            // Clearing first keeps items of an earlier definition out of the new list. It also
            // resets the selection, so the rebuilt list starts with nothing selected.
            RemoveAllEnumItems(); // clears prevous enum items, if any
            _EnumerationDefinition = enumerationDefinition;
            RefreshEnumItems();
            // Raised only after the rebuild, so anything reacting to it sees the complete list.
            OnPropertyChanged("Enumeration");
        }

        public override void OnCultureChanged(string culture)
        {
            // Reattaching the same definition reads every label and prefix through the resource
            // provider again, so the item texts follow the new culture. The current selection is
            // cleared along the way.
            AttachEnumeration(_EnumerationDefinition);
        }

        /// <summary>
        /// The full list, hidden items included; ToArray returns only the visible ones. Dispose
        /// sets it to null.
        /// </summary>
        public Enumeration Enumeration { get; set; }
        
        public override string GetFormatedText()
        {
            // Returns display text for the raw Value, or an empty string when there is no value or
            // no device. For example, Value 2 with an item whose value is 2 and text "Liters"
            // gives "Liters". With no matching item, or after a logged exception, the raw string
            // "2" is returned.
            if (Value == null || _Device == null)
            {
                return string.Empty;
            }

            try
            {
                // The first item whose value string equals Value's string decides the result;
                // later items with the same value are never reached.
                foreach (EnumItem enumItem in Enumeration)
                {
                    if (enumItem.Value.ToString() == Value.ToString())
                    {
                        // Only these four raw codes, together with the two output-unit names
                        // checked next, take the long path that resolves the unit from other
                        // device variables. Every other match returns the item's text at once.
                        if (Value.ToString() == "253" || Value.ToString() == "255" ||
                            Value.ToString() == "171" || Value.ToString() == "170")
                        {
                            if (Name == "PrimaryMAOutputUnit" || Name == "SecondaryMAOutputUnit")
                            {
                                // The chain starts at this variable's own definition. Its
                                // SpecialUnit names a second variable whose current value selects,
                                // through that variable's enumeration, which variable defines the
                                // unit. Any missing link falls back to the item text.
                                VariableDefinition baseVariable = _Device.GetVariableDefinition(Name);
                                if (baseVariable == null)
                                {
                                    return enumItem.Text;
                                }

                                if (baseVariable.SpecialUnit == null || string.IsNullOrEmpty(baseVariable.SpecialUnit))
                                {
                                    return enumItem.Text;
                                }

                                // The second variable's existing value is used, not a fresh read.
                                // If it has no value yet, the chain stops and the item text is
                                // returned.
                                IVariable special = _Device.GetOrCreateVariable(baseVariable.SpecialUnit);
                                if (special != null && special.Value != null)
                                {
                                    VariableDefinition specialVariable =
                                        _Device.GetVariableDefinition(baseVariable.SpecialUnit);
                                    if (specialVariable != null && specialVariable is EnumVariableDefinition)
                                    {
                                        if (string.IsNullOrEmpty(specialVariable.Enum))
                                        {
                                            return enumItem.Text;
                                        }

                                        EnumerationDefinition ed = _Device.GetEnumeration(specialVariable.Enum);
                                        if (ed != null)
                                        {
                                            // Maps the second variable's current value to an entry
                                            // of its enumeration. The entry's Name is then treated
                                            // as the name of another variable definition.
                                            EnumItemDefinition eid = ed.GetItemMatchingValue(special.Value.ToString());
                                            if (eid != null && !string.IsNullOrEmpty(eid.Name))
                                            {
                                                // For the raw code 170, a viscosity entry needs no
                                                // further lookup, and the localized "PascalSeconds"
                                                // string is returned directly.
                                                if (Value.ToString() == "170")
                                                {
                                                    //check matching formula & return corresponding dynviscosity text from the library
                                                    if (eid.Name == "PrimaryRefferedViscosity" || eid.Name == "SecondaryRefferedViscosity")
                                                    {
                                                        return _Device.ResourceProvider.GetString("PascalSeconds");
                                                    }
                                                }

                                                // The named variable's Unit gives the definition of
                                                // the variable that carries the unit. Which of the
                                                // branches below runs depends on that definition and
                                                // on the second variable's value.
                                                VariableDefinition specialUnitVariable = _Device.GetVariableDefinition(eid.Name);
                                                if (specialUnitVariable != null && !string.IsNullOrEmpty(specialUnitVariable.Unit))
                                                {
                                                    VariableDefinition unitVariable =
                                                        _Device.GetVariableDefinition(specialUnitVariable.Unit);

                                                    if (unitVariable == null)
                                                    {
                                                        return enumItem.Text;
                                                    }

                                                    // For these two values of the second variable, the
                                                    // unit variable is read from the device
                                                    // synchronously at priority 1. The call waits for
                                                    // the reply, so formatting uses a fresh reading
                                                    // rather than a cached one.
                                                    if (special.Value.ToString() == "186" || special.Value.ToString() == "162")
                                                    {
                                                        ItemCollection readItems = new ItemCollection { new Item(specialUnitVariable.Unit) };
                                                        DiagnosticInfoCollection diagnosticInfoCollection;
                                                        ItemValueResultCollection readResult = _Device.ReadSync(
                                                            new OperationContext { Priority = 1 }, readItems,
                                                            out diagnosticInfoCollection);

                                                        // A failed read or a missing device or resource
                                                        // provider ends the chain with the item text.
                                                        if (readResult == null || _Device == null ||
                                                            _Device.ResourceProvider == null)
                                                        {
                                                            return enumItem.Text;
                                                        }

                                                        // The read unit value is mapped through the unit
                                                        // variable's own enumeration to an entry whose Label
                                                        // is a resource key. If any step here finds nothing,
                                                        // control falls through to the label checks below.
                                                        if (readResult.Contains(specialUnitVariable.Unit) &&
                                                            readResult[specialUnitVariable.Unit].Value != null &&
                                                            !string.IsNullOrEmpty(unitVariable.Enum))
                                                        {
                                                            EnumerationDefinition readEd =
                                                                _Device.GetEnumeration(unitVariable.Enum);
                                                            if (readEd != null)
                                                            {
                                                                EnumItemDefinition readEid = readEd.GetItemMatchingValue(
                                                                    readResult[specialUnitVariable.Unit].Value.ToString());
                                                                if (readEid != null && !string.IsNullOrEmpty(readEid.Label) &&
                                                                    readEid.Value != null)
                                                                {
                                                                    // An entry whose numeric Value equals
                                                                    // SpecialDensityUnit.SpecialUnit stands for a
                                                                    // user-defined label. The cached
                                                                    // DEN_DynViscSpecialUnitLabel value is tried first,
                                                                    // then a device read of it, and the localized entry
                                                                    // label last. Any other entry gives its localized
                                                                    // label. A non-numeric entry value makes
                                                                    // Convert.ToInt16 throw, which the outer catch logs.
                                                                    if (Convert.ToInt16(readEid.Value) == (int)SpecialDensityUnit.SpecialUnit)
                                                                    {
                                                                        //custom unit
                                                                        IVariable var = _Device.GetOrCreateVariable(
                                                                            "DEN_DynViscSpecialUnitLabel");

                                                                        if (var != null && var.Value != null)
                                                                        {
                                                                            return var.Value.ToString();
                                                                        }

                                                                        ItemCollection readItemsCol = new ItemCollection
                                                                        {
                                                                            new Item("DEN_DynViscSpecialUnitLabel")
                                                                        };

                                                                        // The second read reuses readResult and the
                                                                        // diagnostics variable. Only the label item is
                                                                        // requested, so the earlier unit reading is no
                                                                        // longer needed.
                                                                        readResult = _Device.ReadSync(
                                                                            new OperationContext { Priority = 1 }, readItemsCol,
                                                                            out diagnosticInfoCollection);

                                                                        if (readResult == null)
                                                                        {
                                                                            return _Device.ResourceProvider.GetString(
                                                                                readEid.Label);
                                                                        }

                                                                        if (readResult.Contains("DEN_DynViscSpecialUnitLabel") &&
                                                                            readResult["DEN_DynViscSpecialUnitLabel"].Value !=
                                                                                null)
                                                                        {
                                                                            return readResult["DEN_DynViscSpecialUnitLabel"].Value
                                                                                .ToString();
                                                                        }

                                                                        return _Device.ResourceProvider.GetString(readEid.Label);
                                                                    }
                                                                    else
                                                                    {
                                                                        return _Device.ResourceProvider.GetString(readEid.Label);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Reached when the special-value block did not
                                                    // return. A unit variable named DEN_SpecialEqnLabel
                                                    // holds label text itself, so its freshly read value
                                                    // is returned as it is. A reply without that value
                                                    // falls through to the item text at the end of the
                                                    // chain.
                                                    if (unitVariable.Name == "DEN_SpecialEqnLabel")
                                                    {
                                                        ItemCollection readItems = new ItemCollection
                                                        {
                                                            new Item(specialUnitVariable.Unit)
                                                        };

                                                        DiagnosticInfoCollection diagnosticInfoCollection;
                                                        ItemValueResultCollection readResult = _Device.ReadSync(
                                                            new OperationContext { Priority = 1 }, readItems,
                                                            out diagnosticInfoCollection);

                                                        if (readResult == null)
                                                        {
                                                            return enumItem.Text;
                                                        }

                                                        if (readResult.Contains(specialUnitVariable.Unit) &&
                                                            readResult[specialUnitVariable.Unit].Value != null)
                                                        {
                                                            return
                                                                readResult[specialUnitVariable.Unit].Value.ToString();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Any other unit variable needs a SpecialUnit
                                                        // companion. Both are read in one request so the two
                                                        // values come from the same reply.
                                                        if (unitVariable == null || string.IsNullOrEmpty(unitVariable.SpecialUnit))
                                                        {
                                                            return enumItem.Text;
                                                        }

                                                        ItemCollection readItems = new ItemCollection
                                                        {
                                                            new Item(specialUnitVariable.Unit),
                                                            new Item(unitVariable.SpecialUnit),
                                                        };

                                                        DiagnosticInfoCollection diagnosticInfoCollection;
                                                        ItemValueResultCollection readResult = _Device.ReadSync(
                                                            new OperationContext { Priority = 1 }, readItems,
                                                            out diagnosticInfoCollection);

                                                        if (readResult == null)
                                                        {
                                                            return enumItem.Text;
                                                        }

                                                        if (readResult.Contains(specialUnitVariable.Unit) &&
                                                            readResult.Contains(unitVariable.SpecialUnit) &&
                                                            readResult[specialUnitVariable.Unit].Value != null &&
                                                            readResult[unitVariable.SpecialUnit].Value != null)
                                                        {
                                                            var result = 0;
                                                            // The unit reading must parse as an int to be
                                                            // compared below. A reading that does not parse,
                                                            // such as a text label, is shown unchanged.
                                                            if (!int.TryParse(
                                                                readResult[specialUnitVariable.Unit].Value.ToString(), out result))
                                                            {
                                                                return readResult[specialUnitVariable.Unit].Value.ToString();
                                                            }

                                                            // When the reading equals SpecialUnit or Reserved,
                                                            // the companion variable's value is the label. For
                                                            // example, a reading equal to
                                                            // SpecialDensityUnit.SpecialUnit returns whatever
                                                            // text the companion holds. Any other reading gives
                                                            // the item text.
                                                            if (result == (int)SpecialDensityUnit.SpecialUnit || result == (int)SpecialDensityUnit.Reserved)
                                                            {
                                                                if (string.IsNullOrEmpty(unitVariable.SpecialUnit))
                                                                {
                                                                    return enumItem.Text;
                                                                }

                                                                return
                                                                    readResult[unitVariable.SpecialUnit].Value.ToString();
                                                            }

                                                            return enumItem.Text;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Catches every case in which the unit chain stopped early without
                                // returning; the matched item's text is used.
                                return enumItem.Text;
                            }

                            return enumItem.Text;
                        }
                        return enumItem.Text;
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Exception("Error while formatting", e);
            }

            // Reached when no item matched or formatting threw, so the raw value string is shown.
            return Value.ToString();
        }

        /// <param name="value">
        /// if its a EnumDataValue - DataValue (DeviceDefinition)            
        /// else 
        ///     Value (DeviceWrapper)                 
        /// </param>    
        public override void SetValue(object value)
        {
            // Selects the item for a value arriving from the device side without touching OldValue
            // or IsHot. An EnumItem argument is taken as the selection directly. Any other value
            // is matched against each item, and the first hit wins. A null argument is rejected by
            // Guard.
            Guard.ArgumentNotNull(value, "value");

            bool bMatchingValueFound = false;

            //if its EnumDataValue
            try
            {
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                    
                }
                else
                {
                     if (Enumeration == null)
                     {
                         _Logger.Error("EnumDataItem :: SetValue :: Enumeration is Null");
                         return;
                     }
                    //if its Value
                    foreach (EnumItem enumItem in Enumeration)
                    {
                        // An item matches on its value string or on its trimmed AlternateValue.
                        // For example, an item with value 4 and AlternateValue " D " matches an
                        // incoming "D".
                        if (enumItem.Value.ToString() == value.ToString() 
                            || ( 
                            enumItem.EnumItemDefinition != null
                            && !string.IsNullOrEmpty(enumItem.EnumItemDefinition.AlternateValue)
                            && enumItem.EnumItemDefinition.AlternateValue.ToString().Trim() == value.ToString().Trim()))
                        {
                            CurrentEnumDataValue = enumItem;
                            _UserValue = CurrentEnumDataValue.Value;
                            bMatchingValueFound = true;
                            break;
                        }
                    }

                    //For Boolean enum values, there is a case,  when device returns 0/1 instead of True/False 
                    if (!bMatchingValueFound && Definition.DataType == "Bool")
                    {
                        try
                        {
                            // Bool items carry bool values whose strings are "True" and "False".
                            // So a reply of 1 maps to "True", and any other unmatched reply, 0
                            // included, maps to "False".
                            var tempValue = "False";
                            if (value.ToString() == "1")
                            {
                                tempValue = "True";
                            }

                            foreach (EnumItem enumItem in Enumeration)
                            {
                                if (enumItem.Value.ToString() == tempValue.ToString())
                                {
                                    CurrentEnumDataValue = enumItem;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    bMatchingValueFound = true;
                                    break;
                                }
                            }

                        }
                        catch (Exception exception)
                        {
                            _Logger.Exception("SetValue Exception occured", exception);
                        }

                    }

                    // With no match, the user value and the selection are both cleared rather than
                    // left at an earlier item.
                    if (!bMatchingValueFound)
                    {
                        _UserValue = null;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Exception("Error in SetValue ", e);
            }
            
            // Both notifications are raised even when a logged exception cut the matching short.
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        public void SetManualValue(object value, bool setHot)
        {
            // Applies a local edit. OldValue keeps the previous user value, and Value is assigned
            // through its property. An EnumItem argument always sets IsHot to true. A raw value
            // matching an item's value string sets IsHot from setHot. A raw value with no match
            // clears the selection and Value and leaves IsHot unchanged. While IsHot is set,
            // SetDeviceValue ignores device updates, so the edit is kept.
            Guard.ArgumentNotNull(value, "value");

            bool bMatchingValueFound = false;

            if (value is EnumItem)
            {
                CurrentEnumDataValue = value as EnumItem;

                OldValue = _UserValue;

                Value = CurrentEnumDataValue.Value;

                IsHot = true;
                return;
            }

            //if its Value
            foreach (EnumItem enumItem in Enumeration)
            {
                if (enumItem.Value.ToString() == value.ToString())
                {
                    CurrentEnumDataValue = enumItem;
                    OldValue = _UserValue;

                    Value = CurrentEnumDataValue.Value;

                    IsHot = setHot;

                    bMatchingValueFound = true;
                    break;
                }
            }

            // A miss still records OldValue, so the previous value stays available after Value
            // becomes null.
            if (!bMatchingValueFound)
            {
                CurrentEnumDataValue = null;
                OldValue = _UserValue;

                Value = null;
            }
        }

        public override void SetUserValue(object value)
        {
            // Turns user input into an item and hands the item's value to base.SetUserValue after
            // saving the previous user value in OldValue. A null argument is rejected by Guard.
            Guard.ArgumentNotNull(value, "value");

            bool bMatchingValueFound = false;

            try
            {
                float result = 0f;
                // A string that does not parse as a float under the current culture is treated as
                // a label and matched against each item's Text or Name, for example "Liters". A
                // numeric string such as "3" falls to the last branch and is matched by value. An
                // unmatched label leaves the selection and the user value as they were.
                if (value is string && !float.TryParse(value as string, out result))
                {
                    foreach (EnumItem enumItem in Enumeration)
                    {
                        if (enumItem.Text.ToString() == value.ToString() ||
                            enumItem.Name.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = enumItem;
                            OldValue = _UserValue;

                            base.SetUserValue(CurrentEnumDataValue.Value);
                            bMatchingValueFound = true;
                            break;
                        }
                    }
                }
                else if (value is EnumItem)
                {
                    // An EnumItem is used directly, even if it is not in Enumeration.
                    CurrentEnumDataValue = value as EnumItem;

                    OldValue = _UserValue;

                    base.SetUserValue(CurrentEnumDataValue.Value);
                }
                else
                {
                    foreach (EnumItem enumItem in Enumeration)
                    {
                        if (value != null && enumItem.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = enumItem;
                            OldValue = _UserValue;

                            base.SetUserValue(CurrentEnumDataValue.Value);
                            bMatchingValueFound = true;
                            break;
                        }
                    }

                    // Only this raw-value branch clears the selection and the user value on a
                    // miss, and it still saves the old user value first.
                    if (!bMatchingValueFound)
                    {
                        CurrentEnumDataValue = null;
                        OldValue = _UserValue;

                        _UserValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Exception("error while setting user value ", ex);
            }

            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        public void SetDataItemValue(object value)
        {
            // Stores the value without consulting Enumeration. A new EnumItem, named by the
            // value's string, becomes the selection. The value must not be null, since ToString is
            // called on it, and only "Value" is raised.
            OldValue = _UserValue;
            
            _UserValue = value;
            CurrentEnumDataValue = new EnumItem(value.ToString(), value, _Logger);
            OnPropertyChanged("Value");
        }


        public override void SetDeviceValue(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

            // Device updates are ignored while IsHot, so a pending manual edit is not replaced.
            // Otherwise ForceSetDeviceValue does the work, and any exception it throws is logged
            // here instead of propagating.
            if (IsHot)
                return;

            try
            {
                ForceSetDeviceValue(itemValueResult);
            }
            catch (Exception e)
            {
                _Logger.Exception("Exception in SetDeviceValue", e);
            }
        }
        
        public void SetCurrentEnumItem()
        {
            // Brings the selection back in line with the current Value through SetCurrentDataItem,
            // which also reassigns Value and raises "Value". Nothing happens without a value or a
            // list, and no match leaves the selection as it was.
            if (Value == null || Enumeration == null)
            {
                return;
            }

            foreach (EnumItem enumItem in Enumeration)
            {
                try
                {
                    if (enumItem.Value.ToString() == Value.ToString())
                    {
                        SetCurrentDataItem(enumItem);
                        break;
                    }
                    // This is the second test for each item, after the string comparison. A Value
                    // of "03" fails the string test against an item valued 3 but passes here. When
                    // the conversion fails for one item, for example on a non-numeric string, the
                    // failure is logged and the loop moves on to the next item.
                    if (Convert.ToInt32(enumItem.Value) == Convert.ToInt32(Value))
                    {
                        SetCurrentDataItem(enumItem);
                        break;
                    }
                }
                catch (Exception e)
                {
                    _Logger.Exception("Exception Captured in SetCurrentEnumItem()", e);
                }
            }
        }

        /// <summary>
        /// Forece sets the value of the variable from device value. This is done in contrast to the SetDeviceValue method
        /// which prevents setting value if the variable on the device is in a HOT state. This method will always set the
        /// value.
        /// </summary>
        /// <param name="itemValueResult"></param>
        public override void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            // Applies a device value whatever the IsHot state; a null value is ignored. SetValue
            // picks the item and user value first. The raw value is then passed to
            // SetDeviceValueInternal. Last, SetCurrentEnumItem selects again by comparing items
            // with Value, including the Int32 comparison that SetValue does not make.
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

            if (itemValueResult.Value != null)
            {
                try
                {
                    SetValue(itemValueResult.Value);
                }
                catch (Exception ex)
                {
                    Value = null;
                    _Logger.Exception("Exception Captured in " + ex.Message ?? "", ex);
                }

                SetDeviceValueInternal(itemValueResult.Value);

                SetCurrentEnumItem();
                OnPropertyChanged("Value");
            }
        }


        protected VariableDefinition GetAssociatedDataItemDefinition()
        {
            // Returns the definition whose DataType governs how item values are converted.
            // Normally it is this item's own. When the definition has a StandardUnit element that
            // is a PropertyDefinition, the device-configuration tag named by that element's Value
            // is used instead.
            VariableDefinition dataItemDefinition = Definition;

            if (dataItemDefinition.ContainsElement("StandardUnit"))
            {
                PropertyDefinition stdUnitMeta = dataItemDefinition.GetElement("StandardUnit") as PropertyDefinition;
                if (stdUnitMeta != null)
                {
                    dataItemDefinition = _Device.FDADeviceConfiguration.GetDataItemTag(stdUnitMeta.Value);
                }
            }

            return dataItemDefinition;
        }

        public override ItemValue GetWritableValue()
        {
            // The write carries the raw Value under this item's Name, not the selected item
            // itself.
            ItemValue writabeItemValue = new ItemValue(new ItemIdentifier(Name));
            writabeItemValue.Value = Value;
            return writabeItemValue;
        }

        public override Item GetItemToRead()
        {
            // Reads are requested by Name alone, so the reply comes back through SetDeviceValue or
            // ForceSetDeviceValue.
            Item itemToRead = new Item(new ItemIdentifier(Name));
            return itemToRead;
        }

        /// <summary>
        /// Adds all the visible enumerated labels to the Enumeration collection.EnumItems can be hidden via filters &
        /// other events.Each time this method is called,Enum items are refreshed.
        /// </summary>
        public virtual void RefreshEnumItems()
        {
            // Adds one item for each child definition whose IncludeIf is empty or matches the
            // device feature set. Items already contained are skipped, so repeated calls only add
            // entries not yet present. Without an attached definition, only the selection check
            // and sort below run.
            if (_EnumerationDefinition != null)
            {
                foreach (EnumItemDefinition eid in _EnumerationDefinition.Children)
                {
                    if (string.IsNullOrEmpty(eid.IncludeIf) || _Device.IsFeatureSetMatch(eid.IncludeIf))
                    {
                        VariableDefinition variableDef = GetAssociatedDataItemDefinition();

                        object value = eid.Value;
                        // The string value is converted by DataType. For "Int" and its listed
                        // relatives, "5" becomes 5 and a non-number becomes 0. For "Bool", "true"
                        // becomes true and anything else false. "Float" is parsed with the
                        // invariant culture and thousands separators, so "1,000.5" becomes 1000.5.
                        // "String" keeps the text, and unlisted types parse as int. An empty value
                        // stays the empty string for every type.
                        switch (variableDef.DataType)
                        {
                            case "Bool":
                                {
                                    if (!string.IsNullOrEmpty(eid.Value))
                                    {
                                        bool dataValue = false;
                                        bool.TryParse(eid.Value, out dataValue);
                                        value = dataValue;
                                    }
                                }
                                break;

                            case "Int":
                            case "Int32":
                            case "Byte":
                            case "UInt16":
                            case "UInt32":
                                {
                                    if (!string.IsNullOrEmpty(eid.Value))
                                    {
                                        int dataValue = 0;
                                        int.TryParse(eid.Value, out dataValue);
                                        value = dataValue;
                                    }
                                }
                                break;

                            case "String":
                                value = eid.Value;
                                break;

                            case "Float":
                                {
                                    if (!string.IsNullOrEmpty(eid.Value))
                                    {
                                        float dataValue = 0f;
                                        float.TryParse(eid.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dataValue);
                                        value = dataValue;
                                    }
                                }
                                break;

                            default:
                                {
                                    if (!string.IsNullOrEmpty(eid.Value))
                                    {
                                        int dataValue = 0;
                                        int.TryParse(eid.Value, out dataValue);
                                        value = dataValue;
                                    }
                                }
                                break;
                        }

                        string text = string.Empty;

                        // The text is the localized prefix label and the delimiter, when a prefix
                        // label is set, followed by the localized label. For example, prefix
                        // "Primary", delimiter " " and label "Mass" give "Primary Mass".
                        if (!string.IsNullOrEmpty(eid.PrefixLabel))
                        {
                            text += _ResourceProvider.GetString(eid.PrefixLabel);
                            text += eid.Delimiter;
                        }

                        text += _ResourceProvider.GetString(eid.Label);

                        EnumItem enumItem = new EnumItem(eid.Name, value, text, _Logger);

                        // The definition is kept on the item because SetValue also matches
                        // incoming values against its AlternateValue.
                        enumItem.EnumItemDefinition = eid;
                        if (!Enumeration.Contains(enumItem))
                        {
                            AddEnumItem(enumItem);
                        }
                    }
                }
            }

            // Drops a selection the list no longer contains, so CurrentEnumDataValue never points
            // outside Enumeration after a refresh.
            if (CurrentEnumDataValue != null)
            {
                if (!Enumeration.Contains(CurrentEnumDataValue))
                {
                    CurrentEnumDataValue = null;
                }
            }

            // When the definition asks for sorting, each item is taken in Text order, removed and
            // appended again. The list then ends up ordered by Text.
            if (Definition.IsSort)
            {
                var result = from variable in Enumeration orderby variable.Text select variable;

                foreach (var item in result)
                {
                    Enumeration.Remove(item);
                    Enumeration.Add(item);
                }
            }
        }

        #region Enumerated Item Management Methods and Properties

        /// <summary>
        /// Adds a new enum data item corresponding to name Item from the enumerationDefintion file
        /// </summary>
        /// <param name="Item">Name of the item to be from the Enumeration definition file</param>
        public void AddEnumItem(string Item)
        {
            // Looks the name up in Enumeration itself, adds that item and subscribes to its
            // changes. Guard rejects a lookup that returned null.
            EnumItem newEnumItem = GetEnumItem(Item);
            Guard.ArgumentNotNull(newEnumItem, "dataValue");
            Enumeration.Add(newEnumItem);
            newEnumItem.PropertyChanged += new PropertyChangedEventHandler(dataValue_PropertyChanged);
        }


        /// <summary>
        /// Adds a new enum data item
        /// </summary>
        /// <param name="dataValue"></param>
        public void AddEnumItem(EnumItem dataValue)
        {
            // Every added item gets the visibility handler, which Dispose later detaches.
            Guard.ArgumentNotNull(dataValue, "dataValue");
            Enumeration.Add(dataValue);
            dataValue.PropertyChanged += new PropertyChangedEventHandler(dataValue_PropertyChanged);
        }

        private void dataValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Visible changes are forwarded, because they change which items ToArray returns.
            // They are reported as an Enumeration change.
            if (e.PropertyName == "Visible")
            {
                OnPropertyChanged("Enumeration");
            }
        }

        /// <summary>
        /// this returns current enum data item selected.
        /// </summary>
        public EnumItem CurrentEnumDataValue
        {
            // Reading and writing the selection raises no notification. Callers that need one,
            // such as SetCurrentDataItem, raise "Value" themselves.
            get { return _CurrentEnumDataValue; }
            set 
            { _CurrentEnumDataValue = value; }
        }

        public EnumItem GetCurrentDataItem()
        {
            return CurrentEnumDataValue;
        }

        /// <summary>
        /// Sets current selected data item and also does setting Value
        /// </summary>
        /// <param name="selectedDataItem"></param>
        public void SetCurrentDataItem(EnumItem selectedDataItem)
        {
            // Unlike SetValue, this sets Value through its property as well as the selection, then
            // raises "Value".
            Guard.ArgumentNotNull(selectedDataItem, "selectedDataItem");
            CurrentEnumDataValue = selectedDataItem;
            Value = selectedDataItem.Value;
            OnPropertyChanged("Value");
        }

       
        public void SetCurrentDataItem(int index)
        {
            // The index counts hidden items too, since it indexes the full list.
            EnumItem enumItem = GetEnumItem(index);
            SetCurrentDataItem(enumItem);
        }

        public void SetCurrentDataItem(string name)
        {
            // If the name lookup returns null, the Guard in SetCurrentDataItem rejects it.
            EnumItem enumItem = GetEnumItem(name);
            SetCurrentDataItem(enumItem);
        }

        public void SetEnumCurrentDataItem(string value)
        {
            // Maps a raw value string to its definition entry, then selects the list item carrying
            // that entry's Name. When no definition is attached, it logs and returns without
            // changing anything.
            if (_EnumerationDefinition == null)
            {
                _Logger.Error("EnumDataItem :: SetEnumCurrentDataItem : _EnumerationDefinition is Null");
                return;
            }
            EnumItemDefinition enumItem = _EnumerationDefinition.GetItemMatchingValue(value);
            SetCurrentDataItem(enumItem.Name);
        }

        /// <summary>
        /// Checks if a particular enumerated item is selected
        /// </summary>
        /// <param name="enumItem"></param>
        /// <returns>True or False</returns>
        public bool IsSelectedEnumItem(string enumItem)
        {
            // A null or empty name is rejected by Guard. The name is compared case-sensitively
            // with the selected item's Name, and the result is false when nothing is selected.
            Guard.StringNotNullOrEmpty(enumItem, "enumItem");
            bool selectedItem = false;
            if (CurrentEnumDataValue != null && enumItem == CurrentEnumDataValue.Name)
            {
                selectedItem = true;
            }
            return selectedItem;
        }

        /// <summary>
        ///  Returns enumerated item at a particular index.
        /// </summary>
        /// <param name="index">Index or zero-based reference to an element in the collection
        /// OR ReadOnlyCollectionItemExpected</param>
        /// <returns>EnumItem</returns>
        public EnumItem GetEnumItem(int index)
        {
            // Indexes the full list, hidden items included.
            return Enumeration[index];
        }

        /// <summary>
        /// Removes enum item at a particular index
        /// </summary>
        /// <param name="index">zero-based index/ReadOnlyCollection Expected</param>
        public void RemoveEnumItem(int index)
        {
            // Goes through the EnumItem overload so that the Enumeration change is raised.
            EnumItem enumItem = Enumeration[index];
            RemoveEnumItem(enumItem);
        }

		/// <summary>
		/// Removes all the enumerated items from the collection
		/// </summary>
		public void RemoveAllEnumItems() {
			// The selection is cleared together with the items so it does not point to an item
			// that has left the list.
			Enumeration.Clear();
            CurrentEnumDataValue = null;
		}

        /// <summary>
        /// Removes an enumerated data item and notifies enumeration has changed,through event.
        /// </summary>
        /// <param name="enumItem">EnumItem</param>
        public void RemoveEnumItem(EnumItem enumItem)
        {
            // The selection is left as it is, even when it is the item being removed.
            Guard.ArgumentNotNull(enumItem, "enumItem");
            Enumeration.Remove(enumItem);
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// Removes an enumeration item
        /// </summary>
        /// <param name="name">Name of enum item to be removed</param>
        public void RemoveEnumItem(string name)
        {
            // A name whose lookup returns null is ignored instead of rejected.
            EnumItem enumItem = GetEnumItem(name);
            if (enumItem != null)
            {
                RemoveEnumItem(enumItem);
            }
        }

        /// <summary>
        /// Shows enumerated item at a particular index
        /// </summary>
        /// <param name="index">an index of the enumerated item to be shown,
        /// ReadOnlyCollectionItemExpected</param>
        public void ShowItem(int index)
        {
            // The index counts hidden items as well.
            EnumItem enumItem = GetEnumItem(index);
            ShowItem(enumItem);
        }
        /// <summary>
        /// Shows enumerated item with a particular name
        /// </summary>
        public void ShowItem(string name)
        {
            EnumItem enumItem = GetEnumItem(name);
            ShowItem(enumItem);
        }

        public void ShowItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            // Shown or hidden items stay in the list, only their flag changes. If the item reports
            // the change as "Visible", dataValue_PropertyChanged raises an Enumeration change, and
            // ToArray includes or omits the item.
            enumItem.Visible = true;
            
        }

        public void HideItem(int index)
        {
            EnumItem enumItem = GetEnumItem(index);
            HideItem(enumItem);
        }

        public void HideItem(string name)
        {
            EnumItem enumItem = GetEnumItem(name);
            HideItem(enumItem);
        }

        public void HideItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            // A hidden item can still be matched and selected by value, name or index; only
            // ToArray leaves it out.
            enumItem.Visible = false;
        }

        public EnumItem GetEnumItem(string name)
        {
            // The lookup is the collection's own, so its result for an unknown name comes from
            // Enumeration.GetEnumItem.
            return Enumeration.GetEnumItem(name);
        }

        public void Refresh()
        {
            // Raises the Enumeration notification without rebuilding or re-filtering the items.
            OnPropertyChanged("Enumeration");
        }

        public EnumItem[] ToArray()
        {
            // A snapshot of the visible items in list order. Later changes to the list do not
            // affect the returned array.
            List<EnumItem> listItem=new List<EnumItem>();
            foreach(EnumItem enumItem in Enumeration)
            {
                if(enumItem.Visible)
                {
                    listItem.Add(enumItem);
                }
            }
            
            return listItem.ToArray();
        }
        #endregion
    }
}
