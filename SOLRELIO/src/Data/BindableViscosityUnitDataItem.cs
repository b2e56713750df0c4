/*
 * Keeps a unit label for a viscosity value by watching six device variables: the referred
 * viscosity method, the matrix data unit, the kinematic and dynamic unit codes, and the two
 * special-unit labels. The constructor attaches one change handler to all six, copies their
 * current values into fields, and then calls Initialize, which starts a real-time read of the same
 * six and recomputes the label when the read answers. HandleReferredVoscosityUnit chooses between
 * the kinematic and dynamic enumerations, attaches the chosen one, and sets the label and value.
 * HandleUnit only sets the label and value inside whatever enumeration is already attached.
 * GetFormatedText returns the label last stored by either handler.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Localization;

namespace SOLRELIO.Data
{
    /// <summary>
    /// Viscosity unit label. The referred viscosity method and the matrix data unit decide whether
    /// kinematic or dynamic units apply. Codes without a built-in label show the device's special
    /// unit label.
    /// </summary>
    public class BindableViscosityUnitDataItem : EnumDataItem
    {
        /// <summary>
        /// Label returned by GetFormatedText. Only the two handlers write it, using either a
        /// resource string or one of the two special-unit label fields.
        /// </summary>
        string _FormattedText = string.Empty;

        /// <summary>
        /// -1 means "not read yet". Both handlers do nothing until all four integer codes are
        /// known.
        /// </summary>
        int _MatrixDataUnit = -1;
        /// <summary>
        /// Compared with DensityViscosityMethod.UseDynViscReferTemp. Only that method can lead to
        /// dynamic units; every other value leads to kinematic units.
        /// </summary>
        int _ViscosityMethod = -1;
        /// <summary>
        /// Kinematic unit code. centiStokes maps to the "Centistokes" resource text, and any other
        /// code maps to _KinematicViscositySpecialUnit.
        /// </summary>
        int _KinematicViscosityUnit = -1;
        /// <summary>
        /// Dynamic unit code. centipoise and pascalSecond map to resource texts, and any other code
        /// maps to _DynamicViscositySpecialUnit.
        /// </summary>
        int _DynamicViscosityUnit = -1; 
        /// <summary>
        /// The special labels start empty instead of at a sentinel, and the handler guards never
        /// check them. A non-built-in code handled before its label arrives therefore produces an
        /// empty label.
        /// </summary>
        string _KinematicViscositySpecialUnit = string.Empty;
        string _DynamicViscositySpecialUnit = string.Empty;

        /// <summary>
        /// Each source is wired the same way: subscribe the shared handler, then copy the current
        /// value if one exists. Initialize runs last, after all six fields have been seeded.
        /// </summary>
        public BindableViscosityUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger)
            :base(dataItemDefinition,device, stringProvider, logger)
        {
            _Logger = logger;        
            // All six source variables share one handler. The -= before += keeps a single
            // registration if the same variable object is returned again.
            IVariable viscMethod = _Device.GetOrCreateVariable("DEN_ReferredViscMethod");
            if (viscMethod != null)
            {
                viscMethod.ValueChanged -= ReferredViscMethod_ValueChanged;
                viscMethod.ValueChanged += ReferredViscMethod_ValueChanged;
              
                // Start values come from whatever the variables already hold. Initialize reads
                // them again from the device.
                if(viscMethod.Value != null)
                {
                    _ViscosityMethod = Convert.ToInt16(viscMethod.Value);
                }
            }
            // GetOrCreateVariable is used here, so the subscription is made even for a variable
            // that has no value yet. The null check below then leaves the field at its sentinel.
            IVariable viscousMatrixData = _Device.GetOrCreateVariable("MatrixDataUnit");
            if (viscousMatrixData != null)
            {
                viscousMatrixData.ValueChanged -= ReferredViscMethod_ValueChanged;
                viscousMatrixData.ValueChanged += ReferredViscMethod_ValueChanged;
                if (viscousMatrixData.Value != null)
                {
                    _MatrixDataUnit = Convert.ToInt16(viscousMatrixData.Value);
                }
            }
            IVariable kinematicViscousMatrixUnit = _Device.GetOrCreateVariable("DEN_KinematicViscosityUnits");
            if (kinematicViscousMatrixUnit != null)
            {
                kinematicViscousMatrixUnit.ValueChanged -= ReferredViscMethod_ValueChanged;
                kinematicViscousMatrixUnit.ValueChanged += ReferredViscMethod_ValueChanged;
                if (kinematicViscousMatrixUnit.Value != null)
                {
                    _KinematicViscosityUnit = Convert.ToInt32(kinematicViscousMatrixUnit.Value);
                }
            }
            IVariable dynamicViscousMatrixUnit = _Device.GetOrCreateVariable("DEN_DynamicViscosityUnits");
            if (dynamicViscousMatrixUnit != null)
            {
                dynamicViscousMatrixUnit.ValueChanged -= ReferredViscMethod_ValueChanged;
                dynamicViscousMatrixUnit.ValueChanged += ReferredViscMethod_ValueChanged;
                if (dynamicViscousMatrixUnit.Value != null)
                {
                    _DynamicViscosityUnit = Convert.ToInt32(dynamicViscousMatrixUnit.Value);
                }
            }
            IVariable dynamicViscSpecialUnitLabel = _Device.GetOrCreateVariable("DEN_DynViscSpecialUnitLabel");
            if (dynamicViscSpecialUnitLabel != null)
            {
                dynamicViscSpecialUnitLabel.ValueChanged -= ReferredViscMethod_ValueChanged;
                dynamicViscSpecialUnitLabel.ValueChanged += ReferredViscMethod_ValueChanged;
                if (dynamicViscSpecialUnitLabel.Value != null)
                {
                    _DynamicViscositySpecialUnit = dynamicViscSpecialUnitLabel.Value.ToString();
                }
            }
            IVariable kinematicViscSpecialUnitLabel = _Device.GetOrCreateVariable("DEN_KinViscSpecialUnitLabel");
            if (kinematicViscSpecialUnitLabel != null)
            {
                kinematicViscSpecialUnitLabel.ValueChanged -= ReferredViscMethod_ValueChanged;
                kinematicViscSpecialUnitLabel.ValueChanged += ReferredViscMethod_ValueChanged;

                if (kinematicViscSpecialUnitLabel.Value != null)
                {
                    _KinematicViscositySpecialUnit = kinematicViscSpecialUnitLabel.Value.ToString();
                }
            }
            // Initialize calls HandleReferredVoscosityUnit right away, so it must come after the
            // six seeding blocks above. Otherwise it would see only the -1 sentinels and return
            // without a label.
            Initialize();
        }

      /// <summary>
      /// Reads all six sources in one real-time read. The callback stores the fields and then
      /// recomputes the label. HandleReferredVoscosityUnit also runs right after the read is issued, so
      /// it may use the values from the constructor.
      /// </summary>
      private void Initialize()
        {
            // These are the same six names the constructor subscribes to, and the callback
            // requires every one of them. The names are distinct, which matters because
            // ItemCollection rejects a second item with the same name.
            ItemCollection itemsHandled = new ItemCollection();
            itemsHandled.Add(new Item("DEN_ReferredViscMethod"));
            itemsHandled.Add(new Item("MatrixDataUnit"));
            itemsHandled.Add(new Item("DEN_KinematicViscosityUnits"));
            itemsHandled.Add(new Item("DEN_DynamicViscosityUnits"));
            itemsHandled.Add(new Item("DEN_DynViscSpecialUnitLabel"));
            itemsHandled.Add(new Item("DEN_KinViscSpecialUnitLabel"));
          
            // The collection is built before this check. With no device, nothing is read and no
            // label is computed.
            if (_Device == null)
                return;
            // The method does not wait on asyncResult. The HandleReferredVoscosityUnit call after
            // ReadAsync therefore does not depend on the callback having run, and the callback
            // recomputes on its own when it does run.
            IAsyncResult asyncResult = _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.RealTimeRead }, itemsHandled, delegate(ReadResponse readResponse)
            {
                // The handler looks up enumerations through FDADeviceConfiguration, so the
                // callback stops before storing anything when the configuration is absent.
                if (_Device == null || readResponse == null || readResponse.ResultCollection == null || _Device.FDADeviceConfiguration == null)
                {
                    return;
                }

                // If any item is missing or null, the whole response is discarded, so the fields
                // are updated all together or not at all.
                if (!readResponse.ResultCollection.Contains("DEN_ReferredViscMethod") || Convert.ToBoolean(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value == null) ||
                     !readResponse.ResultCollection.Contains("DEN_KinematicViscosityUnits") || Convert.ToBoolean( readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value == null)
                     || !readResponse.ResultCollection.Contains("MatrixDataUnit") || Convert.ToBoolean(readResponse.ResultCollection["MatrixDataUnit"].Value == null)
                     || !readResponse.ResultCollection.Contains("DEN_DynamicViscosityUnits") || Convert.ToBoolean(readResponse.ResultCollection["DEN_DynamicViscosityUnits"].Value == null)
                     || !readResponse.ResultCollection.Contains("DEN_DynViscSpecialUnitLabel") || Convert.ToBoolean(readResponse.ResultCollection["DEN_DynViscSpecialUnitLabel"].Value == null)
                     || !readResponse.ResultCollection.Contains("DEN_KinViscSpecialUnitLabel") || Convert.ToBoolean(readResponse.ResultCollection["DEN_KinViscSpecialUnitLabel"].Value == null))
                {
                    return;
                }
                if (readResponse != null && readResponse.ResultCollection != null && _Device.FDADeviceConfiguration != null)
                {                   
                    // Codes are converted with Convert.ToInt32 and labels with ToString. The order
                    // of these assignments does not matter, because the label is computed only
                    // after all six are stored.
                    _ViscosityMethod = Convert.ToInt32(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value);
                    _MatrixDataUnit = Convert.ToInt32(readResponse.ResultCollection["MatrixDataUnit"].Value);
                    _KinematicViscosityUnit = Convert.ToInt32(readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value);
                    _DynamicViscosityUnit = Convert.ToInt32(readResponse.ResultCollection["DEN_DynamicViscosityUnits"].Value);
                    _KinematicViscositySpecialUnit = readResponse.ResultCollection["DEN_KinViscSpecialUnitLabel"].Value.ToString();
                    _DynamicViscositySpecialUnit = readResponse.ResultCollection["DEN_DynViscSpecialUnitLabel"].Value.ToString();
                    // The callback always uses the enumeration-rebuilding handler, because a full
                    // read may have changed the method and the matrix unit together.
                    HandleReferredVoscosityUnit();
                }    
            });
            // This call uses whatever the fields hold now. If any of the four codes is still -1 it
            // returns without a label, and the read callback can fill the label in later.
            HandleReferredVoscosityUnit();
        }
        
        /// <summary>
        /// Any change rereads all six values, because the label depends on their combination.
        /// </summary>
        private void ReferredViscMethod_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (_Device == null)
                return;
            // GetVariable is used rather than GetOrCreateVariable. A missing variable or a null
            // value leaves its cached field as it was, so one absent source never resets the
            // others.
            IVariable viscMethod = _Device.GetVariable("DEN_ReferredViscMethod");
            if (viscMethod != null && viscMethod.Value != null)                
            {
                _ViscosityMethod = Convert.ToInt32(viscMethod.Value);
            }

            IVariable viscousMatrixData = _Device.GetVariable("MatrixDataUnit");
            if (viscousMatrixData != null && viscousMatrixData.Value != null)                
            {
                _MatrixDataUnit = Convert.ToInt32(viscousMatrixData.Value);
            }

            IVariable kinematicViscousMatrixUnit = _Device.GetVariable("DEN_KinematicViscosityUnits");
            if (kinematicViscousMatrixUnit != null && kinematicViscousMatrixUnit.Value != null)                
            {
                _KinematicViscosityUnit = Convert.ToInt32(kinematicViscousMatrixUnit.Value);
            }

            IVariable dynamicViscousMatrixUnit = _Device.GetVariable("DEN_DynamicViscosityUnits");
            if (dynamicViscousMatrixUnit != null && dynamicViscousMatrixUnit.Value != null)                
            {
                _DynamicViscosityUnit = Convert.ToInt32(dynamicViscousMatrixUnit.Value);
            }
            IVariable dynamicViscSpecialUnitLabel = _Device.GetVariable("DEN_DynViscSpecialUnitLabel");
            if (dynamicViscSpecialUnitLabel != null && dynamicViscSpecialUnitLabel.Value != null)
            {
                _DynamicViscositySpecialUnit = dynamicViscSpecialUnitLabel.Value.ToString();
            }
            IVariable kinematicViscSpecialUnitLabel = _Device.GetVariable("DEN_KinViscSpecialUnitLabel");
            if (kinematicViscSpecialUnitLabel != null && kinematicViscSpecialUnitLabel.Value != null)
            {
                _KinematicViscositySpecialUnit = kinematicViscSpecialUnitLabel.Value.ToString();
            }
            // Example: a change of DEN_ReferredViscMethod or DEN_KinViscSpecialUnitLabel rebuilds
            // the enumeration. A change of DEN_DynamicViscosityUnits only relabels, through the
            // second test.
            IVariable variable = sender as IVariable;
            // A change of method, matrix unit or special label can change which enumeration
            // applies, so the enumeration is rebuilt. A change of only a unit code keeps the
            // enumeration and just relabels it through HandleUnit.
            if (variable.Name != "DEN_KinematicViscosityUnits" && variable.Name != "DEN_DynamicViscosityUnits")
            {
                HandleReferredVoscosityUnit();
            }
            IVariable variable_KinematicViscosityUnits = sender as IVariable;
            // This test is the exact opposite of the one above, so each event that reaches here
            // runs exactly one of the two handlers.
            if (variable_KinematicViscosityUnits.Name == "DEN_KinematicViscosityUnits" || variable_KinematicViscosityUnits.Name == "DEN_DynamicViscosityUnits")
            {
                HandleUnit();
            }
        }

        /// <summary>
        /// Dynamic units are used only when the method is UseDynViscReferTemp and the matrix data
        /// unit is not KinVisCoeffA. Every other combination uses kinematic units. Example:
        /// UseDynViscReferTemp, another matrix unit, pascalSecond → dynamic enumeration and the
        /// "PascalSeconds" resource text.
        /// </summary>
        private void HandleReferredVoscosityUnit()
        {
            // A null resource provider stops all labelling even when every code is known. The
            // previous _FormattedText then stays in place.
            if (_ViscosityMethod == -1 || _MatrixDataUnit == -1 || _KinematicViscosityUnit == -1 || _DynamicViscosityUnit == -1 || _ResourceProvider == null)
            {
                return;
            }
            // Example: method UseDynViscReferTemp with matrix unit KinVisCoeffA still takes the
            // kinematic path, because that matrix unit is checked first inside this branch.
            if (_ViscosityMethod == (int)DensityViscosityMethod.UseDynViscReferTemp)
            {
                if (_MatrixDataUnit == (int)MatrixDataUnit.KinVisCoeffA)
                {
                    // The enumeration is cleared and reattached on every call, even when the same
                    // branch was taken last time.
                    RemoveAllEnumItems(); 
                    AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));

                    if (_KinematicViscosityUnit == (int)KinematicViscosityUnit.centiStokes)
                    {
                        _FormattedText = _ResourceProvider.GetString("Centistokes");
                    }
                    else
                    {
                        // Any kinematic code other than centiStokes shows the device's special
                        // label as it is.
                        _FormattedText = _KinematicViscositySpecialUnit.ToString();
                    }
                    // The value is set from the same kinematic code that chose the label, so the
                    // label and the value refer to one code.
                    SetValue(_KinematicViscosityUnit);             
                }
                else
                {
                    RemoveAllEnumItems(); 
                    AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_DynamicViscosityUnitsEnumeration"));
                    Refresh();
                    if (_DynamicViscosityUnit == (int)DynamicViscosityUnit.centipoise)
                    {
                        _FormattedText = _ResourceProvider.GetString("Centipoise");
                    }
                    else if (_DynamicViscosityUnit == (int)DynamicViscosityUnit.pascalSecond)
                    {
                        _FormattedText = _ResourceProvider.GetString("PascalSeconds");
                    }
                    else
                    {
                        // Dynamic codes other than centipoise and pascalSecond fall back to the
                        // dynamic special label, which may still be empty.
                        _FormattedText = _DynamicViscositySpecialUnit.ToString();
                    }
                    SetValue(_DynamicViscosityUnit);
                }
            }
            else
            {
                // Every method other than UseDynViscReferTemp lands here, whatever the matrix unit
                // is.
                RemoveAllEnumItems(); 
                AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));

                if (_KinematicViscosityUnit == (int)KinematicViscosityUnit.centiStokes)
                {
                    _FormattedText = _ResourceProvider.GetString("Centistokes");
                }
                else
                {
                    _FormattedText = _KinematicViscositySpecialUnit.ToString();
                }
                SetValue(_KinematicViscosityUnit);
            }           
        }

        /// <summary>
        /// Same branch logic as HandleReferredVoscosityUnit, but it does not touch the enumeration,
        /// so the attached enumeration must already match the method.
        /// </summary>
        private void HandleUnit()
        {
            // This guard is the same as in the other handler, so a unit change that arrives before
            // all four codes are known leaves the label unchanged.
            if (_ViscosityMethod == -1 || _MatrixDataUnit == -1 || _KinematicViscosityUnit == -1 || _DynamicViscosityUnit == -1 || _ResourceProvider == null)
            {
                return;
            }

            if (_ViscosityMethod == (int)DensityViscosityMethod.UseDynViscReferTemp)
            {
                if (_MatrixDataUnit == (int)MatrixDataUnit.KinVisCoeffA)
                {
                    if (_KinematicViscosityUnit == (int)KinematicViscosityUnit.centiStokes)
                    {
                        _FormattedText = _ResourceProvider.GetString("Centistokes");
                    }
                    else
                    {
                        _FormattedText = _KinematicViscositySpecialUnit.ToString();
                    }
                    // Example: with the kinematic enumeration attached and the code changing to
                    // centiStokes, the label becomes the "Centistokes" resource text and the value
                    // becomes that code.
                    SetValue(_KinematicViscosityUnit);

                }
                else
                {
                    if (_DynamicViscosityUnit == (int)DynamicViscosityUnit.centipoise)
                    {
                        _FormattedText = _ResourceProvider.GetString("Centipoise");
                    }
                    else if (_DynamicViscosityUnit == (int)DynamicViscosityUnit.pascalSecond)
                    {
                        _FormattedText = _ResourceProvider.GetString("PascalSeconds");
                    }
                    else
                    {
                        _FormattedText = _DynamicViscositySpecialUnit.ToString();
                    }
                    // Only the label and the value change here. Choosing the enumeration is left
                    // to HandleReferredVoscosityUnit.
                    SetValue(_DynamicViscosityUnit);
                }
            }
            else
            {
                // Any method other than UseDynViscReferTemp comes here, matching the enumeration
                // the other handler attaches for it.
                if (_KinematicViscosityUnit == (int)KinematicViscosityUnit.centiStokes)
                {                      
                    _FormattedText = _ResourceProvider.GetString("Centistokes");
                }
                else
                {
                    _FormattedText = _KinematicViscositySpecialUnit.ToString();
                }
                SetValue(_KinematicViscosityUnit);
            }           
        }

        /// <summary>
        /// Stays empty until a handler has run with all four codes known.
        /// </summary>
        public override string GetFormatedText()
        {
                // Returns the label last computed. An event that fails a handler's guard leaves
                // the previous label in place rather than clearing it.
                return _FormattedText;
        }
    }
}
