/*
 * Adjusts the calibration measurement page during initialization. It sets the text of the
 * SpecificGravity label from the ELVABEXDeviceSelect value, shows or hides the medium-gas controls
 * from CalibrationType, and shows the one coefficient layout and the one calibration layout that
 * belong to ActiveCalibration. For the first two values it uses what the device widget already
 * holds, and it falls back to an asynchronous read at priority 1 when that value is null.
 * ActiveCalibration is read asynchronously whenever the method gets that far. The read callbacks
 * rely on HideOrShowLayouts and EnableDisableItems, which change the visibility of named controls
 * and skip any that are missing.
 */
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.Common;
using SOLRELIO.Data;


namespace SOLRELIO.OrionSGMBL
{
    class calibrationMeasurmentMediator : WidgetMediatorBase
    {
        public calibrationMeasurmentMediator(string name, IWidgetController dataConfiguration,
            WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Without a device widget there are no values or controls to work with, so nothing on
            // the page is changed.
            if (_DeviceWidget == null)
                return;

            _Log.Info("Entering : calibrationMeasurmentMediator Initialize ");


            // A null here means the widget holds no value yet, and that sends the method to the
            // asynchronous read in the else branch.
            object elvabexSelectValue = _DeviceWidget.GetValue("ELVABEXDeviceSelect");

            if (elvabexSelectValue != null)
            {
                short elvabexValue = Convert.ToInt16(elvabexSelectValue);

                StaticTextBlock tbLabel = _DeviceWidget.GetControl("SpecificGravity") as StaticTextBlock;

                if (tbLabel != null)
                {
                    // Value 1 selects the specific gravity text, 2 the relative density text and 4
                    // the molecular weight text; any other value, such as 3, leaves the label's
                    // existing text.
                    if (elvabexValue == 1)
                    {
                        tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_SpecificGrav"));
                    }
                    else if (elvabexValue == 2)
                    {
                        tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("RelativeDensity"));
                    }
                    else if (elvabexValue == 4)
                    {
                        tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_MolecularWeight"));
                    }
                }
                


            }
            else
            {
                if (_DeviceWidget == null)
                    return;


                // A single-item collection, so the response is expected to carry only
                // ELVABEXDeviceSelect.
                SOLRELIO.Data.ItemCollection calDataLabelItems = new SOLRELIO.Data.ItemCollection();

                calDataLabelItems.Add(new SOLRELIO.Data.Item("ELVABEXDeviceSelect"));
               

                _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, calDataLabelItems, (readResponse) =>
                {
                    // The callback can run after this method has returned, so the response and the
                    // device widget are checked again before use.
                    if (readResponse == null || readResponse.ResultCollection == null || _DeviceWidget == null)
                        return;


                    //Check status
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("ELVABEXDeviceSelect")
                        && readResponse.ResultCollection["ELVABEXDeviceSelect"].Value != null)
                    {
                        // Reached only when the read succeeded and returned a non-null value; a
                        // bad status or a missing result leaves the label as it is.
                        short elvabexValue = Convert.ToInt16(readResponse.ResultCollection["ELVABEXDeviceSelect"].Value);
                        StaticTextBlock tbLabel = _DeviceWidget.GetControl("SpecificGravity") as StaticTextBlock;

                        if (tbLabel != null)
                        {
                            // Same 1, 2 and 4 mapping as in the branch that uses the held value.
                            if (elvabexValue == 1)
                                tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_SpecificGrav"));
                            else if (elvabexValue == 2)
                                tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("RelativeDensity"));
                            else if (elvabexValue == 4)
                                tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_MolecularWeight"));
                        }

                    }


                });

                
            }

            

            // Runs whichever branch set the label, and decides whether the medium-gas controls are
            // shown.
            object currentValue = _DeviceWidget.GetValue("CalibrationType");
            if (currentValue != null)
            {
                short newCalVal = Convert.ToInt16(currentValue);

                // Value 2 hides the medium-gas controls and 3 shows them, so for example a
                // CalibrationType of 2 ends in EnableDisableItems(false); any other value is
                // logged as an error and visibility is left untouched.
                if (newCalVal == 2)
                {
                    EnableDisableItems(false);
                }
                else if (newCalVal == 3)
                {
                    EnableDisableItems(true);
                }
                else
                {
                    _Log.Error("Failed to get Calibration Type Value");
                }
            }
            else
            {
                if (_DeviceWidget == null)
                    return;


                SOLRELIO.Data.ItemCollection calDataLabelItems = new SOLRELIO.Data.ItemCollection();

                calDataLabelItems.Add(new SOLRELIO.Data.Item("CalibrationType"));


                // The fallback read applies the same 2 and 3 mapping once the response arrives;
                // EnableDisableItems checks the device widget itself, so this callback does not.
                _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, calDataLabelItems, (readResponse) =>
                {
                    if (readResponse == null || readResponse.ResultCollection == null)
                        return;

                    //Check status
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("CalibrationType")
                        && readResponse.ResultCollection["CalibrationType"].Value != null)
                    {
                        short newCalVal = Convert.ToInt16(readResponse.ResultCollection["CalibrationType"].Value);

                        if (newCalVal == 2)
                        {
                            EnableDisableItems(false);
                        }
                        else if (newCalVal == 3)
                        {
                            EnableDisableItems(true);
                        }
                        else
                        {
                            _Log.Error("Failed to get Calibration Type Value");
                        }
                    }

                });
                
            }


            if (_DeviceWidget == null)
                return;


            SOLRELIO.Data.ItemCollection calDataValues = new SOLRELIO.Data.ItemCollection();

            calDataValues.Add(new SOLRELIO.Data.Item("ActiveCalibration"));


            // ActiveCalibration is requested from the device every time, without looking first at
            // a value the widget holds.
            _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, calDataValues, (readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null || _DeviceWidget == null)
                    return;

                //Check status
                if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("ActiveCalibration")
                    && readResponse.ResultCollection["ActiveCalibration"].Value != null)
                {
                    // Converted with Convert.ToInt16 and widened to int; it picks which of the
                    // four layout pairs stays visible.
                    int activeCal = Convert.ToInt16(readResponse.ResultCollection["ActiveCalibration"].Value);

                    // Each branch hides three coeff layouts and three Calibration layouts and
                    // shows the remaining one of each: 0 shows coeff_2 and Calibration1, 1 shows
                    // coeff_3 and Calibration2, and 2 shows coeff_4 and Calibration3.
                    if (activeCal == 0)
                    {
                        HideOrShowLayouts("coeff_3", false);
                        HideOrShowLayouts("coeff_4", false);
                        HideOrShowLayouts("coeff_5", false);
                        HideOrShowLayouts("coeff_2", true);

                        HideOrShowLayouts("Calibration2", false);
                        HideOrShowLayouts("Calibration3", false);
                        HideOrShowLayouts("Calibration4", false);
                        HideOrShowLayouts("Calibration1", true);

                    }
                    else if (activeCal == 1)
                    {
                        HideOrShowLayouts("coeff_2", false);
                        HideOrShowLayouts("coeff_4", false);
                        HideOrShowLayouts("coeff_5", false);
                        HideOrShowLayouts("coeff_3", true);

                        HideOrShowLayouts("Calibration1", false);
                        HideOrShowLayouts("Calibration3", false);
                        HideOrShowLayouts("Calibration4", false);
                        HideOrShowLayouts("Calibration2", true);

                    }
                    else if (activeCal == 2)
                    {
                        HideOrShowLayouts("coeff_2", false);
                        HideOrShowLayouts("coeff_3", false);
                        HideOrShowLayouts("coeff_5", false);
                        HideOrShowLayouts("coeff_4", true);

                        HideOrShowLayouts("Calibration2", false);
                        HideOrShowLayouts("Calibration1", false);
                        HideOrShowLayouts("Calibration4", false);
                        HideOrShowLayouts("Calibration3", true);
                    }
                    else
                    {
                        // Any other value, including 3 or a negative number, falls through to
                        // showing coeff_5 and Calibration4.
                        HideOrShowLayouts("coeff_2", false);
                        HideOrShowLayouts("coeff_3", false);
                        HideOrShowLayouts("coeff_4", false);
                        HideOrShowLayouts("coeff_5", true);


                        HideOrShowLayouts("Calibration2", false);
                        HideOrShowLayouts("Calibration3", false);
                        HideOrShowLayouts("Calibration1", false);
                        HideOrShowLayouts("Calibration4", true);
                    }

                }


            });

        }

        /// <summary>
        /// HideOrShowLayouts
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowLayouts(string name, bool status)
        {
            // A missing device widget or an unknown control name is ignored, so a wrong layout
            // name changes nothing and raises no error.
            if (_DeviceWidget == null)
                return;


            IControl control = _DeviceWidget.GetControl(name);

            if (control != null)
            {
                // Visible ends up equal to status, so passing false hides the control and true
                // shows it.
                if (status)
                {
                    control.Visible = true;

                }
                else
                {
                    control.Visible = false;
                }
            }
        }
        /// <summary>
        /// Sets Visible, not an enabled state: condition true shows and false hides the six listed
        /// text controls and the CalibrationGas2Name label.
        /// </summary>
        private void EnableDisableItems(bool condition)
        {
            if (_DeviceWidget == null)
                return;

            string[] labelNames = { "ELVABEX_TimePeriodGasK1Calibration", "DEN_GasK1" ,
            "GasMediumLimitSet1","GasMediumLimitSet2","GasMediumLimitSet3","GasMediumLimitSet4"};

            foreach (var labelName in labelNames)
            {
                if (labelName != null)
                {
                    // A control that is not found, or is not a TextControl, comes back null from
                    // the as-cast and is skipped.
                    TextControl labelVal = _DeviceWidget.GetControl(labelName) as TextControl;

                    if (labelVal != null)
                    {
                        labelVal.Visible = condition;
                    }
                }
            }

            // The gas name label is a StaticTextBlock rather than a TextControl, so it is handled
            // separately from the array.
            StaticTextBlock calGasMedName = _DeviceWidget.GetControl("CalibrationGas2Name") as StaticTextBlock;

            if (calGasMedName != null)
            {
                calGasMedName.Visible = condition;
            }

        }

    }
}
