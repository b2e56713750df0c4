/*
 * Configures the calibration gas page from three device values: the measurement type in
 * ELVABEXDeviceSelect, the CalibrationType and the ActiveCalibration set. Initialize takes one of
 * two paths. If the controller already caches a measurement type, it relabels from cached values
 * at once and reads only ActiveCalibration from the device. Otherwise it reads all three in one
 * asynchronous request and does all the work in the callback. In both callbacks, HideOrShowLayouts
 * leaves one set's table visible and UpdateLabels retitles that set's low, medium and high limit
 * fields, with the local elvabexValue shared into the callback by closure.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;


namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Sets up the calibration gas page. It relabels the gas prompt and the limit fields for the
    /// measurement type, hides the medium gas group for calibration type 2, and shows only the
    /// table for the active calibration set.
    /// </summary>
    class CalibrationGasMeasurementTypeMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Kept by this class because every control lookup, cached value and resource string here
        /// goes through it, and both callbacks check it for null before changing anything.
        /// </summary>
        private IWidgetController _Controller;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="controller"></param>
        /// <param name="widgetDefinition"></param>
        /// <param name="logger"></param>
        public CalibrationGasMeasurementTypeMediator(string name, IWidgetController controller, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, controller, widgetDefinition, logger)
        {
            // Stored in the inherited _Log field, which Initialize uses for its start and end
            // debug messages.
            _Log = logger;
            _Controller = controller;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs before this class touches any control or starts any
            // device read.
            base.Initialize();

            // Both are needed: _Controller supplies controls and cached values, and _DeviceWidget
            // supplies the asynchronous device read.
            if (_Controller == null || _DeviceWidget == null)
                return;


            _Log.Debug("Entering : CalibrationGasMeasurementTypeMediator Start Initialize");

            // Stays -1 until a value is read, so UpdateLabels matches no branch and leaves the
            // labels unchanged.
            short elvabexValue = -1; //isSg = 1

            // A null value means the controller has no value yet. The else branch then reads the
            // measurement type, calibration type and active set from the device together.
            object newValue = _Controller.GetValue("ELVABEXDeviceSelect");

            // On this cached path, the prompt and the medium gas groups are set synchronously, and
            // only the table switch and the limit labels wait for the device.
            if (newValue != null)
            {
                // Convert.ToInt16 throws OverflowException if the cached value lies outside the
                // short range, and that exception leaves Initialize before any control is changed.
                elvabexValue = Convert.ToInt16(newValue);

                // A missing control, or one of another type, yields null through the as cast, so
                // the prompt is skipped while the rest of the setup continues.
                StaticTextBlock tbLabel = _Controller.GetControl("SelectCalibrationGas") as StaticTextBlock;
                if (tbLabel != null)
                {
                    // The measurement type codes are 1 for specific gravity, 2 for relative
                    // density and 4 for molecular weight. Any other value leaves the prompt text
                    // as it is.
                    if (elvabexValue == 1)
                    {
                        tbLabel.SetLabelText(_Controller.ResourceProvider.GetString("res_selectcalibrationgasSG"));
                    }
                    else if (elvabexValue == 2)
                    {
                        tbLabel.SetLabelText(_Controller.ResourceProvider.GetString("res_selectcalibrationgasRD"));
                    }
                    else if (elvabexValue == 4)
                    {
                        tbLabel.SetLabelText(_Controller.ResourceProvider.GetString("res_selectcalibrationgasMW"));
                    }
                }


                // The medium gas group of every calibration set is switched, including sets that
                // are not active, so they stay consistent if the active set changes.
                GroupBoxLayout tableCalGasMedium = _Controller.GetControl("CalGasMedium") as GroupBoxLayout;
                GroupBoxLayout tableCalGasMedium2 = _Controller.GetControl("CalGasMediumCal2") as GroupBoxLayout;
                GroupBoxLayout tableCalGasMedium3 = _Controller.GetControl("CalGasMediumCal3") as GroupBoxLayout;
                GroupBoxLayout tableCalGasMedium4 = _Controller.GetControl("CalGasMediumCal4") as GroupBoxLayout;

                // A null cached CalibrationType leaves all four groups at whatever visibility they
                // already had, because this path never asks the device for the calibration type.
                object newCalTypeValue = _Controller.GetValue("CalibrationType");
                // The check on newValue is always true here, because this block sits inside the
                // non-null branch.
                if (newCalTypeValue != null && newValue != null)
                {
                    // For example, a cached value of 2 hides all four groups, while 1 or 3 shows
                    // them.
                    short calibType = Convert.ToInt16(newCalTypeValue);

                    if (tableCalGasMedium != null)
                    {
                        // Calibration type 2 has no medium gas, so its group is hidden. Every
                        // other value, including unexpected ones, shows it.
                        if (calibType == 2)
                        {
                            tableCalGasMedium.Visible = false;
                        }
                        else
                        {
                            tableCalGasMedium.Visible = true;
                        }
                    }
                    // Each group is checked for null on its own, so a page that lacks some
                    // calibration sets still updates the groups it has.
                    if (tableCalGasMedium2 != null)
                    {
                        if (calibType == 2)
                        {
                            tableCalGasMedium2.Visible = false;
                        }
                        else
                        {
                            tableCalGasMedium2.Visible = true;
                        }
                    }
                    if (tableCalGasMedium3 != null)
                    {
                        if (calibType == 2)
                        {
                            tableCalGasMedium3.Visible = false;
                        }
                        else
                        {
                            tableCalGasMedium3.Visible = true;
                        }
                    }
                    if (tableCalGasMedium4 != null)
                    {
                        if (calibType == 2)
                        {
                            tableCalGasMedium4.Visible = false;
                        }
                        else
                        {
                            tableCalGasMedium4.Visible = true;
                        }
                    }
                }

                if (_DeviceWidget == null)
                    return;


                // Only the active set is requested here, because the measurement type and
                // calibration type were already taken from the cache.
                SOLRELIO.Data.ItemCollection calDataLabelItems = new SOLRELIO.Data.ItemCollection();

                calDataLabelItems.Add(new SOLRELIO.Data.Item("ActiveCalibration"));

                // The callback captures elvabexValue from the cached read, so the labels use the type
                // already known. The callback may run after Initialize has returned.
                _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, calDataLabelItems, (readResponse) =>
                {
                    // A null response or result collection ends the callback with the tables and
                    // limit labels as they were.
                    if (readResponse == null || readResponse.ResultCollection == null || _Controller == null)
                        return;


                    //Check status
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("ActiveCalibration")
                        && readResponse.ResultCollection["ActiveCalibration"].Value != null)
                    {
                        // The active set values 0, 1 and 2 select sets 1 to 3. Every other value,
                        // including negative ones, falls through to set 4.
                        int activeCal = Convert.ToInt16(readResponse.ResultCollection["ActiveCalibration"].Value);

                        // For example, ActiveCalibration 0 with a cached measurement type of 1
                        // shows SetupCalibrationTable and titles GasLowLimitSet1,
                        // GasMediumLimitSet1 and GasHighLimitSet1 with res_lowspgravity,
                        // res_mediumspgravity and res_highspgravity.
                        if (activeCal == 0)
                        {
                            // The other tables are hidden before the active one is shown, so at
                            // most one calibration table is visible at a time.
                            HideOrShowLayouts("SetupCalibrationTableCal2", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", false);
                            HideOrShowLayouts("SetupCalibrationTable", true);

                            // The last argument selects the gas level: 0 is low, 1 is medium and 2
                            // is high.
                            UpdateLabels(elvabexValue, "GasLowLimitSet1", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet1", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet1", 2);
                        }
                        else if (activeCal == 1)
                        {
                            // Only the visible set's limit fields are relabelled, so fields of
                            // hidden sets keep their previous text until a later call selects
                            // their set.
                            HideOrShowLayouts("SetupCalibrationTable", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", false);
                            HideOrShowLayouts("SetupCalibrationTableCal2", true);

                            UpdateLabels(elvabexValue, "GasLowLimitSet2", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet2", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet2", 2);
                        }
                        else if (activeCal == 2)
                        {
                            HideOrShowLayouts("SetupCalibrationTable", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", false);
                            HideOrShowLayouts("SetupCalibrationTableCal2", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", true);

                            UpdateLabels(elvabexValue, "GasLowLimitSet3", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet3", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet3", 2);
                        }
                        else
                        {
                            // Values such as 3 or -1 both land here, so an active set outside 0 to
                            // 2 still shows a table rather than none.
                            HideOrShowLayouts("SetupCalibrationTable", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", false);
                            HideOrShowLayouts("SetupCalibrationTableCal2", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", true);

                            UpdateLabels(elvabexValue, "GasLowLimitSet4", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet4", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet4", 2);
                        }

                    }
                });

            }
            else
            {
                // With nothing cached, no control changes until the device responds.
                if (_DeviceWidget == null)
                    return;


                SOLRELIO.Data.ItemCollection calDataLabelItems = new SOLRELIO.Data.ItemCollection();

                // The order of the request does not fix the order of processing, because the
                // callback looks each item up by name and handles them in its own order.
                calDataLabelItems.Add(new SOLRELIO.Data.Item("ELVABEXDeviceSelect"));
                calDataLabelItems.Add(new SOLRELIO.Data.Item("CalibrationType"));
                calDataLabelItems.Add(new SOLRELIO.Data.Item("ActiveCalibration"));

                // All three values are requested in one read. Each result is checked on its own,
                // so a missing item skips only its own part.
                _DeviceWidget.AsyncIO.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 1 }, calDataLabelItems, (readResponse) =>
                {
                    // A null _Controller at callback time also ends it, since every change below
                    // goes through it.
                    if (readResponse == null || readResponse.ResultCollection == null || _Controller == null)
                        return;

                    //Check status
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("CalibrationType")
                        && readResponse.ResultCollection["CalibrationType"].Value != null)
                    {
                        // The medium gas group of every calibration set is switched on this path,
                        // as on the cached path.
                        short calibType = Convert.ToInt16(readResponse.ResultCollection["CalibrationType"].Value);

                        // GroupBoxLayout visibility is a boolean, so calibType != 2 gives the same
                        // result as the if/else blocks of the cached path. For example,
                        // CalibrationType 2 sets all four groups to false.
                        foreach (string groupName in new string[] { "CalGasMediumCal2", "CalGasMediumCal3", "CalGasMediumCal4", "CalGasMedium" })
                        {
                            GroupBoxLayout tableCalGas = _Controller.GetControl(groupName) as GroupBoxLayout;
                            if (tableCalGas != null)
                                tableCalGas.Visible = calibType != 2;
                        }
                    }

                    // The measurement type must be parsed before the active set block below,
                    // because UpdateLabels there depends on the elvabexValue assigned here.
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("ELVABEXDeviceSelect")
                        && readResponse.ResultCollection["ELVABEXDeviceSelect"].Value != null)
                    {
                        // If this item is absent or null, elvabexValue keeps -1, so the active set
                        // block below still switches tables but relabels none of the limit fields.
                        elvabexValue = Convert.ToInt16(readResponse.ResultCollection["ELVABEXDeviceSelect"].Value);

                        StaticTextBlock tbLabel = _Controller.GetControl("SelectCalibrationGas") as StaticTextBlock;
                        if (tbLabel != null)
                        {
                            if (elvabexValue == 1)
                            {
                                tbLabel.SetLabelText(_Controller.ResourceProvider.GetString("res_selectcalibrationgasSG"));
                            }
                            else if (elvabexValue == 2)
                            {
                                tbLabel.SetLabelText(_Controller.ResourceProvider.GetString("res_selectcalibrationgasRD"));
                            }
                            else if (elvabexValue == 4)
                            {
                                tbLabel.SetLabelText(_Controller.ResourceProvider.GetString("res_selectcalibrationgasMW"));
                            }

                        }

                    }

                    //Check status
                    if (StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("ActiveCalibration")
                        && readResponse.ResultCollection["ActiveCalibration"].Value != null)
                    {
                        // Each check repeats IsGood on the whole response, so a bad status skips
                        // all three parts even when values are present.
                        int activeCal = Convert.ToInt16(readResponse.ResultCollection["ActiveCalibration"].Value);

                        // For example, a response of ELVABEXDeviceSelect 4, CalibrationType 1 and
                        // ActiveCalibration 0 sets the prompt to res_selectcalibrationgasMW, shows
                        // all medium groups, shows SetupCalibrationTable and titles the set 1
                        // limits with res_lowmolweight, res_mediummolweight and res_highmolweight.
                        if (activeCal == 0)
                        {
                            HideOrShowLayouts("SetupCalibrationTableCal2", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", false);
                            HideOrShowLayouts("SetupCalibrationTable", true);

                            UpdateLabels(elvabexValue, "GasLowLimitSet1", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet1", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet1", 2);
                        }
                        else if (activeCal == 1)
                        {
                            HideOrShowLayouts("SetupCalibrationTable", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", false);
                            HideOrShowLayouts("SetupCalibrationTableCal2", true);

                            UpdateLabels(elvabexValue, "GasLowLimitSet2", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet2", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet2", 2);

                        }
                        else if (activeCal == 2)
                        {
                            HideOrShowLayouts("SetupCalibrationTable", false);
                            HideOrShowLayouts("SetupCalibrationTableCal4", false);
                            HideOrShowLayouts("SetupCalibrationTableCal2", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", true);

                            UpdateLabels(elvabexValue, "GasLowLimitSet3", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet3", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet3", 2);
                        }
                        else
                        {
                            // The fallback set 4 is labelled with the measurement type parsed from
                            // this same response, or not at all if that item was missing.
                            HideOrShowLayouts("SetupCalibrationTable", false);
                            HideOrShowLayouts("SetupCalibrationTableCal3", false);
                            HideOrShowLayouts("SetupCalibrationTableCal2", false);

                            HideOrShowLayouts("SetupCalibrationTableCal4", true);
                            UpdateLabels(elvabexValue, "GasLowLimitSet4", 0);
                            UpdateLabels(elvabexValue, "GasMediumLimitSet4", 1);
                            UpdateLabels(elvabexValue, "GasHighLimitSet4", 2);
                        }
                    }
                });
            }

            // Written once the read has been issued, so table and label changes from the callback
            // can arrive after it, and the early returns above skip this message.
            _Log.Debug("CalibrationGasMeasurementTypeMediator End Initialize");
        }

        /// <summary>
        /// HideOrShowLayouts
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowLayouts(string name, bool status)
        {
            // Looks the layout up through _DeviceWidget, not through _Controller as the rest of
            // the class does, and does nothing if the widget or a WrapLayout of that name is
            // missing.
            if (_DeviceWidget == null)
                return;


            WrapLayout wlayout = _DeviceWidget.GetControl(name) as WrapLayout;

            if (wlayout != null)
            {
                // Collapsed is used rather than Hidden, so a hidden table also gives up its space
                // in the layout.
                if (status)
                {
                    wlayout.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    wlayout.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// UpdateLabels
        /// </summary>
        /// <param name="value"></param>
        /// <param name="name"></param>
        /// <param name="gasType"></param>
        private void UpdateLabels(int value, string name, int gasType)
        {
            // Without a resource provider no label text can be fetched, so the method returns and
            // leaves every label as it was.
            if (_Controller == null || _Controller.ResourceProvider == null)
                return;


            // The value argument is the measurement type, widened from short. The values 1, 2 and
            // 4 each choose a family of three strings, and any other value changes nothing.
            if (value == 1)
            {
                // A control that is missing, or is not a TextControl, is skipped without any
                // error.
                TextControl tbLabsepgravty = _Controller.GetControl(name) as TextControl;
                if (tbLabsepgravty != null)
                {
                    // gasType picks low, medium or high within the family, and values outside 0 to
                    // 2 leave the text untouched. For example, value 2 with gasType 1 sets
                    // res_mediumrelDensity.
                    if (gasType == 0)
                        tbLabsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_lowspgravity"));
                    else if (gasType == 1)
                        tbLabsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_mediumspgravity"));
                    else if (gasType == 2)
                        tbLabsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_highspgravity"));
                }
            }
            else if (value == 2)
            {
                TextControl tbsepgravty = _Controller.GetControl(name) as TextControl;
                if (tbsepgravty != null)
                {
                    if (gasType == 0)
                        tbsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_lowrelDensity"));
                    else if (gasType == 1)
                        tbsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_mediumrelDensity"));
                    else if (gasType == 2)
                        tbsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_highrelDensity"));
                }
            }
            else if (value == 4)
            {
                // The lookup is the same as in the other branches, and only the molecular weight
                // resource keys differ.
                TextControl tbsepgravty = _Controller.GetControl(name) as TextControl;
                if (tbsepgravty != null)
                {
                    if (gasType == 0)
                        tbsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_lowmolweight"));
                    else if (gasType == 1)
                        tbsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_mediummolweight"));
                    else if (gasType == 2)
                        tbsepgravty.SetLabelText(_Controller.ResourceProvider.GetString("res_highmolweight"));
                }
            }
        }
    }
}
