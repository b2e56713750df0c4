/*
 * BindableViscosityUnitDataItem shows a viscosity unit, choosing between the kinematic and dynamic
 * unit tags from the referred viscosity method and the matrix data unit. The constructor attaches
 * one handler to ValueChanged on four device variables and seeds the cached fields from their
 * current values. Initialize then reads the same four tags asynchronously. Both the read callback
 * and the change handler refresh the fields and call HandleReferredVoscosityUnit. Once all four
 * values are known, that method swaps in the matching enumeration, caches the formatted text and
 * sets the value; GetFormatedText returns only that cached text.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using NLog;



namespace SOLRELIO.Data
{
    /// <summary>
    /// Represents the Bindable Viscosity Unit data item.
    /// </summary>
    /// <remarks></remarks>
    public class BindableViscosityUnitDataItem : EnumDataItem
    {
        #region Members

        /// <summary>
        /// The two names ending in UnitsEnumeration are enumeration names looked up in the device
        /// configuration. The other names are device tags that are read and watched.
        /// </summary>
        private const string E_Referred_viscosity_method_TagName = "DEN_ReferredViscMethod";
        private const string Kin_ViscosityUnitConfig_TagName = "DEN_KinematicViscosityUnitsEnumeration";
        private const string Dyn_ViscosityUnitConfig_TagName = "DEN_DynamicViscosityUnitsEnumeration";
        private const string DEN_Viscosity_Unit_TagName = "DEN_ViscosityUnits";
        private const string Matrix_Data_Unit_TagName = "MatrixDataUnit";
        private const string Kin_Viscosity_Unit_TagName = "DEN_KinematicViscosityUnits";
        private const string Dyn_Viscosity_Unit_TagName = "DEN_DynamicViscosityUnits";

        /// <summary>
        /// -1 and the empty string mean "not yet known". HandleReferredVoscosityUnit does nothing
        /// until none of the four fields holds its initial value.
        /// </summary>
        private string _FormattedText = string.Empty;
        private int _MatrixDataUnit = -1;
        private int _ViscosityMethod = -1;
        private string _KinematicViscosityUnit = string.Empty;
        private string _DynamicViscosityUnit = string.Empty;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor used by the <see cref="DataItemFactory" /> when creating a concrete instance of a <see cref="EnumDataItem" />.s.
        /// </summary>
        /// <remarks>
        /// The data type is of Enum.  Each value in the enum is a registration in the device.
        /// </remarks>
        /// <param name="dataItemDefinition">The definition of the dataItem that needs to be created.</param>
        /// <param name="device">The device we are communicating to.  This is needed to retrieve data from the device.</param>
        /// <param name="stringProvider">The provider for localizing the strings</param>
        /// <param name="logger">The logger instance this data item is to use</param>
        public BindableViscosityUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, Logger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            this._Logger = logger;

            IVariable devVariable = _Device.GetOrCreateVariable(E_Referred_viscosity_method_TagName);

            if (devVariable != null)
            {
                // Removing the handler before adding it keeps this delegate attached only once to
                // the variable. The same handler is attached to all four variables.
                devVariable.ValueChanged -= ReferredViscMethod_ValueChanged;
                devVariable.ValueChanged += ReferredViscMethod_ValueChanged;

                if (devVariable.Value != null)
                {
                    this._ViscosityMethod = Convert.ToInt16(devVariable.Value);
                }
            }

            IVariable currentDataVariable = _Device.GetOrCreateVariable(Matrix_Data_Unit_TagName);

            if (currentDataVariable != null)
            {
                currentDataVariable.ValueChanged -= ReferredViscMethod_ValueChanged;
                currentDataVariable.ValueChanged += ReferredViscMethod_ValueChanged;

                if (currentDataVariable.Value != null)
                {
                    this._MatrixDataUnit = Convert.ToInt16(currentDataVariable.Value);
                }
            }

            IVariable kinViscUnitVariable = _Device.GetOrCreateVariable(Kin_Viscosity_Unit_TagName);

            if (kinViscUnitVariable != null)
            {
                kinViscUnitVariable.ValueChanged -= ReferredViscMethod_ValueChanged;
                kinViscUnitVariable.ValueChanged += ReferredViscMethod_ValueChanged;

                if (kinViscUnitVariable.Value != null)
                {
                    this._KinematicViscosityUnit = kinViscUnitVariable.Value.ToString();
                }
            }

            IVariable dynViscUnitVariable = _Device.GetOrCreateVariable(Dyn_Viscosity_Unit_TagName);

            if (dynViscUnitVariable != null)
            {
                dynViscUnitVariable.ValueChanged -= ReferredViscMethod_ValueChanged;
                dynViscUnitVariable.ValueChanged += ReferredViscMethod_ValueChanged;

                if (dynViscUnitVariable.Value != null)
                {
                    this._DynamicViscosityUnit = dynViscUnitVariable.Value.ToString();
                }
            }

            // The constructor values come from the device's cached variables and may be null. This
            // read fetches all four tags so the unit can be resolved without waiting for a change.
            Initialize();
        }
        #endregion

        #region Misc
        private void Initialize()
        {
            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item(E_Referred_viscosity_method_TagName));
            readItems.Add(new Item(Matrix_Data_Unit_TagName));
            readItems.Add(new Item(Kin_Viscosity_Unit_TagName));
            readItems.Add(new Item(Dyn_Viscosity_Unit_TagName));

            _Device.ReadAsync(new OperationContext() { Priority = 1 },
                                         readItems,
                                         (readResponse) =>
                                         {
                                             if (_Device == null || readResponse == null)
                                             {
                                                 return;
                                             }

                                             // The callback requires the method and matrix unit. A
                                             // kinematic or dynamic unit missing from the response
                                             // leaves the earlier field value in place, and the
                                             // handler then waits on it.
                                             if (readResponse.ResultCollection != null &&
                                                 readResponse.ResultCollection.Contains(E_Referred_viscosity_method_TagName) &&
                                                 readResponse.ResultCollection[E_Referred_viscosity_method_TagName].Value != null &&
                                                 readResponse.ResultCollection.Contains(Matrix_Data_Unit_TagName) &&
                                                 readResponse.ResultCollection[Matrix_Data_Unit_TagName].Value != null)
                                             {
                                                 _ViscosityMethod = Convert.ToInt32((readResponse.ResultCollection[E_Referred_viscosity_method_TagName].Value));
                                                 _MatrixDataUnit = Convert.ToInt32((readResponse.ResultCollection[Matrix_Data_Unit_TagName].Value));

                                                 if (readResponse.ResultCollection.Contains(Kin_Viscosity_Unit_TagName) &&
                                                     readResponse.ResultCollection[Kin_Viscosity_Unit_TagName].Value != null)
                                                 {
                                                     _KinematicViscosityUnit = readResponse.ResultCollection[Kin_Viscosity_Unit_TagName].Value.ToString();
                                                 }

                                                 if (readResponse.ResultCollection.Contains(Dyn_Viscosity_Unit_TagName) &&
                                                     readResponse.ResultCollection[Dyn_Viscosity_Unit_TagName].Value != null)
                                                 {
                                                     _DynamicViscosityUnit = readResponse.ResultCollection[Dyn_Viscosity_Unit_TagName].Value.ToString();
                                                 }

                                                 HandleReferredVoscosityUnit();
                                             }

                                         });

        }

        /// <summary>
        /// Fires for whichever of the four variables changed, but re-reads all four through
        /// GetVariable. A missing variable or a null value leaves that field unchanged.
        /// </summary>
        private void ReferredViscMethod_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (_Device == null)
            {
                return;
            }

            IVariable deviceVariable = _Device.GetVariable(E_Referred_viscosity_method_TagName);
            if (deviceVariable != null && deviceVariable.Value != null)
            {
                this._ViscosityMethod = Convert.ToInt16(deviceVariable.Value);
            }

            IVariable currentDataDeviceVariable = _Device.GetVariable(Matrix_Data_Unit_TagName);
            if (currentDataDeviceVariable != null && currentDataDeviceVariable.Value != null)
            {
                this._MatrixDataUnit = Convert.ToInt16(currentDataDeviceVariable.Value);
            }

            IVariable kinUnitVariable = _Device.GetVariable(Kin_Viscosity_Unit_TagName);
            if (kinUnitVariable != null && kinUnitVariable.Value != null)
            {
                _KinematicViscosityUnit = kinUnitVariable.Value.ToString();
            }

            IVariable dynUnitVariable = _Device.GetVariable(Dyn_Viscosity_Unit_TagName);
            if (dynUnitVariable != null && dynUnitVariable.Value != null)
            {
                _DynamicViscosityUnit = dynUnitVariable.Value.ToString();
            }

            HandleReferredVoscosityUnit();
        }

        /// <summary>
        /// Selection rules: method 2 with matrix unit 163 uses the kinematic unit, method 2 with
        /// any other matrix unit uses the dynamic unit, and any other method uses the kinematic
        /// unit. For example, method 2 with matrix unit 100 attaches the dynamic enumeration and
        /// formats the value of DEN_DynamicViscosityUnits.
        /// </summary>
        private void HandleReferredVoscosityUnit()
        {
            if (this._ViscosityMethod == -1 ||
                this._MatrixDataUnit == -1 ||
                String.IsNullOrEmpty(this._DynamicViscosityUnit) ||
                String.IsNullOrEmpty(this._KinematicViscosityUnit))
            {
                return;
            }

            // The old items are removed first so the kinematic and dynamic lists never mix. The
            // enumeration must be attached before FormatText and SetValue, because both match
            // against it.
            this.RemoveAllEnumItems();

            if (_ViscosityMethod == 2)
            {
                if (_MatrixDataUnit == 163)
                {
                    AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration(Kin_ViscosityUnitConfig_TagName));
                    this._FormattedText = FormatText(_KinematicViscosityUnit, Kin_Viscosity_Unit_TagName);
                    SetValue(this._KinematicViscosityUnit);
                }
                else
                {
                    AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration(Dyn_ViscosityUnitConfig_TagName));
                    this._FormattedText = FormatText(_DynamicViscosityUnit, Dyn_Viscosity_Unit_TagName);
                    SetValue(this._DynamicViscosityUnit);
                }
            }
            else
            {
                AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration(Kin_ViscosityUnitConfig_TagName));
                this._FormattedText = FormatText(_KinematicViscosityUnit, Kin_Viscosity_Unit_TagName);
                SetValue(this._KinematicViscosityUnit);
            }
        }

        /// <summary>
        /// Override for getting the formatted value for the bindable Viscosity unit
        /// </summary>
        /// <returns>string of the bindable FixedUnitVariable</returns>
        public override string GetFormatedText()
        {
            return _FormattedText;
        }

        /// <summary>
        /// Format the text base on the item values.
        /// </summary>
        /// <param name="itemvalue">The value to be formatted.</param>
        /// <param name="name">The name of the tag.</param>
        /// <returns>The formatted text.</returns>
        public String FormatText(String itemvalue, String name)
        {
            // Turns a unit value into display text. For "253" or "255", the text is read
            // synchronously from the tag named by the definition's SpecialUnit. Any other value is
            // looked up in Enumeration, and the raw value is returned when no item matches, so "7"
            // with no matching item stays "7".
            if (_Device == null)
            {
                return String.Empty;
            }

            try
            {
                if (itemvalue == "253" || itemvalue == "255")
                {
                    Object tag = null;

                    VariableDefinition dataItemDef = _Device.GetVariableDefinition(name);

                    if (dataItemDef == null)
                    {
                        return String.Empty;
                    }

                    StatusCode status = _Device.Read(dataItemDef.SpecialUnit, out tag);
                    if (StatusCode.IsGood(status) && tag != null)
                    {
                        // NUL characters are removed wherever they occur, not only at the ends,
                        // before whitespace is trimmed.
                        String tagValue = tag.ToString().Replace("\0", "");
                        String trimedTag = tagValue.Trim();
                        return trimedTag;
                    }

                    // A failed read or a null tag gives empty text instead of the special code.
                    return String.Empty;
                }

                // could find in device or <> to custom unit
                try
                {
                    foreach (EnumItem item in Enumeration)
                    {
                        if (item.Value.ToString() == itemvalue)
                        {
                            return item.Text;
                        }
                    }
                }
                catch(Exception e)
                {
                    // An item with a null Value throws inside the loop. The error is logged and
                    // the raw value is returned below.
                    this._Logger.Error("Error while formatting" + e);
                }
                return itemvalue;
            }

            catch (Exception)
            {
            }
            // Any other failure is swallowed and yields empty text.
            return String.Empty;
        }
        #endregion
    }
}
