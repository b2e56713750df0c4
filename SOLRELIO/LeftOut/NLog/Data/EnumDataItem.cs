/*
 * Represents a device variable whose value is one of a defined set of items, each pairing a name,
 * a raw value and a display text. The list (Enumeration) is built from an EnumerationDefinition in
 * the device configuration: AttachEnumeration clears it, stores the definition and calls the
 * virtual RefreshEnumItems, which subclasses can replace. Incoming device, user and manual values
 * are matched to items by comparing value strings, keeping the selected item
 * (CurrentEnumDataValue) in step with the stored value. Changes are announced through
 * PropertyChanged as "Enumeration", "Value" and "Text". GetFormatedText adds a chained device
 * lookup for values 253 and 255 of four unit-code variables.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NLog;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;


namespace SOLRELIO.Data
{
    /// <summary>
    /// Base for enum-valued data items; the item list and the selection are held here and disposed
    /// with this object.
    /// </summary>
    public class EnumDataItem : DataItem
    {
        /// <summary>
        /// Definition the item list was last built from; when it is null, a refresh adds no items.
        /// </summary>
        protected EnumerationDefinition _EnumerationDefinition;
        /// <summary>
        /// Backing field of CurrentEnumDataValue; the selected item normally belongs to
        /// Enumeration, but SetDataItemValue can set one that does not.
        /// </summary>
        public EnumItem _CurrentEnumDataValue;

        public EnumDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            this.logger = logger;
            // The list must exist before AttachEnumeration, which clears and fills it.
            Enumeration = new Enumeration();
            if (!string.IsNullOrEmpty(Definition.Enum))
            {
                // Runs the virtual RefreshEnumItems during construction, so an override executes
                // before the derived constructor body.
                AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration(Definition.Enum));
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                if (Enumeration != null)
                {
                    foreach (var enumItem in Enumeration)
                    {
                        if (enumItem != null)
                        {
                            // Unsubscribes before disposing so the item no longer calls back into
                            // this object.
                            enumItem.PropertyChanged -= new PropertyChangedEventHandler(dataValue_PropertyChanged);
                            enumItem.Dispose();
                        }
                    }
                    Enumeration.Dispose();
                    // Enumeration is null from here on, so the item must not be used after
                    // Dispose.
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
        /// Order matters: the list and selection are cleared first, so RefreshEnumItems, which only
        /// appends, starts from an empty list, and the "Enumeration" notification is raised once
        /// the new items are in place. Passing null leaves an empty list.
        /// </summary>
        public virtual void AttachEnumeration(EnumerationDefinition enumerationDefinition)
        {
            RemoveAllEnumItems();
            _EnumerationDefinition = enumerationDefinition;
            RefreshEnumItems();

            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// Item texts are resolved from the resource provider when items are built, so re-attaching
        /// the same definition rebuilds them in the new culture; the culture argument itself is not
        /// used.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            AttachEnumeration(_EnumerationDefinition);
        }

        #region methods

        public Enumeration Enumeration { get; set; }

        #endregion

        #region values methods
        /// <summary>
        /// Finds the item whose value string equals Value's and returns its Text. If none matches,
        /// or an exception is logged, the raw value string is returned: Value 7 with no item of
        /// value 7 gives "7". The only other path is for values 253 and 255 of the four names
        /// checked below.
        /// </summary>
        public override string GetFormatedText()
        {
            if (Value == null || _Device == null)
            {
                return string.Empty;
            }
            try
            {
                foreach (EnumItem sd in Enumeration)
                {
                    if (sd.Value.ToString() == Value.ToString())
                    {
                        if (Value.ToString() == "253" || Value.ToString() == "255")
                        {
                            // For these names the text may come from a chain instead: the
                            // variable's SpecialUnit names an enum variable, whose value selects
                            // an enum item, whose Name is a variable with a Unit code variable;
                            // that unit and its SpecialUnit are then read. Any missing link falls
                            // back to the item's Text.
                            if (Name == "PVRngValUnitsCode" || Name == "SecondaryVariableAnalogOutUprLwrRngValsUnitsCode" || Name == "TertiaryVariableAnalogOutUprLwrRngValsUnitsCode" || Name == "BatchUnits")
                            {
                                VariableDefinition standardEnumDataItemDefinition = _Device.GetVariableDefinition(Name);
                                if (standardEnumDataItemDefinition == null)
                                {
                                    return sd.Text;
                                }
                                if (string.IsNullOrEmpty(standardEnumDataItemDefinition.SpecialUnit))
                                {
                                    return sd.Text;
                                }

                                IVariable specialUnitDataItem = _Device.GetOrCreateVariable(standardEnumDataItemDefinition.SpecialUnit);
                                if (specialUnitDataItem != null)
                                {
                                    VariableDefinition specialEnumDataItemDefinition = _Device.GetVariableDefinition(standardEnumDataItemDefinition.SpecialUnit);
                                    if (specialEnumDataItemDefinition != null && specialEnumDataItemDefinition is EnumVariableDefinition)
                                    {
                                        if (string.IsNullOrEmpty(specialEnumDataItemDefinition.Enum))
                                        {
                                            return sd.Text;
                                        }
                                        EnumerationDefinition specialEnumDataItemEnumerationDefinition = _Device.GetEnumeration(specialEnumDataItemDefinition.Enum);
                                        if (specialEnumDataItemEnumerationDefinition != null)
                                        {
                                            EnumItemDefinition specialEnumItemDefinition = null;
                                            // The special-unit variable's cached value is used
                                            // when present; otherwise it is read synchronously,
                                            // blocking this formatting call.
                                            if (specialUnitDataItem.Value != null)
                                            {
                                                specialEnumItemDefinition = specialEnumDataItemEnumerationDefinition.GetItemMatchingValue(specialUnitDataItem.Value.ToString());
                                            }
                                            else
                                            {
                                                ItemCollection itemCollection = new ItemCollection();
                                                itemCollection.Add(new Item(specialUnitDataItem.Name));
                                                DiagnosticInfoCollection diagnosticInfoCollection;
                                                ItemValueResultCollection itemValueResultCollection = _Device.ReadSync(new OperationContext() { Priority = 1 }, itemCollection, out diagnosticInfoCollection);
                                                if (itemValueResultCollection == null || _Device == null)
                                                {
                                                    return sd.Text;
                                                }
                                                if (itemValueResultCollection.Contains(specialUnitDataItem.Name) && itemValueResultCollection[specialUnitDataItem.Name].Value != null)
                                                {
                                                    specialEnumItemDefinition = specialEnumDataItemEnumerationDefinition.GetItemMatchingValue(itemValueResultCollection[specialUnitDataItem.Name].Value.ToString());
                                                }
                                                else
                                                {
                                                    return sd.Text;
                                                }
                                            }
                                            if (specialEnumItemDefinition != null && !string.IsNullOrEmpty(specialEnumItemDefinition.Name))
                                            {
                                                // The enum item's Name is used here as a variable
                                                // name, not as display text.
                                                VariableDefinition unitVariableDifinition = _Device.GetVariableDefinition(specialEnumItemDefinition.Name);
                                                if (unitVariableDifinition != null && !string.IsNullOrEmpty(unitVariableDifinition.Unit))
                                                {
                                                    VariableDefinition unitCodeVariableDifinition = _Device.GetVariableDefinition(unitVariableDifinition.Unit);
                                                    if (unitCodeVariableDifinition == null || string.IsNullOrEmpty(unitCodeVariableDifinition.SpecialUnit))
                                                    {
                                                        return sd.Text;
                                                    }
                                                    ItemCollection itemCollection = new ItemCollection();
                                                    itemCollection.Add(new Item(unitVariableDifinition.Unit));
                                                    itemCollection.Add(new Item(unitCodeVariableDifinition.SpecialUnit));
                                                    DiagnosticInfoCollection diagnosticInfoCollection;
                                                    // The unit code and its SpecialUnit are read
                                                    // together in one synchronous request.
                                                    ItemValueResultCollection itemValueResultCollection = _Device.ReadSync(new OperationContext() { Priority = 1 }, itemCollection, out diagnosticInfoCollection);
                                                    if (itemValueResultCollection == null)
                                                    {
                                                        return sd.Text;
                                                    }
                                                    if (itemValueResultCollection.Contains(unitVariableDifinition.Unit) && itemValueResultCollection.Contains(unitCodeVariableDifinition.SpecialUnit) && itemValueResultCollection[unitVariableDifinition.Unit].Value != null && itemValueResultCollection[unitCodeVariableDifinition.SpecialUnit].Value != null)
                                                    {
                                                        int checkValue = 0;
                                                        // A unit value that is not an integer is shown as
                                                        // is.
                                                        if (!int.TryParse(itemValueResultCollection[unitVariableDifinition.Unit].Value.ToString(), out checkValue))
                                                        {
                                                            return itemValueResultCollection[unitVariableDifinition.Unit].Value.ToString();
                                                        }
                                                        // Only when the unit code is itself 253 or 255 is
                                                        // the SpecialUnit value's text returned; any other
                                                        // integer code falls through to the item's Text.
                                                        if (checkValue == 253 || checkValue == 255)
                                                        {
                                                            if (string.IsNullOrEmpty(unitCodeVariableDifinition.SpecialUnit))
                                                            {
                                                                return sd.Text;
                                                            }
                                                            return itemValueResultCollection[unitCodeVariableDifinition.SpecialUnit].Value.ToString();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                return sd.Text;
                            }
                        }
                        return sd.Text;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error while formatting" + ex);
            }

            return Value.ToString();
        }

        /// <summary>
        /// Accepts an EnumItem, used as is, or a raw value matched against item values by string,
        /// so an int 2 selects an item whose value prints as "2". A Bool variable gets a second try
        /// that maps "1" to "True" and anything else to "False". With no match, the stored value
        /// and the selection are both cleared. Value and Text are announced in every case, even
        /// after a logged exception.
        /// </summary>
        public override void SetValue(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            bool flag = false;
            try
            {

                // An EnumItem is used without checking that it is in Enumeration.
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    if (Enumeration != null)
                    {

                        int count = Enumeration.Count;
                        for (int index = 0; index < count; index++)
                        {
                            EnumItem dataValue = Enumeration[index];
                            if (dataValue.Value.ToString() == value.ToString())
                            {
                                CurrentEnumDataValue = dataValue;
                                _UserValue = CurrentEnumDataValue.Value;
                                flag = true;
                                break;
                            }
                        }
                    }

                    if (!flag && Definition.DataType == "Bool")
                    {
                        try
                        {
                            string val = "False";
                            // Example: value 1 gives "True", while 0 or 2 give "False"; bool item
                            // values print as "True" or "False", so they match.
                            if (value.ToString() == "1")
                            { val = "True"; }
                            foreach (EnumItem dataValue in Enumeration)
                            {
                                if (dataValue.Value.ToString() == val.ToString())
                                {
                                    CurrentEnumDataValue = dataValue;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    flag = true;
                                    break;
                                }
                            }

                        }
                        catch (Exception exception1)
                        {
                            logger.Error("SetValue Exception occured" + exception1);
                        }
                    }
                    if (!flag)
                    {
                        _UserValue = null;
                        CurrentEnumDataValue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error in SetValue " + ex);
            }
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Sets Value through its property and saves the previous stored value to OldValue. An
        /// EnumItem argument always sets IsHot to true, ignoring setHot; a matched raw value uses
        /// setHot; with no match Value becomes null and IsHot is left as it was. Unlike SetValue,
        /// there is no Bool fallback and no direct PropertyChanged call.
        /// </summary>
        public void SetManualValue(object value, bool setHot)
        {
            Guard.ArgumentNotNull(value, "value");
            bool flag = false;
            if (value is EnumItem)
            {
                CurrentEnumDataValue = value as EnumItem;
                OldValue = _UserValue;
                Value = CurrentEnumDataValue.Value;
                IsHot = true;
            }
            else
            {
                // Enumeration must be set; this method neither checks it nor catches exceptions.
                foreach (EnumItem dataValue in Enumeration)
                {
                    if (dataValue.Value.ToString() == value.ToString())
                    {

                        CurrentEnumDataValue = dataValue;
                        OldValue = _UserValue;
                        Value = CurrentEnumDataValue.Value;
                        IsHot = setHot;
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    CurrentEnumDataValue = null;
                    OldValue = _UserValue;
                    Value = null;
                }
            }
        }

        /// <summary>
        /// A string that does not parse as a float is matched against item Text or Name, so "Off"
        /// selects an item named or labelled "Off". Numeric strings such as "3", and all other
        /// values, are matched by value string. The value is stored through base.SetUserValue. A
        /// non-numeric string with no match leaves value and selection unchanged, while an
        /// unmatched other value clears both.
        /// </summary>
        public override void SetUserValue(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            bool flag = false;
            try
            {
                float retVal1 = 0;

                // float.TryParse here uses the current culture, so whether a string like "1,5"
                // counts as numeric depends on it.
                if ((value is string) && (!float.TryParse(value as string, out retVal1)))
                {
                    foreach (EnumItem dataValue in Enumeration)
                    {
                        if (dataValue.Text.ToString() == value.ToString() || dataValue.Name.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = dataValue;
                            OldValue = _UserValue;
                            base.SetUserValue(CurrentEnumDataValue.Value);
                            flag = true;
                            break;
                        }
                    }
                } //if value is dataItem tpe eg datavalue
                else
                {
                    if (value is EnumItem)
                    {
                        CurrentEnumDataValue = value as EnumItem;
                        OldValue = _UserValue;
                        base.SetUserValue(CurrentEnumDataValue.Value);
                    }
                    else
                    {
                        foreach (EnumItem dataValue in Enumeration)
                        {
                            if (value != null && dataValue.Value.ToString() == value.ToString())
                            {
                                CurrentEnumDataValue = dataValue;
                                OldValue = _UserValue;
                                base.SetUserValue(CurrentEnumDataValue.Value);
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            CurrentEnumDataValue = null;
                            OldValue = _UserValue;
                            _UserValue = null;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("error while setting user value " + ex);
            }
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }


        /// <summary>
        /// Stores the value as is and wraps it in a new EnumItem built from its text and value,
        /// which is not added to Enumeration. value must not be null, since ToString is called on
        /// it. Only "Value" is announced.
        /// </summary>
        public void SetDataItemValue(object value)
        {
            OldValue = _UserValue;
            _UserValue = value;
            CurrentEnumDataValue = new EnumItem(value.ToString(), value, logger);
            OnPropertyChanged("Value");
        }




        /// <summary>
        /// Device values are ignored while IsHot is set, so a value marked hot, as SetManualValue
        /// does, is not overwritten; ForceSetDeviceValue applies them regardless. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        public override void SetDeviceValue(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            if (IsHot)
            {
                return;
            }
            try
            {

                ForceSetDeviceValue(itemValueResult);

            }
            catch (Exception ex)
            {
                logger.Error("Exception in SetDeviceValue" + ex);
            }
        }

        /// <summary>
        /// Re-selects the item matching Value, first by value string and then numerically, so Value
        /// "02" still selects an item with value 2. Selecting assigns the item's value back to
        /// Value, turning "02" into 2. A non-numeric mismatch makes Convert.ToInt32 throw; that is
        /// logged and the next item is tried. With no match, the current selection is kept.
        /// </summary>
        public void SetCurrentEnumItem()
        {
            if (Value == null || Enumeration == null)
            {
                return;
            }

            foreach (EnumItem dv in Enumeration)
            {
                try
                {
                    if (dv.Value.ToString() == Value.ToString())
                    {
                        SetCurrentDataItem(dv);
                        break;
                    }
                    else if (Convert.ToInt32(dv.Value) == Convert.ToInt32(Value))
                    {
                        SetCurrentDataItem(dv);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Exception Captured in SetCurrentEnumItem()" + ex);
                }

            }


        }

        /// <summary>
        /// A null device value is ignored entirely. Otherwise SetValue selects the item,
        /// SetDeviceValueInternal records the device value, SetCurrentEnumItem re-selects from the
        /// resulting Value, and "Value" is announced last.
        /// </summary>
        public override void ForceSetDeviceValue(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            if (itemValueResult.Value != null)
            {
                try
                {
                    SetValue(itemValueResult.Value);
                }
                catch (Exception exception)
                {
                    Value = null;
                    logger.Error("Exception Captured in " + exception.Message + exception);
                }
                SetDeviceValueInternal(itemValueResult.Value);
                SetCurrentEnumItem();
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Returns the tag named by a StandardUnit property when the definition has one, else this
        /// item's own definition; RefreshEnumItems takes DataType from the result.
        /// </summary>
        protected VariableDefinition GetAssociatedDataItemDefinition()
        {
            VariableDefinition dataItemDefinition = Definition;
            if (dataItemDefinition.ContainsElement("StandardUnit"))
            {
                PropertyDefinition propertyDefinition = dataItemDefinition.GetElement("StandardUnit") as PropertyDefinition;
                if (propertyDefinition != null)
                {
                    dataItemDefinition = _Device.FDADeviceConfiguration.GetDataItemTag(propertyDefinition.Value);
                }
            }
            return dataItemDefinition;
        }

        /// <summary>
        /// Writes the raw Value under the variable's name, not the selected item.
        /// </summary>
        public override ItemValue GetWritableValue()
        {
            ItemValue itemToWrite = new ItemValue(new ItemIdentifier(Name));
            itemToWrite.Value = Value;
            return itemToWrite;
        }

        public override Item GetItemToRead()
        {
            Item itemToRead = null;
            itemToRead = new Item(new ItemIdentifier(Name));
            return itemToRead;
        }

        #endregion
        #region enumeration methods
        /// <summary>
        /// Appends an item for each child definition whose IncludeIf is empty or matches the device
        /// feature set, without clearing first, which AttachEnumeration does. The text is the
        /// localized PrefixLabel, then Delimiter, then the localized Label: resources giving "Unit"
        /// and "Meters" with delimiter ": " yield "Unit: Meters".
        /// </summary>
        public virtual void RefreshEnumItems()
        {
            if (_EnumerationDefinition != null)
            {
                foreach (EnumItemDefinition enumerationItemDefinition in _EnumerationDefinition.Children)
                {
                    if (string.IsNullOrEmpty(enumerationItemDefinition.IncludeIf) || _Device.IsFeatureSetMatch(enumerationItemDefinition.IncludeIf))
                    {
                        VariableDefinition dataItemDefinition = GetAssociatedDataItemDefinition();
                        object value = enumerationItemDefinition.Value;
                        // An empty Value keeps the raw string, and a failed parse gives false or
                        // 0: "yes" for Bool gives false, and "x" for Int gives 0. Unknown types
                        // are parsed as int.
                        switch (dataItemDefinition.DataType)
                        {

                            case "Bool":
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    bool boolValue = false;
                                    bool.TryParse(enumerationItemDefinition.Value, out boolValue);
                                    value = boolValue;
                                }
                                break;
                            case "Int":
                            case "Int32":
                            case "Byte":
                            case "UInt16":
                            case "UInt32":
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    int intValue = 0;
                                    int.TryParse(enumerationItemDefinition.Value, out intValue);
                                    value = intValue;
                                }
                                break;

                            case "String":

                                value = enumerationItemDefinition.Value;
                                break;
                            case "Float":
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    float floatValue = 0;
                                    // Culture-independent, so "1,234.5" parses as 1234.5.
                                    float.TryParse(enumerationItemDefinition.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue);
                                    value = floatValue;
                                }
                                break;


                            default:
                                if (!string.IsNullOrEmpty(enumerationItemDefinition.Value))
                                {
                                    int intValue = 0;
                                    int.TryParse(enumerationItemDefinition.Value, out intValue);
                                    value = intValue;
                                }
                                break;
                        }

                        string displayText = string.Empty;
                        if (!string.IsNullOrEmpty(enumerationItemDefinition.PrefixLabel))
                        {
                            displayText += _ResourceProvider.GetString(enumerationItemDefinition.PrefixLabel);
                            displayText += enumerationItemDefinition.Delimiter;
                        }
                        displayText += _ResourceProvider.GetString(enumerationItemDefinition.Label);
                        EnumItem enumerationItem = new EnumItem(enumerationItemDefinition.Name, value, displayText, logger);
                        enumerationItem.EnumItemDefinition = enumerationItemDefinition;
                        AddEnumItem(enumerationItem);
                    }
                }
            }
            // This matters only when RefreshEnumItems runs without a prior clear; after
            // AttachEnumeration the selection is already null.
            if (CurrentEnumDataValue != null && !Enumeration.Contains(CurrentEnumDataValue))
            {
                CurrentEnumDataValue = null;
            }

            // OrderBy buffers the list on first enumeration, so moving items does not disturb the
            // query. Moving each item to the end in Text order sorts the list: B, A, C becomes B,
            // C, A, then C, A, B, then A, B, C.
            if (Definition.IsSort)
            {
                IEnumerable<EnumItem> query = from variable in Enumeration orderby variable.Text select variable;
                foreach (EnumItem variable in query)
                {
                    Enumeration.Remove(variable);
                    Enumeration.Add(variable);
                }
            }
        }

        /// <summary>
        /// Looks the name up in Enumeration itself and re-adds the item found, with another handler
        /// attached; an unknown name is rejected by Guard.ArgumentNotNull.
        /// </summary>
        public void AddEnumItem(string Item)
        {
            EnumItem dataValue = GetEnumItem(Item);
            Guard.ArgumentNotNull(dataValue, "dataValue");
            Enumeration.Add(dataValue);
            dataValue.PropertyChanged += new PropertyChangedEventHandler(dataValue_PropertyChanged);
        }

        /// <summary>
        /// Each added item is watched, so a change of its Visible property is re-announced as a
        /// change of Enumeration.
        /// </summary>
        public void AddEnumItem(EnumItem dataValue)
        {
            Guard.ArgumentNotNull(dataValue, "dataValue");
            Enumeration.Add(dataValue);
            dataValue.PropertyChanged += new PropertyChangedEventHandler(dataValue_PropertyChanged);
        }

        /// <summary>
        /// Other property changes of an item are not forwarded.
        /// </summary>
        void dataValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Visible")
            {
                OnPropertyChanged("Enumeration");
            }
        }

        #endregion

        #region current enum item methods

        /// <summary>
        /// Setting this raises no PropertyChanged and does not change Value; SetCurrentDataItem
        /// does both.
        /// </summary>
        public EnumItem CurrentEnumDataValue
        {
            get { return _CurrentEnumDataValue; }
            set { _CurrentEnumDataValue = value; }
        }

        public EnumItem GetCurrentDataItem()
        {
            return CurrentEnumDataValue;
        }

        /// <summary>
        /// Sets Value from the item and announces "Value"; when the name overload finds no item, it
        /// passes null, which Guard rejects.
        /// </summary>
        public void SetCurrentDataItem(EnumItem selectedDataItem)
        {
            Guard.ArgumentNotNull(selectedDataItem, "selectedDataItem");
            CurrentEnumDataValue = selectedDataItem;
            Value = selectedDataItem.Value;
            OnPropertyChanged("Value");

        }
        public void SetCurrentDataItem(int index)
        {
            EnumItem dataValue = GetEnumItem(index);
            SetCurrentDataItem(dataValue);
        }

        public void SetCurrentDataItem(string name)
        {
            EnumItem dataValue = GetEnumItem(name);
            SetCurrentDataItem(dataValue);
        }

        /// <summary>
        /// Maps a raw value string to its definition item, then selects the listed item with that
        /// name; that name must be in Enumeration, so an item left out by IncludeIf cannot be
        /// selected this way.
        /// </summary>
        public void SetEnumCurrentDataItem(string value)
        {
            if (_EnumerationDefinition == null)
            {
                logger.Error("EnumDataItem :: SetEnumCurrentDataItem : _EnumerationDefinition is Null");
                return;
            }
            EnumItemDefinition enumItemDefinition = _EnumerationDefinition.GetItemMatchingValue(value);
            SetCurrentDataItem(enumItemDefinition.Name);
        }
        #endregion
        #region state methods
        /// <summary>
        /// Compares by item Name, not by value or text.
        /// </summary>
        public bool IsSelectedEnumItem(string enumItem)
        {
            Guard.StringNotNullOrEmpty(enumItem, "enumItem");
            bool flag = false;
            if (CurrentEnumDataValue != null && enumItem == CurrentEnumDataValue.Name)
            {
                flag = true;
            }
            return flag;
        }
        #endregion
        #region enum item methods
        public EnumItem GetEnumItem(int index)
        {
            return Enumeration[index];
        }
        #endregion
        #region remove methods
        public void RemoveEnumItem(int index)
        {
            EnumItem enumItem = Enumeration[index];
            RemoveEnumItem(enumItem);
        }

        /// <summary>
        /// Raises no notification; AttachEnumeration announces "Enumeration" after refilling.
        /// </summary>
        public void RemoveAllEnumItems()
        {
            Enumeration.Clear();
            CurrentEnumDataValue = null;
        }

        /// <summary>
        /// Unlike RemoveAllEnumItems, this announces "Enumeration"; the selection is kept even if
        /// it is the removed item.
        /// </summary>
        public void RemoveEnumItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            Enumeration.Remove(enumItem);
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// An unknown name is ignored rather than rejected.
        /// </summary>
        public void RemoveEnumItem(string name)
        {
            EnumItem dataValue = GetEnumItem(name);
            if (dataValue != null)
            {
                RemoveEnumItem(dataValue);
            }
        }

        #endregion
        #region show item methods
        public void ShowItem(int index)
        {
            EnumItem dataValue = GetEnumItem(index);
            ShowItem(dataValue);
        }

        public void ShowItem(string name)
        {
            EnumItem dataValue = GetEnumItem(name);
            ShowItem(dataValue);
        }

        /// <summary>
        /// The Visible change is re-announced as "Enumeration" through the handler attached in
        /// AddEnumItem.
        /// </summary>
        public void ShowItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            enumItem.Visible = true;
        }
        #endregion
        #region hide item methods
        public void HideItem(int index)
        {
            EnumItem dataValue = GetEnumItem(index);
            HideItem(dataValue);
        }

        public void HideItem(string name)
        {
            EnumItem dataValue = GetEnumItem(name);
            HideItem(dataValue);
        }

        /// <summary>
        /// A hidden item stays in Enumeration and can still be matched by value; only ToArray
        /// leaves it out.
        /// </summary>
        public void HideItem(EnumItem enumItem)
        {
            Guard.ArgumentNotNull(enumItem, "enumItem");
            enumItem.Visible = false;
        }
        #endregion
        #region get item methods
        public EnumItem GetEnumItem(string name)
        {
            return Enumeration.GetEnumItem(name);
        }
        #endregion

        /// <summary>
        /// Makes bindings on Enumeration re-read it without changing any item.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged("Enumeration");
        }

        /// <summary>
        /// Returns the visible items in list order, as a new array on each call.
        /// </summary>
        public EnumItem[] ToArray()
        {
            List<EnumItem> list = new List<EnumItem>();
            foreach (EnumItem item in Enumeration)
            {
                if (item.Visible) list.Add(item);
            }

            return list.ToArray();
        }
    }
}
