/*
 * Represents one named device variable whose metadata comes from the device's variable definitions
 * and whose value arrives through UpdateValue. The constructor only records the name and device;
 * Initialize must run next to load the definition, unit variable, formatter and the related
 * variables in RefreshVariables. When UpdateValue sees a changed value, it puts the variable on
 * the device's change notification queue, while FireValueChanged raises the event to subscribers
 * as a separate call. Text and UnitText turn the raw value and its unit code into localized
 * display strings through the device's resource provider.
 */
using System;
using System.Linq;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Localization;
using SOLRELIO.Network;


namespace SOLRELIO.Data
{
    /// <summary>
    /// UnitDescription, the unit code lookup and the Title and ItemName setters read Definition
    /// without a null check, so they assume Initialize found a definition.
    /// </summary>
    public class Variable : IVariable, IDisposable, IPrintable
    {
        /// <summary>
        /// Backing delegate for ValueChanged; Close sets it to null, which drops every subscriber
        /// at once.
        /// </summary>
        private ValueChangedDelegate _ValueChanged;

        public event ValueChangedDelegate ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        public IDevice Device { get; protected set; }
        public String Name { get; protected set; }
        /// <summary>
        /// Holds whatever Value was before the last UpdateValue call, even when the two are equal.
        /// </summary>
        public object OldValue { get; protected set; }
        public object Value { get; protected set; }
        /// <summary>
        /// Updated changes on every UpdateValue call, while LastReadTimeStamp changes only when the
        /// value differs.
        /// </summary>
        public DateTime Updated { get; protected set; }
        public VariableDefinition Definition { get; protected set; }
        public EnumerationDefinition Enumeration { get; protected set; }
        /// <summary>
        /// Set in Initialize; UnitText and UnitCode do not use it and look the unit up again from
        /// the definition.
        /// </summary>
        public IVariable Unit { get; protected set; }
        /// <summary>
        /// Filled by Initialize with the variables listed in the definition's relational child
        /// collection and keyed by variable name.
        /// </summary>
        public VariableCollection RefreshVariables { get; protected set; }
        public bool IsExpired { get; protected set; }
        public bool IsCacheable { get; protected set; }
        public IValueFormatter Formatter { get; protected set; }
        public DateTime LastReadTimeStamp { get; protected set; }


        /// <summary>
        /// Only detaches event handlers; the definition, unit and other references stay until
        /// Dispose.
        /// </summary>
        public void Close()
        {
            _ValueChanged = null;
        }

		/// <summary>
		/// Only stores the name and device, so Definition and the other metadata stay null until
		/// Initialize.
		/// </summary>
		public Variable(string name, IDevice device)
		{
			this.Name = name;
			this.Device = device;
			this.RefreshVariables = new VariableCollection();
		}

		/// <summary>
		/// A value of -1 means no unit code is cached yet; UnitCode fills it lazily and UnitText
		/// overwrites it.
		/// </summary>
		private int _unitCode=-1;

		/// <summary>
		/// Subclasses override this and call the base first, as EnumVariable does, because they
		/// rely on Definition being loaded here.
		/// </summary>
		public virtual void Initialize()
        {
            this.Definition = Device.GetVariableDefinition(this.Name);

            // If no definition is found, the variable keeps its defaults: not cacheable, not
            // expired, and no unit, formatter or refresh variables.
            if (this.Definition != null)
            {

                IsCacheable = this.Definition.IsCacheable;
                IsExpired = this.Definition.IsExpired;

                // Unit and Formatter are names in the definition, and an empty name leaves the
                // matching property null.
                if (!string.IsNullOrEmpty(this.Definition.Unit))
                {
                    Unit = this.Device.GetVariable(this.Definition.Unit);
                }

                if (!string.IsNullOrEmpty(this.Definition.Formatter))
                {
                    Formatter = this.Device.GetFormatter(this.Definition.Formatter);
                }

                if (this.Definition.Children != null)
                {
                    // Matches on the exact runtime type, so a subclass of
                    // RelationalVariableCollectionDefinition is not picked, and only the first
                    // matching child is used.
                    RelationalVariableCollectionDefinition rVars = this.Definition.Children.Where(
                        C => C.GetType().Equals(typeof(RelationalVariableCollectionDefinition))).FirstOrDefault() as RelationalVariableCollectionDefinition;

                    if (rVars != null && rVars.Children != null)
                    {
                        foreach (var item in rVars.Children)
                        {
                            if (item != null)
                            {
                                IVariable variableToAdd = this.Device.GetVariable(item.Name);
                                // RefreshVariables is keyed by name, so two children naming the
                                // same variable make Add throw.
                                RefreshVariables.Add(variableToAdd);
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Called with a freshly read value; only a change, per the comparison below, stamps
        /// LastReadTimeStamp and queues a notification, so repeated identical reads keep the old
        /// stamp.
        /// </summary>
        public void UpdateValue(Object value)
        {

            this.OldValue = this.Value;
            this.Value = value;
            this.Updated = DateTime.Now;

            // Values are compared with Equals, so two boxed numbers with the same value do not
            // count as a change.
            if (!object.Equals(this.OldValue, this.Value))
            {

                this.LastReadTimeStamp = DateTime.Now;

                // Queues this variable instead of raising ValueChanged directly, so a variable
                // that changes several times can be enqueued several times. Without a device or a
                // queue, the change is still stored but not announced.
                if (this.Device != null && this.Device.PublishChangeNotificationQueue != null)
                    this.Device.PublishChangeNotificationQueue.Enqueue(this);

            }

        }

        /// <summary>
        /// Raises ValueChanged with the current and previous values as they stand at this moment,
        /// so if UpdateValue has run again since the change was queued, subscribers see the latest
        /// pair.
        /// </summary>
        public void FireValueChanged()
        {
            if (this._ValueChanged != null)
            {
                this._ValueChanged(this, new ValueChangedEventArgs(this.Value, this.OldValue));
            }
        }

        /// <summary>
        /// Uses only the result's Value; its status code, diagnostic info and timestamp are not
        /// used, so a failed read with a null value is stored like any other null.
        /// </summary>
        public void UpdateValue(ItemValueResult valueResult)
        {
            UpdateValue(valueResult.Value);
        }

        public bool IsPrintable
        {
            get { return true; }
        }

        /// <summary>
        /// Reading gives an empty string before a definition exists, and the setter writes straight
        /// into the definition object.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.Definition == null)
                    return string.Empty;
                else
                    return this.Definition.Label;
            }
            set
            {
                this.Definition.Label = value;
            }
        }

        public string ItemName
        {
            get
            {
                if (this.Definition == null)
                    return string.Empty;
                else
                    return this.Definition.Name;
            }
            set
            {
                this.Definition.Name = value;
            }
        }

        /// <summary>
        /// An enum-typed definition shows the localized label of the enumeration item that matches
        /// the value's string form. Any other definition, or an enum value with no matching item,
        /// shows Value.ToString. A null Value or a missing definition gives an empty string.
        /// </summary>
        public string Text
        {
            get
            {

                string reVal = string.Empty;

                if (this.Value != null)
                {
                    if (this.Definition != null)
                    {
                        if (this.Definition is EnumVariableDefinition)
                        {
                            // Looks the enumeration up again on each read instead of using the
                            // Enumeration property; for a value 2, the item GetItemMatchingValue
                            // returns for "2" has its Label passed to GetString as a resource key.
                            EnumerationDefinition enumDef = this.Device.GetEnumeration(this.Definition.Enum);
                            if (enumDef != null)
                            {
                                EnumItemDefinition item = enumDef.GetItemMatchingValue(this.Value.ToString());
                                if (item != null)
                                {
                                    reVal = this.Device.ResourceProvider.GetString(item.Label);
                                    return reVal;
                                }

                            }
                        }

                        reVal = this.Value.ToString();
                    }
                }
                return reVal;
            }
        }

        /// <summary>
        /// Resolves the unit shown next to the value. A fixed unit definition gives its localized
        /// text directly; otherwise the unit variable's value is read as an integer code, cached in
        /// UnitCode and turned into text through the device configuration, with codes 253 and 255
        /// taking the special unit paths. Any path that cannot resolve ends in an empty string.
        /// </summary>
        public string UnitText
        {
            get
            {
                if (this.Definition != null)
                {
                    if (!string.IsNullOrEmpty(this.Definition.Unit))
                    {

                        VariableDefinition unitDef = this.Device.GetVariableDefinition(this.Definition.Unit);
                        if (unitDef != null)
                        {

                            // For a fixed unit, the definition's Value is a resource key, not a
                            // code, so no unit variable is read.
                            if (unitDef is FixedUnitVariableDefinition)
                            {
                                string unitString = this.Device.ResourceProvider.GetString(unitDef.Value);
                                return unitString;
                            }

                            IVariable unitVariable = this.Device.GetOrCreateVariable(unitDef.Name);
                            // unitName starts as this variable's own name, and the device
                            // configuration maps that name plus the code to text.
                            string unitName = this.Name;

                            // An unread or blank unit variable is recovered only for the two
                            // secondary-variable range definitions; every other definition returns
                            // empty here.
                            if (unitVariable == null || unitVariable.Value == null || string.IsNullOrEmpty(unitVariable.Value.ToString()))
                            {
                                // The comparison is made on the definition's ToString, not on its
                                // Name property.
                                if (this.Definition.ToString() == "SecondaryVariableAt4mA" || this.Definition.ToString() == "SecondaryVariableAt20mA")
                                {
                                    // For these two, the unit is found indirectly: the HART
                                    // secondary variable code is matched in its enumeration, the
                                    // matching item names another variable, and that variable's
                                    // unit definition supplies the unit.
                                    IVariable secCodeHart = this.Device.GetOrCreateVariable("SecondaryVariableCodeHART");
                                    if (secCodeHart == null || secCodeHart.Value == null)
                                    {
                                        return string.Empty;
                                    }
                                    EnumerationDefinition enumDef = this.Device.GetEnumeration("SecondaryVariableCodeHARTEnumeration");
                                    if (enumDef != null)
                                    {
                                        // If there is no enumeration or no matching named item,
                                        // nothing is replaced, and the still-empty unit variable
                                        // makes the parse check below return empty.
                                        EnumItemDefinition item = enumDef.GetItemMatchingValue(secCodeHart.Value.ToString());
                                        if (item != null && !String.IsNullOrEmpty(item.Name))
                                        {
                                            VariableDefinition varDef = this.Device.GetVariableDefinition(item.Name);
                                            if (varDef != null && !String.IsNullOrEmpty(varDef.Unit))
                                            {
                                                VariableDefinition variableDef = this.Device.GetVariableDefinition(varDef.Unit);

                                                // An enum unit replaces unitVariable, unitName and
                                                // unitDef, so the shared code below handles it; a
                                                // fixed unit returns its localized text; any other
                                                // definition type falls through and returns empty at
                                                // the parse check.
                                                if (variableDef is EnumVariableDefinition)
                                                {
                                                    IVariable vari = this.Device.GetOrCreateVariable(variableDef.Name);
                                                    if (vari == null || vari.Value == null)
                                                    {
                                                        return string.Empty;
                                                    }
                                                    unitVariable = vari;
                                                    // The unit text lookup below then uses the name of
                                                    // the selected variable; this variable keeps its own.
                                                    unitName = item.Name;
                                                    unitDef = variableDef;
                                                }
                                                else if (variableDef is FixedUnitVariableDefinition)
                                                {
                                                    string unitString = this.Device.ResourceProvider.GetString(variableDef.Value);
                                                    return unitString;
                                                }
                                            }
                                            else
                                            {
                                                return string.Empty;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }

                            int unitCode = 0;
                            // A value that is not an integer string, such as "abc", gives an empty
                            // result instead of throwing.
                            if (unitVariable == null || unitVariable.Value == null || !int.TryParse(unitVariable.Value.ToString(), out unitCode))
                            {
                                return string.Empty;
                            }

                            // Caching the code here means a later UnitCode read returns it without
                            // calling GetUnitCode.
                            this.UnitCode = unitCode;


                            if (this.UnitCode == 255 || this.UnitCode == 253)
                            { // 255 is Special unit; 253 is Custom Special Unit
                                // With no special unit variable named, a fixed resource key
                                // supplies the text.
                                if (string.IsNullOrEmpty(unitDef.SpecialUnit))
                                {
                                    return this.Device.ResourceProvider.GetString("Special_2_Hz");
                                }
                                else
                                {
                                    // These three range unit codes follow one more level of
                                    // indirection, shaped like the secondary-variable path above,
                                    // and any exception inside returns empty.
                                    if (unitDef.Name == "PVRngValUnitsCode"
                                        || unitDef.Name == "SecondaryVariableAnalogOutUprLwrRngValsUnitsCode"
                                        || unitDef.Name == "TertiaryVariableAnalogOutUprLwrRngValsUnitsCode")
                                    {
                                        try
                                        {
                                            IVariable variable = this.Device.GetOrCreateVariable(unitDef.SpecialUnit);
                                            if (variable != null && variable.Value != null)
                                            {
                                                VariableDefinition varDef = this.Device.GetVariableDefinition(unitDef.SpecialUnit);

                                                if (varDef is EnumVariableDefinition)
                                                {

                                                    EnumerationDefinition enumDef = this.Device.GetEnumeration(varDef.Enum);
                                                    if (enumDef != null)
                                                    {
                                                        // The special unit variable's value selects an
                                                        // enumeration item whose name is a variable, and
                                                        // that variable's unit variable supplies a second
                                                        // code.
                                                        EnumItemDefinition item = enumDef.GetItemMatchingValue(variable.Value.ToString());
                                                        if (item != null && !string.IsNullOrEmpty(item.Name))
                                                        {
                                                            VariableDefinition varDef1 = this.Device.GetVariableDefinition(item.Name);
                                                            if (varDef1 != null && !String.IsNullOrEmpty(varDef1.Unit))
                                                            {
                                                                VariableDefinition variableDef1 = this.Device.GetVariableDefinition(varDef1.Unit);
                                                                IVariable vari = this.Device.GetOrCreateVariable(varDef1.Unit);
                                                                if (vari != null && vari.Value != null && variableDef1 != null)
                                                                {
                                                                    int unitCode1 = 0;
                                                                    // A second code that is not numeric is shown exactly
                                                                    // as read.
                                                                    if (!int.TryParse(vari.Value.ToString(), out unitCode1))
                                                                        return vari.Value.ToString();

                                                                    // A second special code returns "Special" when that
                                                                    // unit definition names no special unit, or else the
                                                                    // raw value of its special unit variable. Any other
                                                                    // second code falls out of the nested checks, and
                                                                    // the method ends with an empty string.
                                                                    if (unitCode1 == 253 || unitCode1 == 255)
                                                                    {
                                                                        if (string.IsNullOrEmpty(variableDef1.SpecialUnit))
                                                                        {
                                                                            return "Special";
                                                                        }
                                                                        else
                                                                        {
                                                                            IVariable unit = this.Device.GetOrCreateVariable(variableDef1.SpecialUnit);
                                                                            if (unit != null && unit.Value != null)
                                                                            {
                                                                                string unitString = unit.Value.ToString();
                                                                                return unitString;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            return string.Empty;
                                        }

                                    }
                                    else
                                    {
                                        // For all other unit definitions, the special unit
                                        // variable's raw value is shown rather than a localized
                                        // string.
                                        IVariable variable = this.Device.GetOrCreateVariable(unitDef.SpecialUnit);
                                        if (variable.Value != null)
                                        {
                                            string unitString = variable.Value.ToString();
                                            return unitString;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For example, code 32 on a variable named Level is looked up as
                                // GetUnitText("Level", 32), and the key it returns is localized.
                                string resourceKey = this.Device.FDADeviceConfiguration.GetUnitText(unitName, this.UnitCode);
                                string unitString = this.Device.ResourceProvider.GetString(resourceKey);
                                return unitString;
                            }
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Reports only whether a value has been received, so an explicit null value counts as an
        /// error.
        /// </summary>
        public string Status
        {
            get
            {
                if (this.Value == null)
                    return "error";
                else
                    return "ok";
            }
        }

        /// <summary>
        /// Gives "Error" before a definition exists and otherwise the localized description text.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.Definition == null)
                    return "Error";
                else
                    return this.Device.ResourceProvider.GetString(this.Definition.Description);
            }
        }

        /// <summary>
        /// Cached lazily: the first read calls GetUnitCode and stores the result. Because
        /// GetUnitCode returns -1 when nothing is found, the cache stays empty in that case and
        /// later reads try again.
        /// </summary>
        public int UnitCode
        {
            get
            {
                if (_unitCode != -1)
                    return _unitCode;

                _unitCode = GetUnitCode();
                return _unitCode;
            }
            private set { _unitCode = value; }

        }

        /// <summary>
        /// Gives the localized description of the unit definition named in this variable's
        /// definition, or an empty string when that definition is not found.
        /// </summary>
        public string UnitDescription
        {
            get
            {
                VariableDefinition unitDef = this.Device.GetVariableDefinition(this.Definition.Unit);
                if (unitDef != null)
                {
                    string unitDescription = this.Device.ResourceProvider.GetString(unitDef.Description);
                    return unitDescription;
                }

                return "";
            }
        }

        /// <summary>
        /// Returns -1 when there is no unit, when the unit is fixed (a fixed unit has no numeric
        /// code), or when its variable has no value yet.
        /// </summary>
        private int GetUnitCode()
        {

            int unitCode = -1;

            if (!string.IsNullOrEmpty(this.Definition.Unit))
            {
                VariableDefinition unitDef = this.Device.GetVariableDefinition(this.Definition.Unit);
                if (unitDef != null && !(unitDef is FixedUnitVariableDefinition))
                {
                    IVariable variable = this.Device.GetOrCreateVariable(unitDef.Name);

                    if (variable != null && variable.Value != null)
                    {
                        // Convert.ToInt32 accepts numeric types and numeric strings and throws on
                        // anything else, unlike the TryParse in UnitText.
                        unitCode = Convert.ToInt32(variable.Value);
                    }
                }
            }

            return unitCode;
        }
        

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes each held reference and sets it to null, so a second Dispose finds nothing left
        /// to do. The unit variable and the refresh variables are disposed along with this one.
        /// Event subscribers stay attached; Close removes them.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {

            if (disposable)
            {

                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }

                if (Enumeration != null)
                {
                    Enumeration.Dispose();
                    Enumeration = null;
                }

                if (Unit != null)
                {
                    Unit.Dispose();
                    Unit = null;
                }

                if (RefreshVariables != null)
                {
                    // VariableCollection.Dispose disposes each variable it holds before emptying
                    // itself.
                    RefreshVariables.Dispose();
                    RefreshVariables = null;
                }

                if (Formatter != null)
                {
                    Formatter.Dispose();
                    Formatter = null;

                }

            }
        }


    }
}
