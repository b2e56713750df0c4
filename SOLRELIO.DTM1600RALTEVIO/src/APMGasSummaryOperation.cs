/*
 * Builds the gas summary step of a wizard and writes the resulting line density to the device.
 * Enter copies the earlier wizard answers and the device unit codes into fields. It then computes
 * a reference density from them and shows a summary label. Finally it stores the density in
 * GSVDensityForCalculation. The fields are shared state, so Enter must run before
 * APMGetRefrenceDensity and SetStandardTemperatureValue can use the unit codes. OnNext reads
 * GSVDensityForCalculation back, writes it as GasDensityatLine and chooses the next wizard path
 * from the write status.
 */
namespace SOLRELIO.DTM1600RALTEVIO
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using NLog;

    /// <summary>
    /// Console APM Gas Summary Operation page
    /// </summary>
    internal class APMGasSummaryOperation : MethodPage
    {
        /// <summary>
        /// Document field
        /// </summary>
        private string temperatureUnit = string.Empty, pressureUnitName = string.Empty, DensityUnitName = string.Empty, Label = string.Empty;
        /// <summary>
        /// Unit codes stay -1 until Enter finds the matching unit item; SetStandardTemperatureValue
        /// treats a tempUnitCode of -1 as having no standard temperature.
        /// </summary>
        private int densUnitCode = -1, tempUnitCode = -1, pressureUnitCode = -1;
        /// <summary>
        /// Raw wizard answers kept as objects; APMGetRefrenceDensity briefly replaces
        /// temperatureValue and pressureValue and then restores them.
        /// </summary>
        private Object temperatureValue, pressureValue, gasPropValue, gasTypeValue, otherGasProperty, molecularWeight, specificGravity, gasDensity, refPres, reftemp;

        /// <summary>
        /// Initializes a new instance of the APMGasSummaryOperation class.
        /// </summary>
        /// <param name="logger">The logger</param>
        public APMGasSummaryOperation(Logger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Event raised when the page is activated in the Wizard.
        /// </summary>
        public override void Enter()
        {
            // Any exception ends Enter quietly, so the label and the density value after the
            // failing step are left unset.
            try
            {
                // Without a controller or resource provider the page reads nothing, and the fields
                // keep their previous values.
                if (Controller == null || Controller.ResourceProvider == null)
                {
                    return;
                }

                temperatureValue = WizardContainer.GetValue("TempValue");
                pressureValue = WizardContainer.GetValue("PresValue");
                gasPropValue = WizardContainer.GetValue("GasProperty");
                gasTypeValue = WizardContainer.GetValue("GasType");
                otherGasProperty = WizardContainer.GetValue("OtherGasProperty");
                molecularWeight = WizardContainer.GetValue("MolecularWeight");
                specificGravity = WizardContainer.GetValue("SpecificGravityComparedtoAir");
                gasDensity = WizardContainer.GetValue("GasDensity");
                refPres = WizardContainer.GetValue("GasReferencePressure");
                reftemp = WizardContainer.GetValue("GasReferenceTemperature");

                string tempDisp, pressDisp;

                if (this.temperatureValue != null && this.pressureValue != null)
                {
                    tempDisp = this.temperatureValue.ToString();
                    pressDisp = this.pressureValue.ToString();
                }

                // Text gives the unit's display name for the label, and Value gives the numeric
                // code used by the MmiUtility conversions.
                DataItem tempUnit = Controller.GetItem("TemperatureUnitCode");

                if (tempUnit != null && tempUnit.Value != null)
                {
                    this.temperatureUnit = tempUnit.Text;
                    this.tempUnitCode = Convert.ToInt16(tempUnit.Value);
                }

                DataItem pressUnit = Controller.GetItem("PressureUnitCode");

                if (pressUnit != null && pressUnit.Value != null)
                {
                    this.pressureUnitName = pressUnit.Text;
                    this.pressureUnitCode = Convert.ToInt16(pressUnit.Value);
                }

                DataItem densUnit = Controller.GetItem("DensityUnitCode");

                if (densUnit != null && densUnit.Value != null)
                {
                    this.DensityUnitName = densUnit.Text;
                    this.densUnitCode = Convert.ToInt16(densUnit.Value);
                }

                // Shows the Custom resource string unless the gas property is 0; Convert.ToInt32
                // of a null property also gives 0, so that case takes the enumeration name as
                // well.
                object gasType = Controller.ResourceProvider.GetString("Custom");
                if (Convert.ToInt32(gasPropValue) == 0)
                {
                    gasType = GetFieldValue("GasType", "name");
                }

                // Must follow the unit lookups above, because every conversion inside uses the
                // unit codes just read.
                string refDensity = APMGetRefrenceDensity();

                // The resource format receives, in order, the gas type, temperature, temperature
                // unit, pressure and pressure unit; these use TempValue and PresValue because
                // APMGetRefrenceDensity restores them before returning.
                Label = string.Format(Controller.ResourceProvider.GetString("APMGasSummaryInfo"), gasType, this.temperatureValue, this.temperatureUnit, this.pressureValue, this.pressureUnitName);
                StaticTextBlock infoControl = this.Controller.GetControl("APMGasSummaryInfo") as StaticTextBlock;
                if (infoControl != null)
                {
                    infoControl.SetLabelText(this.Label);
                    infoControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                }

                // Marked hot so the density is treated as a changed value; OnNext reads this same
                // item back.
                Controller.SetValue("GSVDensityForCalculation", refDensity);
                this.Controller.SetHotItem("GSVDensityForCalculation");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Called by a page to load the next page in the sequence.
        /// </summary>
        /// <param name="callback">The callback delegate to invoke when the operation completes.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns without invoking the callback, so the wizard does not advance.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            string whichField = string.Empty;
            object value = null;
            DataItem density = Controller.GetItem("GSVDensityForCalculation");

            if (density != null && density.Value != null)
            {
                value = density.Value;
            }

            // With a core processor the stored density is sent unchanged; otherwise it is
            // converted to g/cm3 with five decimals. If the density unit item is missing, an empty
            // string is written; a null density converts as 0 and is written as 0.00000.
            if (Controller.Device.IsFeatureEnabled("IsCoreProcessorConnected") && value != null)
            {
                whichField = value.ToString();
            }
            else
            {
                object values = null;
                DataItem units = Controller.GetItem("DensityUnitCode");

                if (units != null && units.Value != null)
                {
                    values = units.Value;
                    double densityVal = Convert.ToDouble(value);
                    double result = 0;
                    MmiUtility.ConvertDensity2GramPerCm3(densityVal, Convert.ToInt32(values), out result);
                    whichField = string.Format("{0:0.00000}", result);
                }
            }

            ItemValueCollection valueCollection = new ItemValueCollection();
            valueCollection.Add(new ItemValue("GasDensityatLine", whichField));
            // The write completes asynchronously, so the page change and callback happen only
            // inside the response handler.
            Controller.AsyncIO.WriteAsync(new OperationContext() { Priority = 1 }, valueCollection, writeResponse =>
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("CalibrationMethods :: OnNext : Verification value is Null");
                    return;
                }

                // A good status leads to SucessFlow, and a failed or null response leads to
                // AbortFlow; in both cases the page list is cleared first and the callback then
                // runs.
                if (writeResponse != null && StatusCode.IsGood(writeResponse.Status))
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("SucessFlow");
                }
                else
                {
                    Wizard.RemoveAllPages();
                    Wizard.AddMethodPath("AbortFlow");
                }

                callback.Invoke();
            });
        }

        /// <summary>
        /// Gets the reference density for GSV base .
        /// </summary>
        /// <returns>The refrence density</returns>
        private string APMGetRefrenceDensity()
        {
            string refDensity = string.Empty;
            double density = 0, Tr = 0;
            try
            {
                // The reference conditions and the gas property must be present, otherwise no
                // density is computed and an empty string is returned.
                if (refPres == null || gasPropValue == null || reftemp == null)
                {
                    // Returns an empty string, unlike the exception path, which formats a density
                    // of 0 as 0.00000.
                    return string.Empty;
                }

                // All three temperatures and the pressure are brought to psi and °F, so adding
                // 459.67 turns each temperature into absolute °R.
                double Pr = Convert.ToDouble(refPres);
                Pr = MmiUtility.ConvertPressure2Psi(Pr, this.pressureUnitCode);

                double Tf = Convert.ToDouble(reftemp);
                Tf = MmiUtility.ConvertTemp2Fahrenheit(Tf, this.tempUnitCode);

                double Ts = Convert.ToDouble(SetStandardTemperatureValue());
                Ts = MmiUtility.ConvertTemp2Fahrenheit(Ts, this.tempUnitCode);

                // The enumeration's standard density is scaled by pressure and absolute
                // temperature. With densityStd 0.0752, Pr 14.7 and Ts = Tf = 68, Tr =
                // 0.0752*14.7*527.67/(14.7*527.67) = 0.0752.
                if (Convert.ToInt16(gasPropValue) == 0) // Gas Type
                {
                    int type = Convert.ToInt32(gasTypeValue);

                    float densityStd = (float)Convert.ToDouble(this.GetFieldValue("GasType", "densityEnglish"));

                    // Skipping the formula at absolute zero avoids a zero divisor and leaves Tr at
                    // 0.
                    if (Tf != -459.67f)
                    {
                        Tr = (densityStd * Pr) * (Ts + 459.67) / (14.7 * (Tf + 459.67));
                    }
                }
                else
                {
                    // These three checks are separate ifs; any otherGasProperty other than 0, 1 or
                    // 2 leaves Tr at 0, and a null value converts to 0.
                    if (Convert.ToInt16(otherGasProperty) == 0)
                    {
                        double molecular = Convert.ToDouble(molecularWeight);

                        if (Tf != -459.67)
                        {
                            // Example: Pr 14.7, molecular weight 28.96, Tf 68 give
                            // 425.71/(10.7316*527.67) = 425.71/5662.74, which is about 0.0752.
                            Tr = (Pr * molecular) / (10.7316 * (Tf + 459.67));
                        }
                    }

                    if (Convert.ToInt16(otherGasProperty) == 1)
                    {
                        double specific = Convert.ToDouble(specificGravity);

                        if (Tf != -459.67)
                        {
                            // Specific gravity times 29 stands in for the molecular weight, and
                            // the rest follows the same form as the branch above.
                            Tr = (Pr * specific * 29) / (10.7316 * (Tf + 459.67));
                        }
                    }

                    if (Convert.ToInt16(otherGasProperty) == 2)
                    {
                        // A density measured at GasTemperature and GasPressure is scaled to the
                        // reference pressure and temperature: ρ*Pr*T_meas/(P_meas*Tf), with both
                        // temperatures in °R.
                        this.temperatureValue = WizardContainer.GetValue("GasTemperature");
                        this.pressureValue = WizardContainer.GetValue("GasPressure");
                        double temp = Convert.ToDouble(this.temperatureValue);
                        temp = MmiUtility.ConvertTemp2Fahrenheit(temp, this.tempUnitCode);

                        double pressure = Convert.ToDouble(this.pressureValue);
                        pressure = MmiUtility.ConvertPressure2Psi(pressure, this.pressureUnitCode);

                        double densityval = Convert.ToDouble(gasDensity);
                        // The converted value is written back into the same variable through the
                        // out parameter.
                        MmiUtility.ConvertDensity2LbPerCuFt(densityval, this.densUnitCode, out densityval);

                        if (temp != -459.67)
                        {
                            Tr = (float)(densityval * Pr * (temp + 459.67)) / (pressure * (Tf + 459.67));
                        }
                    }

                    // Restored for every non-gas-type path so that Enter's summary label shows the
                    // wizard's TempValue and PresValue.
                    this.temperatureValue = WizardContainer.GetValue("TempValue");
                    this.pressureValue = WizardContainer.GetValue("PresValue");
                }

                // Tr is in lb/ft³ and is converted to the device's density unit before formatting.
                density = MmiUtility.ConvertLbPerCuFt2Density(Tr, this.densUnitCode);
            }
            catch (Exception ex)
            {
            }

            return string.Format("{0:0.00000}", density);
        }

        /// <summary>
        /// Set the value of Standard Temperature
        /// </summary>
        /// <returns>Value of standard temperature for STD Gas</returns>
        private string SetStandardTemperatureValue()
        {
            // An unknown temperature unit yields an empty string rather than a number.
            if (tempUnitCode == -1)
            {
                return string.Empty;
            }

            // Gas Type
            double tempStd = 68; //// In Degree Fahrenheit

            // A predefined gas uses its own standard temperature from the enumeration; otherwise
            // 68 °F is used.
            if (Convert.ToInt16(gasPropValue) == 0)
            {
                tempStd = Convert.ToDouble(this.GetFieldValue("GasType", "temperature"));
            }

            double tmpValue = MmiUtility.ConvertFahrenheit2Temp(tempStd, this.tempUnitCode);

            // The "#.00000" format drops a leading zero, so 0 becomes ".00000", which still parses
            // as 0 for the caller.
            return string.Format("{0:#.00000}", tmpValue);
        }

        /// <summary>
        /// Gets the field value from gas enumeration based on the property name.
        /// </summary>
        /// <param name="attribute">The name of the attribute </param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>The value of the property</returns>
        public object GetFieldValue(string attribute, string propertyName)
        {
            // A boxed 0 is returned whenever the controller, device, item or enumeration is
            // missing.
            object value = 0;

            if (Controller == null || Controller.Device == null)
            {
                return value;
            }

            object enumValue = null;

            EnumDataItem cstType = Controller.GetItem(attribute) as EnumDataItem;
            // Values always come from GasTypeEnumeration, whatever attribute names the item; the
            // item supplies only the UserValue key.
            EnumerationDefinition enums = Controller.Device.FDADeviceConfiguration.GetEnumeration("GasTypeEnumeration");

            if (cstType == null || cstType.Value == null || enums == null || cstType.CurrentEnumDataValue == null)
            {
                return value;
            }

            switch (propertyName)
            {
                case "densitySI": // Density in SI
                    enumValue = enums.GetItemValue(cstType.UserValue.ToString(), "DensitySI");
                    break;
                case "densityEnglish": // Density  English
                    enumValue = enums.GetItemValue(cstType.UserValue.ToString(), "DensityEnglish");
                    break;
                case "temperature": // Temperature
                    // Formats the temperature to five decimals before the shared float conversion
                    // at the end.
                    enumValue = string.Format("{0:0.00000}", enums.GetItemValue(cstType.UserValue.ToString(), "Temperature"));
                    break;
                case "name":
                    // The name case returns the display text directly and skips the numeric
                    // conversion that the other cases go through.
                    enumValue = cstType.CurrentEnumDataValue.Text;
                    return enumValue;
            }

            return Convert.ToSingle(Convert.ToString(enumValue)).ToString();
        }

        /// <summary>
        /// Method to cancel Wizard
        /// </summary>
        /// <param name="callback">The callback delegate to invoke when the operation completes</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // The callback runs only when a wizard exists; otherwise cancel does nothing.
            if (Wizard != null)
            {
                Wizard.RemoveAllPages();
                Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }
        }
    }
}
