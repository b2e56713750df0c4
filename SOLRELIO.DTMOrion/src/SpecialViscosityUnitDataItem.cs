/*
 * Provides an enumeration data item showing a viscosity unit that switches between the kinematic
 * and dynamic unit variables. The item subscribes to changes of four device variables, and any
 * change re-reads all four asynchronously. The read callback picks an enumeration and a source
 * variable from the referred-viscosity method and the matrix data unit, attaches that enumeration,
 * caches the formatted text and sets the value. Codes 253 and 255 are shown as the text read from
 * the variable named by the definition's SpecialUnit.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Localization;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// The Special Viscosity unit Definition is used to hold the definition of the Enumeration
    /// </summary>
    [Serializable]
    public class SpecialViscosityUnitDataItemDefinition : SOLRELIO.Common.VariableDefinition
    {
        /// <summary>
        /// TypeOf holds the string SpecialViscosityUnitDataItem rather than a Type, and
        /// UpdateOnWrite is switched on for every instance.
        /// </summary>
        public SpecialViscosityUnitDataItemDefinition()
        {
            TypeOf = "SpecialViscosityUnitDataItem";
            UpdateOnWrite = true;
        }
    }

    /// <summary>
    /// The Data Item is used for the binding purposes between the Programmatic layer & the View layer 
    /// </summary>
    public class BindableViscosityUnitDataItem : SOLRELIO.Data.EnumDataItem
    {
        /// <summary>
        /// Cached display text returned by GetFormatedText; it stays empty until a read callback
        /// completes with all four values present.
        /// </summary>
        private String FormattedText = String.Empty;

        public BindableViscosityUnitDataItem(VariableDefinition dataItemDefinition, IDevice device, IResourceProvider stringProvider, ILogger logger) : base(dataItemDefinition, device, stringProvider,logger)
        {
            // All four variables share one handler; removing it before adding keeps a single
            // subscription from this instance even if the variable already had one.
            var refferedViscmethodVar = _Device.GetOrCreateVariable("DEN_ReferredViscMethod");
            if (refferedViscmethodVar != null)
            {
                refferedViscmethodVar.ValueChanged -= ReferredViscMethod_ValueChanged;
                refferedViscmethodVar.ValueChanged += ReferredViscMethod_ValueChanged;
            }

            var matrixdataunitVar = _Device.GetOrCreateVariable("MatrixDataUnit");
            if (matrixdataunitVar != null)
            {
                matrixdataunitVar.ValueChanged -= ReferredViscMethod_ValueChanged;
                matrixdataunitVar.ValueChanged += ReferredViscMethod_ValueChanged;
            }

            var kinematicviscosityUnitsVar = _Device.GetOrCreateVariable("DEN_KinematicViscosityUnits");
            if (kinematicviscosityUnitsVar != null)
            {
                kinematicviscosityUnitsVar.ValueChanged -= ReferredViscMethod_ValueChanged;
                kinematicviscosityUnitsVar.ValueChanged += ReferredViscMethod_ValueChanged;
            }

            var dynamicviscosityUnitsVar = _Device.GetOrCreateVariable("DEN_DynamicViscosityUnits");
            if (dynamicviscosityUnitsVar != null)
            {
                dynamicviscosityUnitsVar.ValueChanged -= ReferredViscMethod_ValueChanged;
                dynamicviscosityUnitsVar.ValueChanged += ReferredViscMethod_ValueChanged;
            }

            // The first read starts at once, so the displayed unit does not wait for a value
            // change.
            Initialize();
        }

        /// <summary>
        /// Re-reads all four variables on every call; results arrive in a callback, so the method
        /// returns at once and the text and value update later.
        /// </summary>
        private void Initialize()
        {
            /* Read the ReferredViscMethod*/
            string Name = string.Empty;
            ItemCollection items = new ItemCollection();
            items.Add(new Item("DEN_ReferredViscMethod"));
            items.Add(new Item("MatrixDataUnit"));
            items.Add(new Item("DEN_KinematicViscosityUnits"));
            items.Add(new Item("DEN_DynamicViscosityUnits"));

            // Without a device nothing is read and the item keeps its previous enumeration and
            // text.
            if (_Device == null)
            {
                return;
            }

            /* ReadAsync is used to avoid possible slow down of UI. 
               When a value is read, constructed items are displayed */
            _Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = 1 }, items, delegate (SOLRELIO.Client.ReadResponse readResponse)
            {
                // The callback drops the response when the device, its configuration or the
                // results are missing.
                if (_Device == null || readResponse == null || readResponse.ResultCollection == null || _Device.FDADeviceConfiguration == null)
                    return;

                // All four values must be present and non-null, otherwise nothing changes, even
                // when the pair actually needed is available.
                if (!readResponse.ResultCollection.Contains("DEN_ReferredViscMethod")
                  || Convert.ToBoolean(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value == null)
                  || !readResponse.ResultCollection.Contains("DEN_KinematicViscosityUnits")
                  || Convert.ToBoolean(readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value == null)
                  || !readResponse.ResultCollection.Contains("MatrixDataUnit")
                  || Convert.ToBoolean(readResponse.ResultCollection["MatrixDataUnit"].Value == null)
                  || !readResponse.ResultCollection.Contains("DEN_DynamicViscosityUnits")
                  || Convert.ToBoolean(readResponse.ResultCollection["DEN_DynamicViscosityUnits"].Value == null)
              )
                {
                    return;
                }

                if (readResponse != null && readResponse.ResultCollection != null && _Device.FDADeviceConfiguration != null)
                {
                    // Unit choice: method 2 with MatrixDataUnit 163 uses the kinematic unit;
                    // method 2 with any other matrix unit, e.g. 100, uses the dynamic unit; any
                    // other method uses the kinematic unit.
                    if (Convert.ToInt32(readResponse.ResultCollection["DEN_ReferredViscMethod"].Value) == 2)
                    {
                        if (Convert.ToInt32(readResponse.ResultCollection["MatrixDataUnit"].Value) == 163)
                        {
                            String value = (readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value).ToString();
                            // The enumeration is attached before FormatText because FormatText
                            // searches the attached Enumeration for the value's text.
                            AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));
                            Name = "DEN_KinematicViscosityUnits";
                            FormattedText = FormatText(value, Name);
                            SetValue(value);
                        }
                        else
                        {
                            AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_DynamicViscosityUnitsEnumeration"));
                            Name = "DEN_DynamicViscosityUnits";
                            String value = (readResponse.ResultCollection["DEN_DynamicViscosityUnits"].Value).ToString();
                            FormattedText = FormatText(value, Name);
                            SetValue(value);
                        }
                    }
                    else
                    {
                        AttachEnumeration(_Device.FDADeviceConfiguration.GetEnumeration("DEN_KinematicViscosityUnitsEnumeration"));
                        Name = "DEN_KinematicViscosityUnits";
                        String value = (readResponse.ResultCollection["DEN_KinematicViscosityUnits"].Value).ToString();
                        FormattedText = FormatText(value, Name);
                        SetValue(value);
                    }
                }
            });
        }

        /// <summary>
        /// Runs for a change in any of the four variables; the new values are read again rather
        /// than taken from args.
        /// </summary>
        private void ReferredViscMethod_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            /* If Any One of  these methods are changed, Re-Initialize the DataItem.
             It will read and display proper unit.*/
            Initialize();
        }

        /// <summary>
        /// Returns the cached text instead of formatting the current value.
        /// </summary>
        public override string GetFormatedText()
        {
            return FormattedText;
        }

        /// <summary>
        /// Turns a unit code into display text; name is the variable whose definition supplies the
        /// special-unit variable for codes 253 and 255.
        /// </summary>
        public String FormatText(String itemvalue, String name)
        {
            if(itemvalue=="253" || itemvalue=="255" ) 
            {
                Object value = null;
                VariableDefinition def = _Device.GetVariableDefinition(name);
                if (def == null)
                {
                    return String.Empty;
                }
                // For these two codes the text is read synchronously from the SpecialUnit
                // variable; a missing definition, a failed read or a null value yields an empty
                // string.
                if (SOLRELIO.Common.StatusCode.IsGood(_Device.Read(def.SpecialUnit, out value))
                    && value != null)
                {

                    // Embedded null characters are removed and surrounding spaces trimmed, so a
                    // padded fixed-width string displays as its text alone.
                    return value.ToString().Replace("\0", "").Trim();
                }
            }
            else
            {
                try
                {
                    // Other codes are matched by comparing each element's value as a string with
                    // itemvalue, and the first match's text is returned.
                    foreach (var element in Enumeration)
                    {
                        if (element.Value.ToString() == itemvalue)
                        {
                            return element.Text;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception while scanning is logged and the raw code is returned.
                    _Logger.Fatal("BindableViscosityUnitDataItem :: FormatText : " + ex.Message);
                }
                // With no matching element the raw code itself is displayed, so 5 shows as 5.
                return itemvalue;
            }
            return string.Empty;
        }
    }
}
