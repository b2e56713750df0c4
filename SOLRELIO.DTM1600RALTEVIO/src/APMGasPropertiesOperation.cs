/*
 * On Next, copies the gas property selections and the gas temperature and pressure from this
 * page's controller into the wizard container under the same item names. The next page can then
 * read them: APMGasConditionsOperation.Enter reads GasTemperature, GasPressure and GasProperty
 * from the container. After copying, hot items are cleared and the wizard is told to advance. On
 * Cancel, the remaining pages are replaced by the CancelFlow path.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Handle the actiivity of our wizard page's OK or Cancel operation.
    /// i.e. Next and Cancel button on our wizard page.
    /// </summary>
    internal class APMGasPropertiesOperation : MethodPage
    {
        /// <summary>
        /// APMGasPropertiesOperation constructor
        /// </summary>
        public APMGasPropertiesOperation(Logger logger) : base (logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// On Next which will handle OK operation of our wizard page.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // With no controller, the callback is never invoked, so the wizard stays on this page.
            if (this.Controller == null)
            {
                return;
            }
            // Without a container there is nowhere to store the values, so the page advances
            // without copying anything.
            if (this.WizardContainer == null)
            {
                callback.Invoke();
                return;
            }
            // Each item is copied only when it exists and has a non-null value; otherwise the
            // container keeps whatever it already held under that name, for example a
            // GasTemperature from an earlier pass through the wizard.
            DataItem gasTemperature = this.Controller.GetItem("GasTemperature");
            if (gasTemperature != null && gasTemperature.Value != null)
            {
                this.WizardContainer.SetValue("GasTemperature", gasTemperature.Value);
            }
            DataItem gasPressure = this.Controller.GetItem("GasPressure");
            if (gasPressure != null && gasPressure.Value != null)
            {
                this.WizardContainer.SetValue("GasPressure", gasPressure.Value);
            }
            DataItem gasProperty = this.Controller.GetItem("GasProperty");
            if (gasProperty != null && gasProperty.Value != null)
            {
                this.WizardContainer.SetValue("GasProperty", gasProperty.Value);
            }
            DataItem gasType = this.Controller.GetItem("GasType");
            if (gasType != null && gasType.Value != null)
            {
                this.WizardContainer.SetValue("GasType", gasType.Value);
            }
            DataItem otherGasProperty = this.Controller.GetItem("OtherGasProperty");
            if (otherGasProperty != null && otherGasProperty.Value != null)
            {
                this.WizardContainer.SetValue("OtherGasProperty", otherGasProperty.Value);
            }
            DataItem molecularWeight = this.Controller.GetItem("MolecularWeight");
            if (molecularWeight != null && molecularWeight.Value != null)
            {
                this.WizardContainer.SetValue("MolecularWeight", molecularWeight.Value);
            }
            DataItem sgComparedtoAir = this.Controller.GetItem("SpecificGravityComparedtoAir");
            if (sgComparedtoAir != null && sgComparedtoAir.Value != null)
            {
                this.WizardContainer.SetValue("SpecificGravityComparedtoAir", sgComparedtoAir.Value);
            }
            DataItem gasDensity = this.Controller.GetItem("GasDensity");
            if (gasDensity != null && gasDensity.Value != null)
            {
                this.WizardContainer.SetValue("GasDensity", gasDensity.Value);
            }
            // Hot items are cleared only after every value has been copied, and the callback runs
            // last.
            this.Controller.ClearAllHotItems();
            callback.Invoke();
        }

        /// <summary>
        /// On Cancel which will handle Cancel operation of our wizard page.
        /// </summary>
        public override void OnCancel(LoadCancelCallback callback)
        {
            // With no wizard, nothing is removed and the callback is not invoked.
            if (this.Wizard != null)
            {
                // Existing pages are removed before the CancelFlow path is added, and the callback
                // runs only after both steps.
                this.Wizard.RemoveAllPages();
                this.Wizard.AddMethodPath("CancelFlow");
                callback.Invoke();
            }
        }
    }
}
