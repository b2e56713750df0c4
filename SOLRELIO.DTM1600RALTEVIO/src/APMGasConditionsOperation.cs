using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;
using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Handle the actiivity of our wizard page's OK or Cancel operation.
    /// i.e. Next and Cancel button on our wizard page.
    /// </summary>
    internal class APMGasConditionsOperation : MethodPage
    {
        /// <summary>
        /// -1 means the unit code could not be read; the standard value helpers then return an
        /// empty string.
        /// </summary>
        private int _densUnitCode = -1;
        private int _tempUnitCode = -1;
        private int _pressureUnitCode = -1;
        private object temperatureValue;
        private object pressureValue;
        private object gasPropValue;

        /// <summary>
        /// APMGasConditionsOperation constructor
        /// </summary>
        public APMGasConditionsOperation(Logger logger) : base (logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called when this wizard page has been entered. Load the items.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            if (this.Controller == null || this.WizardContainer == null)
            {
                return;
            }
            // Values carried from the gas properties page; the defaults below are only written
            // when all three are present.
            temperatureValue = this.WizardContainer.GetValue("GasTemperature");
            pressureValue = this.WizardContainer.GetValue("GasPressure");
            gasPropValue = this.WizardContainer.GetValue("GasProperty");
            
            // Get the default reference temperature and pressure values for this wizard page
            DataItem temperatureUnitCode = this.Controller.GetItem("TemperatureUnitCode");
            if (temperatureUnitCode != null && temperatureUnitCode.Value != null)
            {
                _tempUnitCode = System.Convert.ToInt16(temperatureUnitCode.Value);
            }
            DataItem pressureUnitCode = this.Controller.GetItem("PressureUnitCode");
            if (pressureUnitCode != null && pressureUnitCode.Value != null)
            {
                _pressureUnitCode = System.Convert.ToInt16(pressureUnitCode.Value);
            }
            DataItem densityUnitCode = this.Controller.GetItem("DensityUnitCode");
            if (densityUnitCode != null && densityUnitCode.Value != null)
            {
                _densUnitCode = System.Convert.ToInt16(densityUnitCode.Value);
            }
            if (temperatureValue != null && pressureValue != null && gasPropValue != null)
            {
                // The entered temperature and pressure are replaced by the standard reference
                // values in the current units.
                this.Controller.SetValue("GasTemperature", SetStandardTemperatureValue());
                this.Controller.SetValue("GasPressure", SetStandardPressureValue());
                this.WizardContainer.SetValue("GasReferenceTemperature", SetStandardTemperatureValue());
                this.WizardContainer.SetValue("GasReferencePressure", SetStandardPressureValue());
            }
            this.Controller.ClearAllHotItems();
        }

        /// <summary>
        /// On Next which will handle OK operation of our wizard page.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // WizardContainer is not checked here, unlike Enter.
            if (this.Controller == null)
            {
                return;
            }            
            DataItem gasTemperature = this.Controller.GetItem("GasTemperature");
            if (gasTemperature != null && gasTemperature.Value != null)
            {
                // The same value goes to two container keys, one for later pages and one as the
                // reference condition.
                this.WizardContainer.SetValue("TempValue", gasTemperature.Value);
                this.WizardContainer.SetValue("GasReferenceTemperature", gasTemperature.Value);
            }
            DataItem gasPressure = this.Controller.GetItem("GasPressure");
            if (gasPressure != null && gasPressure.Value != null)
            {
                this.WizardContainer.SetValue("PresValue", gasPressure.Value);
                this.WizardContainer.SetValue("GasReferencePressure", gasPressure.Value);
            }
            callback.Invoke();
        }

        /// <summary>
        /// Shows the standard temperature value on Gas's wizard page
        /// </summary>
        private string SetStandardTemperatureValue()
        {
            if (_tempUnitCode == -1)
            {
                return string.Empty;
            }
            // Default is 68 °F; for the predefined gas path (property 0) the gas type's own
            // reference temperature is used, also in °F.
            double temp = 68;
            if (Convert.ToInt16(gasPropValue) == 0)
            {
                temp = Convert.ToDouble(GetFieldValue("GasType", "temperature"));
            }
            // Converted from °F to the device unit, e.g. 68 °F in °C gives "20.00000"; the "#"
            // format drops a leading zero below 1.
            return MmiUtility.ConvertFahrenheit2Temp(temp, _tempUnitCode).ToString("#.00000");
        }

        /// <summary>
        /// Shows the standard pressure value on Gas's wizard page
        /// </summary>
        public string SetStandardPressureValue()
        {
            if (_pressureUnitCode == -1)
            {
                return string.Empty;
            }
            // Standard pressure is 14.696 psi, converted in place to the device unit, e.g. about
            // 101.325 in kPa.
            double stdPressureValue = 14.696;
            MmiUtility.ConvertPsi2Pressure(ref stdPressureValue, _pressureUnitCode);
            return stdPressureValue.ToString("0.00000");
        }

        /// <summary>
        /// Get the field value identified by the attribute (GasType items) and property name (densitySI, densityEnglish, temperature)
        /// </summary>
        /// <param name="attribute"> Data item name (GasType items) </param>
        /// <param name="propertyName"> Property name (densitySI, densityEnglish, temperature) </param>
        public object GetFieldValue(string attribute, string propertyName)
        {
            // Returns 0 when the controller, device, item or enumeration is missing.
            object result = 0;

            if (this.Controller == null || this.Controller.Device == null)
            {
                return result;
            }
            object fieldValue = null;
            EnumDataItem gasTypeItem = this.Controller.GetItem(attribute) as EnumDataItem;
            EnumerationDefinition gasTypeenumeration = this.Controller.Device.FDADeviceConfiguration.GetEnumeration("GasTypeEnumeration");
            if (gasTypeItem == null || gasTypeItem.Value == null || gasTypeenumeration == null || gasTypeItem.CurrentEnumDataValue == null)
            {
                return result;
            }
            switch (propertyName)
            {
                case "densitySI":
                    fieldValue = gasTypeenumeration.GetItemValue(gasTypeItem.UserValue.ToString(), "DensitySI");
                    break;
                case "densityEnglish":
                    fieldValue = gasTypeenumeration.GetItemValue(gasTypeItem.UserValue.ToString(), "DensityEnglish");
                    break;
                case "temperature":
                    // Formatted to five decimals, then parsed back through Single below, which can
                    // shorten the text.
                    fieldValue = string.Format("{0:0.00000}", gasTypeenumeration.GetItemValue(gasTypeItem.UserValue.ToString(), "Temperature"));
                    break;
                case "name":
                    fieldValue = gasTypeItem.CurrentEnumDataValue.Text;
                    // The name returns the display text directly, skipping the numeric conversion.
                    return fieldValue;
            }
            // An unknown property name leaves fieldValue null, which converts to "0".
            return (Convert.ToSingle(Convert.ToString(fieldValue))).ToString();
        }
        
        /// <summary>
        /// On Cancel which will handle Cancel operation of our wizard page.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            if (this.Wizard != null)
            {
                this.Wizard.RemoveAllPages();
                this.Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }
        }
    }
}
