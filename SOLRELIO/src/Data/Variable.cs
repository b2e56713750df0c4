using SOLRELIO.Configuration;
using SOLRELIO.Network;
using System;
using System.Linq;
using System.Text;
using SOLRELIO.Common;

namespace SOLRELIO.Data
{
  /// <summary>
  /// A device variable that loads its definition, holds its current and previous values, and turns
  /// its value and unit into display text.
  /// </summary>
  public class Variable : IVariable, IDisposable, IPrintable
  {
    #region Properties

    public IDevice Device
    {
      get;
      protected set;
    }

    private ValueChangedDelegate _ValueChanged;

    /// <summary>
    /// Occurs when [value changed].
    /// </summary>
    public event ValueChangedDelegate ValueChanged
    {
      add
      {
        _ValueChanged += value;
      }
      remove
      {
        _ValueChanged -= value;
      }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the old value.
    /// </summary>
    /// <value>The old value.</value>
    public object OldValue
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    /// <value>The value.</value>
    public Object Value { get; protected set; }

    /// <summary>
    /// Gets or sets the updated.
    /// </summary>
    /// <value>The updated.</value>
    public DateTime Updated { get; protected set; }

    /// <summary>
    /// Gets or sets the variable definition.
    /// </summary>
    /// <value>The variable definition.</value>
    public VariableDefinition Definition
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the enumeration.
    /// </summary>
    /// <value>The enumeration.</value>
    public EnumerationDefinition Enumeration
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the unit.
    /// </summary>
    /// <value>The unit.</value>
    public IVariable Unit
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the refresh variables.
    /// </summary>
    /// <value>The refresh variables.</value>
    public VariableCollection RefreshVariables
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is expired.
    /// </summary>
    /// <value><c>true</c> if this instance is expired; otherwise, <c>false</c>.</value>
    public bool IsExpired
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is cacheable.
    /// </summary>
    /// <value><c>true</c> if this instance is cacheable; otherwise, <c>false</c>.</value>
    public bool IsCacheable
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the formatter.
    /// </summary>
    /// <value>The formatter.</value>
    public SOLRELIO.Localization.IValueFormatter Formatter
    {
      get;
      protected set;
    }

    /// <summary>
    /// Gets or sets the time of the last value change.
    /// </summary>
    /// <value>The last read time stamp.</value>
    public DateTime LastReadTimeStamp
    {
      get;
      protected set;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Close()
    {
      // Removes every ValueChanged subscriber at once.
      _ValueChanged = null;
    }

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="Variable"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="device">The device.</param>
    public Variable(string name, IDevice device)
    {
      Name = name;
      Device = device;
      RefreshVariables = new VariableCollection();
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public virtual void Initialize()
    {
      // Device must be set before this is called; a missing definition leaves every other property
      // at its default.
      Definition = Device.GetVariableDefinition(Name);

      if (Definition != null)
      {
        IsCacheable = Definition.IsCacheable;
        IsExpired = Definition.IsExpired;

        if (!string.IsNullOrEmpty(Definition.Unit))
        {
          Unit = Device.GetVariable(Definition.Unit);
        }

        if (!string.IsNullOrEmpty(Definition.Formatter))
        {
          Formatter = Device.GetFormatter(Definition.Formatter);
        }

        if (Definition.Children != null)
        {
          // Only the first child of exactly this type is used; subclasses of it do not match.
          RelationalVariableCollectionDefinition relationalCollection = Definition.Children.Where(C => C.GetType().Equals(typeof(RelationalVariableCollectionDefinition))).FirstOrDefault() as RelationalVariableCollectionDefinition;

          if (relationalCollection != null)
          {
            if (relationalCollection.Children != null)
            {
              foreach (ElementDefinition childVariable in relationalCollection.Children)
              {
                if (childVariable != null)
                {
                  // Any lookup result is added, and a duplicate name makes Add throw.
                  IVariable variable = Device.GetVariable(childVariable.Name);
                  RefreshVariables.Add(variable);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Updates the value.
    /// </summary>
    /// <param name="value">The value.</param>
    public void UpdateValue(Object value)
    {
      // Every call moves the current value into OldValue, even when the new value is the same.
      OldValue = Value;
      Value = value;
      Updated = DateTime.Now;

      // This compares with Equals, so two equal boxed values such as 5 and 5 do not count as a
      // change.
      if(!object.Equals(OldValue, Value))
      {
        LastReadTimeStamp = DateTime.Now;

        if (Device != null && Device.PublishChangeNotificationQueue != null)
        {
          // Queues the change for later publishing; FireValueChanged decides separately whether
          // the event is raised.
          Device.PublishChangeNotificationQueue.Enqueue(this);
        }
      }
    }

    public void FireValueChanged()
    {
      if (_ValueChanged != null)
      {
        // check if the value changed before actually raising the event
        // that being said, various casts back and forth from string to object
        // and back might not get a 100% safe equal test if they result in different formatting
        // but we'll see

        string newValue = Value == null ? string.Empty : Value.ToString();
        string oldValue = OldValue == null ? string.Empty : OldValue.ToString();

        // Compares text forms, so null and an empty string count as equal and raise nothing.
        if (!newValue.Equals(oldValue))
        {
          _ValueChanged(this, new ValueChangedEventArgs(Value, OldValue));
        }
      }
    }

    /// <summary>
    /// Updates the value.
    /// </summary>
    /// <param name="valueResult">The value result.</param>
    public void UpdateValue(ItemValueResult valueResult)
    {
      // Only the value is used; the status and timestamp of the result are ignored.
      UpdateValue(valueResult.Value);
    }

    #endregion

    #region IPrintable Members

    /// <summary>
    /// Gets a value indicating whether this instance is printable.
    /// </summary>
    /// <value><c>true</c> if this instance is printable; otherwise, <c>false</c>.</value>
    public bool IsPrintable
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Gets or sets the title to print.
    /// </summary>
    /// <value>The printable title.</value>
    public string Title
    {
      get
      {
        if (Definition == null) { return string.Empty; }

        return Definition.Label;
      }
      set
      {
        Definition.Label = value;
      }
    }

    /// <summary>
    /// Gets or sets the Item Name to print.
    /// </summary>
    /// <value>The printable item Name.</value>
    public string ItemName
    {
      get
      {
        if (Definition == null) { return string.Empty; }

        return Definition.Name;
      }
      set
      {
        Definition.Name = value;
      }
    }

    /// <summary>
    /// Gets or sets the text to print.
    /// </summary>
    /// <value>The printable text.</value>
    public string Text
    {
      get
      {
        string text = string.Empty;

        if (Value != null && Definition != null)
        {
          if (Definition is EnumVariableDefinition)
          {
            if (!string.IsNullOrEmpty(Definition.Enum))
            {
              EnumerationDefinition enumDefinition = Device.GetEnumeration(Definition.Enum);
              if (enumDefinition != null)
              {
                EnumItemDefinition itemDefinition = GetItemMatchingValue(Value.ToString(), enumDefinition);

                if (itemDefinition != null)
                {
                  text = Device.ResourceProvider.GetString(itemDefinition.Label);

                  // With both features enabled, this one item is shown with the concentration
                  // label instead of its own.
                  if (Device.IsFeatureEnabled("IsOrionRelativeDensity") && Device.IsFeatureEnabled("ED") && itemDefinition.Name == "EDConcentration1")
                  {
                    text = Device.ResourceProvider.GetString("res_Concentration");
                  }
                  return text;
                }
                else
                {
                  // When the value has no matching item, the configuration is loaded again from a
                  // derived path and the match is tried once more.
                  string configurationFilePath = Device.FDADeviceConfigurationPath;
                  if(!string.IsNullOrEmpty(configurationFilePath))
                  {
                    Device.FDADeviceConfiguration.Load(configurationFilePath.Replace('0','1'));
                  }
                  itemDefinition = GetItemMatchingValue(Value.ToString(), enumDefinition);
                
                  // If the second match also fails, the text stays empty and the raw value is not
                  // shown.
                  if (itemDefinition != null)
                  {
                    
                    text = Device.ResourceProvider.GetString(itemDefinition.Label);
                    return text;
                  }
                }
              }
              else
              {
                // Without an enumeration definition, the raw value is shown instead.
                text = Value.ToString();
              }
            }
            else
            {
              text = Value.ToString();
            }
          }
          else
          {
            text = Value.ToString();
          }
        }
        return text;
      }
    }

    public string UnitText
    {
      get
      {
        if (Definition != null)
        {
          if (!string.IsNullOrEmpty(Definition.Unit))
          {
            VariableDefinition unitDefinition = Device.GetVariableDefinition(Definition.Unit);
            if (unitDefinition != null)
            {
              if (unitDefinition is FixedUnitVariableDefinition)
              {
                string unit = Device.ResourceProvider.GetString(unitDefinition.Value);
                
                return unit;
              }
              else
              {
                IVariable unitVariable = Device.GetOrCreateVariable(unitDefinition.Name);
                if (unitVariable == null || unitVariable.Value == null)
                {
                  return string.Empty;
                }
                int parsedUnitCode = 0;
                // A unit value that is not an integer gives no unit text.
                bool isUnitInteger = int.TryParse(unitVariable.Value.ToString(), out parsedUnitCode);

                if (isUnitInteger == false)
                {
                  return string.Empty;
                }

                // Writes the parsed code into the cached UnitCode, so later reads return this code
                // and do not look it up again.
                UnitCode = parsedUnitCode;

                if (UnitCode == (int)RelativeDensityUnitCode.VolumetricFlowRateUnitsAreStandard || UnitCode == (int)RelativeDensityUnitCode.VolumetricFlowRateUnitsAreSpecial)
                {
                  // For these codes, only this unit variable takes its text from the device
                  // configuration.
                  if (unitDefinition.Name == "StdOrSpclVolumeFlowRateUnitCode")
                  {
                    string text = Device.FDADeviceConfiguration.GetUnitText(Name, UnitCode);
                    string unit = Device.ResourceProvider.GetString(text);
                    return unit;
                  }
                }

                if (UnitCode == (int)RelativeDensityUnitCode.VolumetricFlowRateUnitsAreStandard && unitDefinition.Name == "DEN_DynamicViscosityUnits")
                {
                    string text = Device.FDADeviceConfiguration.GetUnitText(Name, UnitCode);
                    string unit = Device.ResourceProvider.GetString(text);
                    return unit;
                }

                // These codes mean the unit comes from a special-unit variable, not from the code
                // itself.
                if (UnitCode == (int)RelativeDensityUnitCode.DensityUnitsAreSpecial || UnitCode == (int)RelativeDensityUnitCode.AirDensityOrMolecularMassUnitsAreSpecial
                                                                                      || UnitCode == (int)RelativeDensityUnitCode.VolumetricFlowRateUnitsAreStandard
                                                                                      || UnitCode == (int)RelativeDensityUnitCode.VolumetricFlowRateUnitsAreSpecial)
                {
                  // With no special-unit variable defined, the fixed word Special is returned.
                  if (string.IsNullOrEmpty(unitDefinition.SpecialUnit))
                  {
                    return "Special";
                  }

                  if (unitDefinition.Name == "PrimaryMAOutputUnit" || unitDefinition.Name == "SecondaryMAOutputUnit")
                  {
                    try
                    {
                      IVariable variable = Device.GetOrCreateVariable(unitDefinition.SpecialUnit);
                      if (variable != null && variable.Value != null)
                      {
                        VariableDefinition varDef = Device.GetVariableDefinition(unitDefinition.SpecialUnit);
                        if(varDef is EnumVariableDefinition)
                        {
                          EnumerationDefinition enumDef = Device.GetEnumeration(varDef.Enum);
                          if(enumDef != null)
                          {
                            EnumItemDefinition itemDefn = GetItemMatchingValue(variable.Value.ToString(), enumDef);
                            if (itemDefn != null && !string.IsNullOrEmpty(itemDefn.Name))
                            {
                              //if variable is DensityOutputPv1SpecialUnitId or DensityOutputPv2SpecialUnitId and unitcode is 170(DynamicVicosity), 
                              //return PascalSeconds
                              if (UnitCode == (int)RelativeDensityUnitCode.VolumetricFlowRateUnitsAreStandard)// 170
                              {
                                if (itemDefn.Name == "PrimaryRefferedViscosity" || itemDefn.Name == "SecondaryRefferedViscosity")
                                {
                                  return Device.ResourceProvider.GetString("PascalSeconds");
                                }
                              }

                              VariableDefinition eccvarDef = Device.GetVariableDefinition(itemDefn.Name);
                              if (eccvarDef != null && !string.IsNullOrEmpty(eccvarDef.Unit))
                              {
                                VariableDefinition unitVariableDefinition = Device.GetVariableDefinition(eccvarDef.Unit);
                                IVariable eccVariable = Device.GetOrCreateVariable(eccvarDef.Unit);
                                if (eccVariable != null && eccVariable.Value != null && unitVariableDefinition != null)
                                {
                                  int eccUnitCode = 0;
                                  bool isEccUnitInteger = int.TryParse(eccVariable.Value.ToString(), out eccUnitCode);
                                  if (isEccUnitInteger == false)
                                  {
                                    return eccVariable.Value.ToString();
                                  }

                                  //if the variable is kdensdiluentunits which was modified in version 1.4 of ecc, need to return enum string for final update of the dilution equation
                                  if(variable.Value.ToString() == "186" || variable.Value.ToString() == "162")
                                  {
                                    if (!string.IsNullOrEmpty(unitVariableDefinition.Enum))
                                    {
                                      EnumerationDefinition enumdef = Device.GetEnumeration(unitVariableDefinition.Enum);
                                      if (enumdef != null)
                                      {
                                          EnumItemDefinition itemdefn = GetItemMatchingValue(eccVariable.Value.ToString(), enumdef);
                                          if (itemdefn != null && !string.IsNullOrEmpty(itemdefn.Label))
                                         {
                                            if(Convert.ToInt16(eccVariable.Value) == (int)SpecialDensityUnit.SpecialUnit)
                                            {
                                              IVariable specialUnitVariable = Device.GetOrCreateVariable("DEN_DynViscSpecialUnitLabel");
                                              if(specialUnitVariable != null && specialUnitVariable.Value != null )
                                              {
                                                return specialUnitVariable.Value.ToString();
                                              }
                                              return Device.ResourceProvider.GetString(itemdefn.Label);
                                            }
                                            return Device.ResourceProvider.GetString(itemdefn.Label);
                                         }
                                      }
                                    }
                                  }

                                  //If unit code is 253(Special) or 255(Reserved), need to lookup custom unit enunmeration string for variable 
                                  if ( eccUnitCode == (int)SpecialDensityUnit.SpecialUnit || eccUnitCode == (int)SpecialDensityUnit.Reserved ) //253, 255
                                  {
                                    if (string.IsNullOrEmpty(unitVariableDefinition.SpecialUnit))
                                    {
                                      return "Special";
                                    }

                                    IVariable specialUnitVariable = Device.GetOrCreateVariable(unitVariableDefinition.SpecialUnit);
                                    if (specialUnitVariable != null && specialUnitVariable.Value != null)
                                    {
                                      string text = specialUnitVariable.Value.ToString();
                                      return text;
                                    }
                                  }
                                  //In any other case (IE: Flow Rate, Density, Velocity), just return the text as the unit
                                }
                              }
                            }
                          }
                        }
                      }
                      // Every path through the lookup above that does not return ends here, at the
                      // configured text for this unit code.
                      if(Device != null)
                      {
                        string text = Device.FDADeviceConfiguration.GetUnitText(Name, UnitCode);
                        string unit = Device.ResourceProvider.GetString(text);
                        return unit;
                      }
                    }
                    catch (Exception)
                    {
                      return string.Empty;
                    }
                  }
                  else
                  {
                    // For other unit variables, the special-unit value is used as it stands.
                    IVariable specialDensityUnitVariable = Device.GetOrCreateVariable(unitDefinition.SpecialUnit);
                    if (specialDensityUnitVariable.Value != null)
                    {
                      string text = specialDensityUnitVariable.Value.ToString();
                      return text;
                    }
                  }
                }
                else
                {
                  if (Device != null)
                  {
                      // Ordinary codes take their text from the device configuration, keyed by
                      // variable name and code.
                      string text = Device.FDADeviceConfiguration.GetUnitText(Name, UnitCode);
                      string unit = Device.ResourceProvider.GetString(text);
                      return unit;
                  }
                }
              }
            }
          }
        }

        //If we get here, we haven't been able to find any units that can be looked up
        return string.Empty;
      }
    }

    /// <summary>
    /// Gets or sets the screenstatus
    /// </summary>
    /// <value>The StatusText.</value>
    public string Status
    {
      get
      {
        // The status depends only on whether a value is present.
        if (Value == null)
        {
          return "error";
        }
        return "ok";
      }
    }

    /// <summary>
    /// Gets or sets the variable description.
    /// </summary>
    /// <value>The variable description.</value>
    public string Description
    {
      get
      {
        if (Definition == null)
        {
          return "Error";
        }
        
        return Device.ResourceProvider.GetString(Definition.Description);
      }
    }
        /// <summary>
        /// -1 means the code has not been looked up yet; a code that really is -1 would be looked
        /// up again on every read.
        /// </summary>
        int _unitCode = -1;
        public int UnitCode
        {
            get
            {
                if (_unitCode != -1)
                {
                    return _unitCode;
                }
                else
                {
                    _unitCode = GetUnitCode();
                }
                return _unitCode;

            }
            private set
            {
                _unitCode = value;
            }
        }    

    public string UnitDescription
    {
      get
      {
        // Throws if Definition is null.
        VariableDefinition unitDefinition = Device.GetVariableDefinition(Definition.Unit);

        if (unitDefinition != null)
        {
          string unitdescription = Device.ResourceProvider.GetString(unitDefinition.Description);
          return unitdescription;
        }
        return "";
      }
    }

    /// <summary>
    /// Returns -1 when there is no unit, the unit is fixed, or the unit variable has no value;
    /// Convert.ToInt32 throws on text that is not a number.
    /// </summary>
    private int GetUnitCode()
    {
      int unitCode = -1;

      if (!string.IsNullOrEmpty(Definition.Unit))
      {
        VariableDefinition unitDefinition = Device.GetVariableDefinition(Definition.Unit);

        if (unitDefinition != null && !(unitDefinition is FixedUnitVariableDefinition))
        {
            IVariable unitVar = Device.GetOrCreateVariable(unitDefinition.Name);
          if (unitVar != null && unitVar.Value != null)
          {
            unitCode = Convert.ToInt32(unitVar.Value);
          }
        }
      }

      return unitCode;
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this); 
    }

    protected virtual  void Dispose(bool disposable)
    {
      // The unit variable and the refresh variables are disposed here even though they came from
      // Device.GetVariable.
      if (disposable) //if we explicitly call dispose
      {
        //clean up managed resources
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
    #endregion

    #region Helper Methods

    public EnumItemDefinition GetItemMatchingValue(object value, EnumerationDefinition enumDefinition)
    {
        // Returns null if any input is missing or no item matches.
        if (value == null) return null;
        if (enumDefinition == null) return null;
        if (Device == null) return null;

        foreach (EnumItemDefinition itemDefinition in enumDefinition.Children)
        {
            // Items whose IncludeIf condition does not match the device's feature set are skipped.
            if (string.IsNullOrEmpty(itemDefinition.IncludeIf) || Device.IsFeatureSetMatch(itemDefinition.IncludeIf))
            {
                // Compares text forms, so 3 and "3" match.
                if (itemDefinition.Value.ToString() == value.ToString())
                {
                    return itemDefinition;
                }
            }
        }

        return null;
    }

    #endregion
  }

  /// <summary>
  /// A variable whose value is an enumeration item.
  /// </summary>
  public class EnumVariable: Variable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EnumVariable"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="device">The device.</param>
    public EnumVariable(string name, IDevice device) : base(name, device)
    { }

    public override void Initialize()
    {
        base.Initialize();
        // Definition is read without a null check, so a variable with no definition throws here.
        if (!string.IsNullOrEmpty(Definition.Enum))
        {
            Enumeration = Device.GetEnumeration(Definition.Enum);
        }
    }
  }

  /// <summary>
  /// A variable with a fixed value.
  /// </summary>
  public class FixedVariable : Variable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FixedVariable"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="device">The device.</param>
    public FixedVariable(string name, IDevice device) : base(name, device)
    {

    }
  }

  /// <summary>
  /// A variable that holds a unit code.
  /// </summary>
  public class UnitVariable : EnumVariable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UnitVariable"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="device">The device.</param>
    public UnitVariable(string name, IDevice device) : base(name, device)
    {

    }

  }

}
