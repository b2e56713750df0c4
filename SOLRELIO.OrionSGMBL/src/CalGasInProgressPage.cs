using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Class CalGasInProgressPage is a child class of MethodPage and will indicate that the calibration procedure has started. 
    /// </summary>
    class CalGasInProgressPage : MethodPage
    {
        public CalGasInProgressPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// This method is executed when user enters CalGastInProgressPage.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (Wizard == null || WizardContainer == null || Controller == null || Controller.ResourceProvider == null)
            {
                return;
            }
            // Leaves only resource-driven buttons enabled, so Next stays disabled until the page
            // wait condition is met.
            Wizard.SetButtonState(MethodPageButtonState.UseResources); //Disabling Next Button till the Page wait Condition is Satisfied            

            // Sets the label and the description for the chosen option; "Low" uses the same
            // resource for both, the others use a separate description resource.
            TextControl sensorTimePeriod = Controller.GetControl("TimePeriod_UpPoint") as TextControl;
            if (sensorTimePeriod != null)
            {
                object calOptionValue = WizardContainer.GetValue("CalibrationOptionSelected");
                if (calOptionValue != null)
                {
                    string calibrationOption = Convert.ToString(calOptionValue);
                    switch (calibrationOption)
                    {
                        case "Low":
                            sensorTimePeriod.SetLabelText(Controller.ResourceProvider.GetString("res_SensorTimePeriodLow"));
                            sensorTimePeriod.Definition.Description = Controller.ResourceProvider.GetString("res_SensorTimePeriodLow");
                            break;

                        case "Medium":
                            sensorTimePeriod.SetLabelText(Controller.ResourceProvider.GetString("res_SensorTimePeriodMedium"));
                            sensorTimePeriod.Definition.Description = Controller.ResourceProvider.GetString("res_SensorTimePeriodMediumDesc");
                            break;

                        case "High":
                            sensorTimePeriod.SetLabelText(Controller.ResourceProvider.GetString("res_SensorTimePeriodHigh"));
                            sensorTimePeriod.Definition.Description = Controller.ResourceProvider.GetString("res_SensorTimePeriodHighDesc");
                            break;
                    }
                }
            }
        }

        #region OnNext
        /// <summary>
        /// This method is executed when Next button is clicked on CalGastInProgressPage.
        /// </summary>
        /// <param name="callback">The callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                return;
            }
            // A missing status counts as false, so the save page is skipped.
            bool calibrationState = false;
            object calibrationVariableStatus = Controller.GetValue("FlowCalibrationGasStatus");
            if (calibrationVariableStatus != null)
            {
                calibrationState = Convert.ToBoolean(calibrationVariableStatus);
            }
            if (!calibrationState)
            {
                /*If the FlowCalibrationGasStatus is False then skip the Save Calibration Message Page completely*/
                Wizard.RemovePage("SaveCalibrationMessagePage");
            }
            // Always invoked, whether or not the save page was removed.
            callback();  /*To proceed to the next page*/
        }
        #endregion

        /// <summary>
        /// This method is executed when Calibration is cancelled (by clicking Cancel button or 'X' button) on the Calibration in Progress page.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void OnCancel(LoadCancelCallback callback)
        {
            base.Leave();

            /*Aborting the menu workflow*/
            Wizard.RemoveAllPages();
            Wizard.IsCustomMethodAbort = true;
            Wizard.AddMethodPath("AbortFlow");
            // The base handler gets the same callback, and it is then invoked again here.
            base.OnCancel(callback);
            callback();
        }

        /// <summary>
        /// This method is executed when user leaves CalGasInProgressPage.
        /// </summary>
        public override void Leave()
        {
            base.Leave();
        }
    }
}
