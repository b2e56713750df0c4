/*
 * Provides data items whose shown value is derived from other device variables rather than read
 * directly. The viscosity unit item caches four device variables in fields, rebuilds its
 * enumeration and formatted text once all four are known, and repeats that on any change or read
 * result. The process-value unit item maps a selected enumeration entry to a variable definition
 * and follows its Unit reference. It then sets its own Value from a fixed unit label, a cached
 * viscosity unit item, or an asynchronous read. The special-unit item sends codes 253 and 255 to a
 * separate variable, and the static, screen-label and fixed-unit items take their value from the
 * definition or localized labels.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Unit text for a viscosity value, whose unit list and selected entry depend on the referred
    /// viscosity method and the matrix data unit.
    /// </summary>
    public class BindableViscosityUnitDataItem : EnumDataItem
    {
        /// <summary>
        /// Written only by HandleReferredVoscosityUnit and returned by GetFormatedText; it stays
        /// empty until all four source values are known.
        /// </summary>
        private string _FormattedText = string.Empty;
        /// <summary>
        /// -1 marks the value as not yet received; HandleReferredVoscosityUnit does nothing while
        /// this or the method field is still -1.
        /// </summary>
        private int _MatrixDataUnit = -1;
        private int _ViscosityMethod = -1;
        /// <summary>
        /// An empty string means not yet received and, like the -1 markers above, blocks
        /// HandleReferredVoscosityUnit.
        /// </summary>
        private string _KinematicViscosityUnit = string.Empty;
        private string _DynamicViscosityUnit = string.Empty;
        /// <summary>
        /// Seeds the cached fields from values the device variables already hold and tries one
        /// rebuild. It then requests a fresh read whose callback repeats the rebuild.
        /// </summary>
        public BindableViscosityUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            ay = logger;

            // Removing the handler before adding it keeps at most one subscription of this handler
            // for this instance on the variable.
            IVariable viscMeth = _Device.GetOrCreateVariable("DEN_ReferredViscMethod");
            if (viscMeth != null)
            {
                viscMeth.ValueChanged -= new ValueChangedDelegate(ReferredViscMethod_ValueChanged);
                viscMeth.ValueChanged += new ValueChangedDelegate(ReferredViscMethod_ValueChanged);

                if (viscMeth.Value != null)
                {
                    _ViscosityMethod = Convert.ToInt16(viscMeth.Value);
                }
            }
            IVariable measurement = _Device.GetOrCreateVariable("MatrixDataUnit");
            if (measurement != null)
            {
                // All four variables share the one handler, which reads every variable again, so a
                // change to any of them refreshes the whole item.
                measurement.ValueChanged -= new ValueChangedDelegate(ReferredViscMethod_ValueChanged);
                measurement.ValueChanged += new ValueChangedDelegate(ReferredViscMethod_ValueChanged);

                if (measurement.Value != null)
                {
                    _MatrixDataUnit = Convert.ToInt16(measurement.Value);
                }
            }
            IVariable kinematic = _Device.GetOrCreateVariable("DEN_KinematicViscosityUnits");
            if (kinematic != null)
            {
                kinematic.ValueChanged -= new ValueChangedDelegate(ReferredViscMethod_ValueChanged);
                kinematic.ValueChanged += new ValueChangedDelegate(ReferredViscMethod_ValueChanged);

                if (kinematic.Value != null)
                {
                    _KinematicViscosityUnit = kinematic.Value.ToString();
                }
            }
            IVariable dynamic = _Device.GetOrCreateVariable("DEN_DynamicViscosityUnits");
            if (dynamic != null)
            {
                dynamic.ValueChanged -= new ValueChangedDelegate(ReferredViscMethod_ValueChanged);
                dynamic.ValueChanged += new ValueChangedDelegate(ReferredViscMethod_ValueChanged);

                if (dynamic.Value != null)
                {
                    _DynamicViscosityUnit = dynamic.Value.ToString();
                }
            }
            // Uses whatever was cached above. If any value is still missing it returns without
            // touching the enumeration, and the later read or a value change completes the item.
            HandleReferredVoscosityUnit();
            Initialize();
        }

        /// <summary>
        /// Requests all four source variables at priority 1. The callback accepts the response only
        /// when both the method and the matrix unit are present. The two unit strings are taken
        /// only if present, so missing ones keep their earlier values.
        /// </summary>
        private void Initialize()
        {
            ItemCollection readItemList = new ItemCollection();
            readItemList.Add(new Item("DEN_ReferredViscMethod"));
            readItemList.Add(new Item("MatrixDataUnit"));
            readItemList.Add(new Item("DEN_KinematicViscosityUnits"));
            readItemList.Add(new Item("DEN_DynamicViscosityUnits"));
            _Device.ReadAsync(new OperationContext { Priority = 1 }, readItemList, (DeviceReadCallback)delegate(ReadResponse readResponse)
            {
                if (_Device == null || readResponse == null)
                {
                    return;
                }
                if (readResponse.ResultCollection != null && readResponse.ResultCollection.Contains("DEN_ReferredViscMethod") && readResponse.ResultCollection["DEN_ReferredViscMethod"].Value != null &&
                    readResponse.ResultCollection.Contains("MatrixDataUnit") && readResponse.ResultCollection["MatrixDataUnit"].Value != null)
                {
                    _ViscosityMethod = Convert.ToInt32(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value);
                    _MatrixDataUnit = Convert.ToInt32(readResponse.ResultCollection["MatrixDataUnit"].Value);
                    if (readResponse.ResultCollection.Contains("DEN_KinematicViscosityUnits") && readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value != null)
                    {
                        _KinematicViscosityUnit = readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value.ToString();
                    }
                    if (readResponse.ResultCollection.Contains("DEN_DynamicViscosityUnits") && readResponse.ResultCollection["DEN_DynamicViscosityUnits"].Value != null)
                    {
                        _DynamicViscosityUnit = readResponse.ResultCollection["DEN_DynamicViscosityUnits"].Value.ToString();
                    }
                    // Runs once the read completes, which can be after the constructor has
                    // returned.
                    HandleReferredVoscosityUnit();
                }
            });
        }

        /// <summary>
        /// Ignores which variable changed and the event arguments. It reads the current values of
        /// all four through GetVariable, keeps a cached field when its variable is missing or null,
        /// and then rebuilds.
        /// </summary>
        private void ReferredViscMethod_ValueChanged(object sender, ValueChangedEventArgs args) // Callback to handle value changes.
        {
            if (_Device == null)
            {
                return;
            }
            IVariable viscMeth = _Device.GetVariable("DEN_ReferredViscMethod");
            if (viscMeth != null && viscMeth.Value != null)
            {
                _ViscosityMethod = Convert.ToInt16(viscMeth.Value);
            }
            IVariable measurement = _Device.GetVariable("MatrixDataUnit");
            if (measurement != null && measurement.Value != null)
            {
                _MatrixDataUnit = Convert.ToInt16(measurement.Value);
            }
            IVariable kinematic = _Device.GetVariable("DEN_KinematicViscosityUnits");
            if (kinematic != null && kinematic.Value != null)
            {
                _KinematicViscosityUnit = kinematic.Value.ToString();
            }
            IVariable dynamic = _Device.GetVariable("DEN_DynamicViscosityUnits");
            if (dynamic != null && dynamic.Value != null)
            {
                _DynamicViscosityUnit = dynamic.Value.ToString();
            }
            HandleReferredVoscosityUnit();
        }

        /// <summary>
        /// Chooses the unit list from the cached method and matrix unit. Method 2 with matrix unit
        /// 163 uses the kinematic list and value, and method 2 with any other matrix unit uses the
        /// dynamic list. Every other method uses the kinematic list, so method 1 with matrix unit 5
        /// attaches the kinematic enumeration and selects the cached kinematic unit.
        /// </summary>
        private void HandleReferredVoscosityUnit()
        {
            if (_ViscosityMethod == -1 || _MatrixDataUnit == -1 || string.IsNullOrEmpty(_DynamicViscosityUnit) || string.IsNullOrEmpty(_KinematicViscosityUnit))
            {
                return;
            }
            // Clearing first keeps entries of the previously chosen list from mixing with the new
            // one when the method switches.
            this.RemoveAllEnumItems();
            if (_ViscosityMethod == 2)
            {
                if (_MatrixDataUnit == 163)
                {
                    this.AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));
                    // FormatText runs after the enumeration is attached because its lookup walks
                    // this.Enumeration.
                    _FormattedText = FormatText(_KinematicViscosityUnit, "DEN_KinematicViscosityUnits");
                    SetValue(_KinematicViscosityUnit);
                }
                else
                {
                    this.AttachEnumeration(this._Device.FDADeviceConfiguration.GetEnumeration("DEN_DynamicViscosityUnitsEnumeration"));
                    _FormattedText = FormatText(_DynamicViscosityUnit, "DEN_DynamicViscosityUnits");
                    SetValue(_DynamicViscosityUnit);
                }
            }
            else
            {
                AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));
                _FormattedText = FormatText(_KinematicViscosityUnit, "DEN_KinematicViscosityUnits");
                SetValue(_KinematicViscosityUnit);
            }
        }

        public override string GetFormatedText()
        {
            return _FormattedText;
        }

        /// <summary>
        /// Turns a unit code into display text. Codes 253 and 255 read the definition's SpecialUnit
        /// variable synchronously; other codes return the matching enumeration entry's text, or the
        /// code itself when none matches. Empty is returned for a missing device or definition, a
        /// failed or null special-unit read, or any exception.
        /// </summary>
        public string FormatText(string itemvalue, string name)
        {
            if (_Device == null)
            {
                return string.Empty;
            }
            try
            {
                if (itemvalue == "253" || itemvalue == "255")
                {
                    object value = null;
                    VariableDefinition varDef = _Device.GetVariableDefinition(name);
                    if (varDef == null)
                    {
                        return string.Empty;
                    }
                    StatusCode transferstatus = this._Device.Read(varDef.SpecialUnit, out value);
                    if (StatusCode.IsGood(transferstatus) && value != null)
                    {
                        // Device strings can carry NUL padding, which Trim alone does not remove
                        // because NUL is not whitespace.
                        string value1 = value.ToString().Replace("\0", "");
                        string value2 = value1.Trim();
                        return value2;
                    }
                }
                else
                {
                    try
                    {
                        // Comparison is by string form, so an entry whose value is the number 5
                        // matches itemvalue "5".
                        foreach (EnumItem item in this.Enumeration)
                        {
                            if (item.Value.ToString() == itemvalue)
                            {
                                return item.Text;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // Reached when no entry matched or walking the enumeration threw, so the raw
                    // code is shown instead of empty text.
                    return itemvalue;
                }
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
    }



    /// <summary>
    /// Unit text for a process value: for the selected enumeration entry it follows that entry's
    /// variable definition to a unit variable and sets this item's Value to the unit's display
    /// text.
    /// </summary>
    public class BindablePVUnitDataItem : EnumDataItem
    {
        /// <summary>
        /// Caches unit data items by name so repeated selections reuse one item; it is disposed
        /// together with this item.
        /// </summary>
        private DataItemCollection _BindableItemCollection;
        public BindablePVUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            ay = logger;
            _BindableItemCollection = new DataItemCollection();
        }

        /// <summary>
        /// Returns the cached item, or creates one through the device and caches it. The collection
        /// is created again if Dispose has cleared it.
        /// </summary>
        private DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            DataItem dataItem = null;
            if (_BindableItemCollection == null)
            {
                _BindableItemCollection = new DataItemCollection();
            }
            if (_BindableItemCollection.Contains(dataItemName))
            {
                dataItem = _BindableItemCollection[dataItemName] as DataItem;
            }
            else
            {
                dataItem = _Device.CreateBindableDataItem(dataItemName);
                _BindableItemCollection.Add(dataItem);
            }
            return dataItem;
        }

        /// <summary>
        /// Accepts an EnumItem directly, or a raw value matched against the enumeration by string
        /// form. With no match at all, the raw value becomes the user value and the current entry
        /// is cleared. Value and Text notifications are raised even after an exception was logged.
        /// </summary>
        public override void SetValue(object value)
        {
            Guard.ArgumentNotNull(value, "value");
            bool valueSet = false;
            try
            {
                if (value is EnumItem)
                {
                    CurrentEnumDataValue = value as EnumItem;
                    _UserValue = CurrentEnumDataValue.Value;
                }
                else
                {
                    // With no enumeration the method returns before the notifications, so bound
                    // views are not told of this call.
                    if (Enumeration == null)
                    {
                        return;
                    }
                    foreach (EnumItem item in Enumeration)
                    {
                        if (item.Value.ToString() == value.ToString())
                        {
                            CurrentEnumDataValue = item;
                            _UserValue = CurrentEnumDataValue.Value;
                            valueSet = true;
                            break;
                        }
                    }
                    // For example a Bool item given 1 finds no entry whose value reads "1", then
                    // selects the entry whose value reads "True"; any other input selects "False".
                    if (!valueSet && Definition != null && Definition.DataType == "Bool")
                    {
                        try
                        {
                            string boolValue = "False";
                            if (value.ToString() == "1")
                            {
                                boolValue = "True";
                            }
                            foreach (EnumItem item in Enumeration)
                            {
                                if (item.Value.ToString() == boolValue.ToString())
                                {
                                    CurrentEnumDataValue = item;
                                    _UserValue = CurrentEnumDataValue.Value;
                                    valueSet = true;
                                    break;
                                }
                            }
                        }
                        catch (System.Exception eR)
                        {
                            ay.Exception("SetValue Exception occured", eR);
                        }
                    }
                    if (!valueSet)
                    {
                        _UserValue = value;
                        CurrentEnumDataValue = null;
                    }

                }
            }
            catch (System.Exception ed)
            {
                ay.Exception("Error in SetValue ",ed);
            }
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        /// <summary>
        /// Finds the entry whose value equals the result's value and resolves the unit of the
        /// variable that entry names. Fixed units take the localized text of a cached item, or the
        /// unit name when that text is empty. Special viscosity units take a cached viscosity
        /// item's formatted text, and other units are read asynchronously with the text applied in
        /// the callback.
        /// </summary>
        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");

            foreach (EnumItem item in Enumeration)
            {
                // The null check sits inside the loop, so a null result value stops at the first
                // entry, while an empty enumeration skips the check entirely.
                if (item.Value == null || itemValueResult.Value == null)
                {
                    ay.Error("Enumeration item value missing");
                    return;
                }
                if (item.Value.ToString() == itemValueResult.Value.ToString())
                {
                    VariableDefinition variableDef = _Device.GetVariableDefinition(item.Name);
                    if (variableDef == null)
                    {
                        ay.Error("Not able to find the unit tag");
                        return;
                    }
                    if (!string.IsNullOrEmpty(variableDef.Unit))
                    {
                        VariableDefinition unitVariableDefintion = _Device.GetVariableDefinition(variableDef.Unit);
                        if (unitVariableDefintion != null)
                        {
                            if (unitVariableDefintion.TypeOf == "FixedUnitVariable")
                            {
                                DataItem dataItem = GetOrCreateBindableDataItem(unitVariableDefintion.Name);
                                if (dataItem == null || string.IsNullOrEmpty(dataItem.Text))
                                {
                                    // Falls back to the unit variable's name so the item never
                                    // shows empty text for a fixed unit.
                                    Value = unitVariableDefintion.Name;
                                    return;
                                }
                                Value = _ResourceProvider.GetString(dataItem.Text);
                                return;
                            }
                            else if (unitVariableDefintion.TypeOf == "SpecialViscosityUnitDataItem")
                            {
                                // One viscosity item is built per unit name and reused on later
                                // calls. The text used is whatever that item has formatted so far.
                                if (_BindableItemCollection == null)
                                {
                                    _BindableItemCollection = new DataItemCollection();
                                }
                                BindableViscosityUnitDataItem bindableViscosityUnitDataItem = _BindableItemCollection.Contains(unitVariableDefintion.Name) ? _BindableItemCollection[unitVariableDefintion.Name] as BindableViscosityUnitDataItem : null;
                                if (bindableViscosityUnitDataItem == null)
                                {
                                    bindableViscosityUnitDataItem = new BindableViscosityUnitDataItem(unitVariableDefintion, _Device, _ResourceProvider, ay);
                                    _BindableItemCollection.Add(bindableViscosityUnitDataItem);
                                }
                                ItemValueResult reloadResult = new ItemValueResult();
                                string value = string.Empty;
                                reloadResult.Name = unitVariableDefintion.Name;

                                value = bindableViscosityUnitDataItem.GetFormatedText();
                                // new char[1] holds a single NUL character, so leading and
                                // trailing NULs are stripped before the whitespace trim.
                                value = value.Trim(new char[1]);
                                reloadResult.Unit = value.Trim();
                                this.Value = reloadResult.Unit;
                            }

                            else
                            {
                                // Any other unit type is read from the device. The return below
                                // leaves the method before the callback runs, and SetValue is
                                // applied later with the item's text after its Value is updated.
                                DataItem dataItem = GetOrCreateBindableDataItem(unitVariableDefintion.Name);
                                if (dataItem != null)
                                {
                                    ItemCollection readItemList = new ItemCollection();
                                    readItemList.Add(new Item(dataItem.Name));
                                    IAsyncResult operation = _Device.ReadAsync(new OperationContext(), readItemList, (DeviceReadCallback)delegate(ReadResponse responseResponse)
                                    {
                                        if (_Device != null && responseResponse != null)
                                        {
                                            ItemValueResultCollection results = responseResponse.ResultCollection;

                                            if (dataItem != null)
                                            {
                                                dataItem.Value = results[dataItem.Name].Value;
                                                SetValue(dataItem.Text);
                                            }
                                        }
                                    });
                                    return;
                                }
                                else
                                {
                                    // When no data item could be created the unit is set to an
                                    // empty string instead of keeping the previous text.
                                    SetValue("");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the cached unit items with this item. Nulling the field makes a later
        /// GetOrCreateBindableDataItem start a new collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _BindableItemCollection != null)
            {
                _BindableItemCollection.Dispose();
                _BindableItemCollection = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Unit text where codes 253 and 255 take their text from the variable named by the
    /// definition's SpecialUnit instead of the enumeration.
    /// </summary>
    internal class BindableSpecialUnitDataItem : EnumDataItem
    {
        public BindableSpecialUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            ay = logger;
        }

        /// <summary>
        /// Uses the cached value of the special-unit variable when present; otherwise it reads the
        /// variable synchronously at priority 1 and logs the text. If neither yields a value, or
        /// the code is anything else, it falls back to the base formatting.
        /// </summary>
        public override string GetFormatedText()
        {
            string text = string.Empty;
            if (Value == null)
            {
                return string.Empty;
            }
            // Value is compared in string form, so a numeric 253 and the text "253" both match.
            if (Value.ToString() == "253" || Value.ToString() == "255")
            {
                VariableDefinition varDef = _Device.GetVariableDefinition(Name);
                if (varDef == null)
                {
                    return string.Empty;
                }
                IVariable var = _Device.GetOrCreateVariable(varDef.SpecialUnit);
                if (var.Value != null)
                {
                    text = var.Value.ToString();
                    return var.Value.ToString();
                }
                else
                {
                    ItemCollection readItemList = new ItemCollection();
                    readItemList.Add(new Item(varDef.SpecialUnit));
                    DiagnosticInfoCollection diagnostics = null;
                    ItemValueResultCollection results = _Device.ReadSync(new OperationContext { Priority = 1 }, readItemList, out diagnostics);
                    if (results != null && results[varDef.SpecialUnit].Value != null)
                    {
                        text = results[varDef.SpecialUnit].Value.ToString();
                        ay.Debug(" Read Special unit from device. Special Unit for " + varDef.SpecialUnit + " is : " + text);
                        return text;
                    }
                }
            }
            return base.GetFormatedText();
        }
    }


    /// <summary>
    /// The value is fixed at construction. String definitions hold the localized text found by
    /// using the definition's Value as a resource key; other types hold the raw Value.
    /// </summary>
    public class BindableStaticDataItem : DataItem
    {
        public BindableStaticDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            if (dataItemDefinition.DataType == "String")
            {
                Value = _ResourceProvider.GetString(dataItemDefinition.Value);
            }
            else
            {
                Value = dataItemDefinition.Value;
            }
        }
    }

    /// <summary>
    /// Shows the localized label of its definition and looks it up again on each culture change.
    /// </summary>
    public class BindableScreenLabelDataItem : DataItem
    {
        public BindableScreenLabelDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            Value = stringProvider.GetString(dataItemDefinition.Label);
        }

        public override void OnCultureChanged(string culture)
        {
            Value = _ResourceProvider.GetString(Definition.Label);
        }
    }

    public class BindableFixedUnitDataItem : DataItem
    {
        public BindableFixedUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            this.Value = stringProvider.GetString(dataItemDefinition.Label);

        }
        public override void OnCultureChanged(string culture)
        {
            this.Value = _ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// Returns the localized label freshly on each call rather than the stored Value.
        /// </summary>
        public override string GetFormatedText()
        {
            return _ResourceProvider.GetString(Definition.Label);
        }
    }
}
