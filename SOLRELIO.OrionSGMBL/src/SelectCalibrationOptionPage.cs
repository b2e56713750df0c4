/*
 * Lets the user pick one calibration gas level, or exit, and routes the wizard to match. On entry
 * and re-entry, the Medium option is shown or hidden by the calibration type. That type comes from
 * the controller's cached value or, if none is cached, from an asynchronous device read. On Next,
 * the first checked option among Low, Medium, High and Exit sets the choice stored in
 * WizardContainer and the method path added. All four options are then cleared so none stays
 * selected.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.OrionSGMBL
{
    class SelectCalibrationOptionPage : MethodPage 
    {
        public SelectCalibrationOptionPage(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // All three objects are used below; if any of them is null the callback is never
            // called.
            if (Controller == null || Wizard == null || WizardContainer == null)
            {
               return;
            }

            DataItemCollection datacollection = (Controller as WidgetController).BindableItemCollection;
            // The options are tested in a fixed order, so if CalGasLow and CalGasHigh were both
            // true, Low is stored and High is ignored.
            if (datacollection.Contains("CalGasLow") && System.Convert.ToBoolean(datacollection["CalGasLow"].UserValue) == true)
            {
                WizardContainer.SetValue("CalibrationOptionSelected", "Low");
                Wizard.AddMethodPath("StartcalFlow");
            }
            else if (datacollection.Contains("CalGasMed") && System.Convert.ToBoolean(datacollection["CalGasMed"].UserValue) == true)
            {
                WizardContainer.SetValue("CalibrationOptionSelected", "Medium");
                Wizard.AddMethodPath("StartcalFlow");
            }
            else if (datacollection.Contains("CalGasHigh") && System.Convert.ToBoolean(datacollection["CalGasHigh"].UserValue) == true)
            {
                WizardContainer.SetValue("CalibrationOptionSelected", "High");
                Wizard.AddMethodPath("StartcalFlow");
            }

            else if (datacollection.Contains("ExitGasCal") && System.Convert.ToBoolean(datacollection["ExitGasCal"].UserValue) == true)
            {
                WizardContainer.SetValue("CalibrationOptionSelected", "EXIT");
                Wizard.AddMethodPath("ExitFlow");
            }
            // If none of the four options is true, no path is added and the callback still runs.
            callback.Invoke();

            // The reset runs after the callback has returned and clears every option present in
            // the collection, whichever one was chosen.
            if (datacollection.Contains("CalGasMed"))
            {
                datacollection["CalGasMed"].UserValue = false;
            }
            if (datacollection.Contains("CalGasLow"))
            {
                datacollection["CalGasLow"].UserValue = false;
            }
            if (datacollection.Contains("CalGasHigh"))
            {
                datacollection["CalGasHigh"].UserValue = false;
            }
            if (datacollection.Contains("ExitGasCal"))
            {
                datacollection["ExitGasCal"].UserValue = false;
            }
        }

        public override void OnCancel(LoadCancelCallback callback)
        {
            // Clears the abort flag and swaps only the current method path for the cancel path.
            Wizard.IsMethodAborted = false;
            Wizard.RemoveCurrentMethodPath();
            Wizard.AddMethodPath("CancelFlow");
            callback.Invoke();
        }

        public override void Enter()
        {
            base.Enter();
            Handle2PointCalibration();
        }

        /// <summary>
        /// Hides the CalGasMed radio button when the calibration type is 2 and shows it for any
        /// other value; a type of 3, for example, makes it visible. If the control is missing,
        /// visibility is left unchanged.
        /// </summary>
        private void Handle2PointCalibration()
        {
            if (Controller == null)
            {
                return;
            }
            object cachedCalibrationType = Controller.GetValue("CalibrationType");
            if (cachedCalibrationType != null)
            {
                // The cached value is converted to a 16-bit integer, so a value outside the Int16
                // range throws here.
                int calibrationType = System.Convert.ToInt16(cachedCalibrationType);
                SOLRELIORadioButton radio = Controller.GetControl("CalGasMed") as SOLRELIORadioButton;
                if (radio != null)
                {
                    if (calibrationType == 2)
                    {
                        radio.Visible = false;
                    }
                    else
                    {
                        radio.Visible = true;
                    }
                }
            }
            else
            {
                
                if (Controller == null)
                {
                    return;
                }
                SOLRELIO.Data.ItemCollection itemCollection = new ItemCollection();
                itemCollection.Add(new Item("CalibrationType"));
                // With no cached value, the type is read from the device at priority 1, and the
                // radio button is updated only when the response arrives.
                Controller.AsyncIO.ReadAsync(new OperationContext() { Priority = 1 }, itemCollection, delegate(ReadResponse readResponse)
                {
                    // The controller is checked again because this delegate runs later. A null
                    // response or result collection leaves visibility as it was.
                    if (Controller == null || readResponse == null || readResponse.ResultCollection == null)
                    {
                        return;
                    }

                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("CalibrationType") && readResponse.ResultCollection["CalibrationType"].Value != null)
                    {
                        int calibrationType = System.Convert.ToInt32(readResponse.ResultCollection["CalibrationType"].Value);
                        SOLRELIORadioButton radio = Controller.GetControl("CalGasMed") as SOLRELIORadioButton;
                        if (radio != null)
                        {
                            if (calibrationType == 2)
                            {
                                radio.Visible = false;
                            }
                            else
                            {
                                radio.Visible = true;
                            }
                        }
                    }
                });
            }
        }

        public override void ReEnter()
        {
            base.ReEnter();
            // Re-entering also refreshes visibility, so the cached calibration type is applied
            // again each time the user comes back to this page.
            Handle2PointCalibration();
        }
    }
}
