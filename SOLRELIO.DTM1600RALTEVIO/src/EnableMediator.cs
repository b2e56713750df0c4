/*
 * Manages a simulation page where mass flow, density and a base volume flow are linked. When the
 * user edits a volume flow and also mass flow or density, UserValueChanged converts the values to
 * standard form and derives the other quantity (density = mass / volume, or mass = density ×
 * volume). It stores the result with a flag saying which one is pending. EnableOrDisableControls
 * later writes that value to the device, clears the flag, re-enables the volume items and reloads
 * the volume reading. The GetSpecial helpers read the device's unit parameters for the unit code
 * 253 branches.
 */
using System;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class EnableMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Density derived from an edited mass flow and volume flow, already in the device's
        /// density unit. It is written only while MassOrDensityEditedWithVolume is 1.
        /// </summary>
        private double ConvertedDensityToUserUnit;
        /// <summary>
        /// Mass flow derived from an edited density and volume flow, in the device's mass flow unit
        /// or the unit returned by GetSpecialMassUnit. It is written only while the flag is 2.
        /// </summary>
        private double ConvertedMassToUserUnit;
        /// <summary>
        /// Tells which derived value is pending: 0 for none, 1 for density, 2 for mass flow.
        /// UserValueChanged sets it and EnableOrDisableControls resets it to 0.
        /// </summary>
        private int MassOrDensityEditedWithVolume;
        public EnableMediator(string name, SOLRELIO.UI.IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, NLog.Logger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {

        }
        /// <summary>
        /// After the base subscription setup, loads the current volume reading from the device into
        /// the matching base volume item.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SimulatedVolumeParameterVisibilityandValue();
        }
        /// <summary>
        /// Writes at most one pending value and then clears the flag, so a repeated call writes
        /// nothing until the user edits again.
        /// </summary>
        private void EnableOrDisableControls()
        {
            if (MassOrDensityEditedWithVolume == 1)
            {
                Device.Write("SimModeFixedValue_Density", ConvertedDensityToUserUnit);
            }
            else if (MassOrDensityEditedWithVolume == 2)
            {
                Device.Write("SimModeFixedValue_MassFlow", ConvertedMassToUserUnit);
            }
            MassOrDensityEditedWithVolume = 0;
            // Both volume items are enabled, then the calling thread pauses 100 ms before the
            // volume is read back from the device into the widget.
            _DeviceWidget.EnableItems(new [] { "BaseVolumeFlowRate", "BaseVolumeFlowRateGas" });
            Thread.Sleep(100);
            SimulatedVolumeParameterVisibilityandValue();
        }

        public override void AfterReadItems(object source, SOLRELIO.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The write step runs only when this read returned EnableSimulationMode, its value is
            // not null, its text is "True" and it converts to 1. A read without that item leaves
            // any pending value unwritten.
            if (eventArgs.Response.ResultCollection.Contains("EnableSimulationMode") &&
                eventArgs.Response.ResultCollection["EnableSimulationMode"].Value != null &&
                eventArgs.Response.ResultCollection["EnableSimulationMode"].Value.ToString() == "True" &&
                Convert.ToInt16(eventArgs.Response.ResultCollection["EnableSimulationMode"].Value) == 1)
            {
                EnableOrDisableControls();
            }
        }
        /// <summary>
        /// Enables each of the three simulate controls that exists and is disabled, then sets the
        /// sensor and volume items from the simulation mode text through HideOrShow.
        /// </summary>
        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (_DeviceWidget == null)
            {
                return;
            }

            IControl massFlowRateControl = _DeviceWidget.GetControl("SimulateMassFlowRate");
            IControl density = _DeviceWidget.GetControl("SimulateDensity");
            IControl temperature = _DeviceWidget.GetControl("SimulateTemperature");
            if ((massFlowRateControl != null) && (!massFlowRateControl.Enabled))
            {
                massFlowRateControl.Enabled = true;
            }
            if ((density != null) && (!density.Enabled))
            {
                density.Enabled = true;
            }
            if ((temperature != null) && (!temperature.Enabled))
            {
                temperature.Enabled = true;
            }
            HideOrShow();
        }
        /// <summary>
        /// Works from the widget's current volume, mass flow and density items. The four unit codes
        /// are read from the device on every call.
        /// </summary>
        public override void UserValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem baseVolumeFlowRateLiquid = _DeviceWidget.GetItem("BaseVolumeFlowRate");
            DataItem baseVolumeFlowRateGas = _DeviceWidget.GetItem("BaseVolumeFlowRateGas");
            DataItem massFlowRate = _DeviceWidget.GetItem("SimModeFixedValue_MassFlow");
            DataItem density = _DeviceWidget.GetItem("SimModeFixedValue_Density");
            int densityUnit = Device.ReadValue<ushort>("DensityUnitCode");
            int baseVolumeFlowRateLiquidUnit = Device.ReadValue<ushort>("StdOrSpclVolumeFlowRateUnitCode");
            int gsvUnit = Device.ReadValue<ushort>("GSVFlowRateUnitCode");
            int baseMassFlowRateUnit = Device.ReadValue<ushort>("StdOrSpclMassFlowRateUnitCode");
            double volumeFlow;            
            // With the GSV feature on, the gas base volume and the GSV unit are used; otherwise
            // the liquid base volume and its unit. Either way volumeFlow ends in the standard form
            // used below, and unit code 253 goes through GetSpecialUnitVolumeValue.
            if (Device.IsFeatureEnabled("IsGSVEnabled"))
            {
                if (gsvUnit != 253)
                {
                    // This branch tests the GSV unit code for 253 and converts using gsvUnit.
                    volumeFlow = MmiUtility.ConvertVolume2LiterPerSec(Convert.ToDouble(baseVolumeFlowRateGas.Value), gsvUnit);
                }
                else
                {
                    volumeFlow = GetSpecialUnitVolumeValue(Convert.ToDouble(baseVolumeFlowRateGas.Value));
                }
            }
            else
            {
                if (baseVolumeFlowRateLiquidUnit != 253)
                {
                    volumeFlow = MmiUtility.ConvertVolume2LiterPerSec(Convert.ToDouble(baseVolumeFlowRateLiquid.Value), baseVolumeFlowRateLiquidUnit);
                }
                else
                {
                    volumeFlow = GetSpecialUnitVolumeValue(Convert.ToDouble(baseVolumeFlowRateLiquid.Value));
                }
            }
            // Nothing is derived unless a volume item is hot. Within that, a hot mass flow means
            // density is derived; otherwise mass flow is derived from density.
            if ((baseVolumeFlowRateLiquid != null && baseVolumeFlowRateLiquid.IsHot) || (baseVolumeFlowRateGas != null && baseVolumeFlowRateGas.IsHot))
            {
                if (massFlowRate.IsHot)
                {
                    double massFlowValueInStandardUnit;
                    if (baseMassFlowRateUnit != 253 && massFlowRate.Value != null)
                    {
                        massFlowValueInStandardUnit = MmiUtility.ConvertMass2KGPerSec(Convert.ToDouble(massFlowRate.Value), baseMassFlowRateUnit);
                    }
                    else
                    {
                        massFlowValueInStandardUnit = GetSpecialUnitMassValue(Convert.ToDouble(massFlowRate.Value));
                    }
                    // A volume of zero or less skips the division and leaves the flag unchanged,
                    // so no density is written. Example: a standard mass of 2 over a standard
                    // volume of 4 gives 0.5, which is then converted to the user's density unit.
                    if (volumeFlow > 0)
                    {
                        double densityValueInStandardUnit = massFlowValueInStandardUnit / volumeFlow;
                        ConvertedDensityToUserUnit=MmiUtility.ConvertToCommon(UnitConversionType.User, densityUnit, densityValueInStandardUnit, "DensityConversion");
                        MassOrDensityEditedWithVolume = 1;
                    }
                }
                else
                {
                    if (density.Value != null)
                    {
                        // Standard density times standard volume gives standard mass. For example,
                        // 0.8 × 5 = 4, which is then converted to the mass flow unit, or to
                        // GetSpecialMassUnit's unit when the code is 253.
                        double massValInStandardUnformat = MmiUtility.ConvertDensity2KGPerL(Convert.ToDouble(density.Value), densityUnit) * volumeFlow;
                        if (baseMassFlowRateUnit != 253)
                        {
                            ConvertedMassToUserUnit= MmiUtility.ConvertToCommon(UnitConversionType.User, baseMassFlowRateUnit, massValInStandardUnformat, "MassFlowConversion");
                        }
                        else
                        {
                            ConvertedMassToUserUnit= MmiUtility.ConvertToCommon(UnitConversionType.User, GetSpecialMassUnit(), massValInStandardUnformat, "MassFlowConversion");
                        }
                    }
                    // The flag is set to 2 even when density is null. In that case the mass value
                    // stored earlier is what a later write sends.
                    MassOrDensityEditedWithVolume = 2;
                }
            }
        }
        /// <summary>
        /// Screen-sourced hot items are cleared after every write. The pending value is then
        /// written only if this write included EnableSimulationMode and the widget now shows it as
        /// "True".
        /// </summary>
        public override void AfterWriteItems(object source, SOLRELIO.Client.ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            _DeviceWidget.GetHotItemsBySource("Screen");
            _DeviceWidget.ClearHotItemsBySource("Screen");
            if (eventArgs.ItemResultCollection.Contains("EnableSimulationMode"))
            {
                DataItem EnableSimulationMode = _DeviceWidget.GetItem("EnableSimulationMode");
                if (EnableSimulationMode.Value != null && EnableSimulationMode.Value.ToString() == "True")
                {
                    EnableOrDisableControls();
                }
            }
        }
        /// <summary>
        /// When the mode value is set and is not "True", the four simulation groups are disabled.
        /// Otherwise, including a null mode value, the pending value is written. Each volume item
        /// that is not hot is then enabled and refreshed: gas only when the Liquid feature is off,
        /// and liquid only when the Gas feature is off.
        /// </summary>
        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem simulationMode = _DeviceWidget.GetItem("EnableSimulationMode");
            DataItem baseVolumeFlowRateLiquid = _DeviceWidget.GetItem("BaseVolumeFlowRate");
            DataItem baseVolumeFlowRateGas = _DeviceWidget.GetItem("BaseVolumeFlowRateGas");
            if (simulationMode.Value != null && simulationMode.Value.ToString() != "True")
            {
                _DeviceWidget.EnableOrDisableGroups(false, new string[] { "MassFlow", "Density", "Temperature", "VolumeFlow" });
            }
            else
            {
                EnableOrDisableControls();
                if (baseVolumeFlowRateGas != null && !baseVolumeFlowRateGas.IsHot && !Device.IsFeatureEnabled("Liquid"))
                {
                    _DeviceWidget.EnableItems(new [] { "BaseVolumeFlowRateGas" });
                    Thread.Sleep(100);
                    SimulatedVolumeParameterVisibilityandValue();
                }
                if (baseVolumeFlowRateLiquid != null && !baseVolumeFlowRateLiquid.IsHot && !Device.IsFeatureEnabled("Gas"))
                {
                    _DeviceWidget.EnableItems(new [] { "BaseVolumeFlowRate" });
                    Thread.Sleep(100);
                    SimulatedVolumeParameterVisibilityandValue();
                }
            }
        }

        /// <summary>
        /// Disables the three sensor simulation items and both volume items only when the mode item
        /// exists, has a value and displays "Off". In every other case, including a missing item,
        /// they are enabled.
        /// </summary>
        public void HideOrShow()
        {
            DataItem EnableSimulationMode = _DeviceWidget.GetItem("EnableSimulationMode");
            if (EnableSimulationMode != null && EnableSimulationMode.Value != null && EnableSimulationMode.Text == "Off")
            {
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "DriveGain_Sensor_Sim", "LPOFiltered_Sensor_Sim", "RPOFiltered_Sensor_Sim", "BaseVolumeFlowRateGas", "BaseVolumeFlowRate" });
            }
            else
            {
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "DriveGain_Sensor_Sim", "LPOFiltered_Sensor_Sim", "RPOFiltered_Sensor_Sim", "BaseVolumeFlowRateGas", "BaseVolumeFlowRate" });
            }
        }
        /// <summary>
        /// Copies GSVRefVolumeFlowRate into the gas item when GSV is enabled, otherwise
        /// VolumeFlowRate into the liquid item. A null reading leaves the item unchanged. A reading
        /// that fails to parse is set as 0, because TryParse outputs 0 on failure.
        /// </summary>
        private void SimulatedVolumeParameterVisibilityandValue()
        {
            object readVal;
            if (Device.IsFeatureEnabled("IsGSVEnabled"))
            {
                Device.Read("GSVRefVolumeFlowRate", out readVal);
                if (readVal != null)
                {
                    double vfr;
                    double.TryParse(readVal.ToString(), out vfr);
                    _DeviceWidget.SetValue("BaseVolumeFlowRateGas", vfr);
                }
            }
            else
            {
                Device.Read("VolumeFlowRate", out readVal);
                if (readVal != null)
                {
                    double vfr;
                    double.TryParse(readVal.ToString(), out vfr);
                    _DeviceWidget.SetValue("BaseVolumeFlowRate", vfr);
                }
            }
        }
        /// <summary>
        /// Reads the base mass unit and base time unit in one device read and converts massValue
        /// with them. A failed read or a null result returns 0. A missing item leaves its code at
        /// 0.
        /// </summary>
        public double GetSpecialUnitMassValue(double massValue)
        {
            int massStandardUnit = 0;
            int baseTimeUnitForSpecialMassUnit = 0;
            ItemCollection specialUnitsParameters = new ItemCollection();
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseMassUnit"));
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseTimeUnitForSpecialMassUnit"));

            DiagnosticInfoCollection diagInfo;
            ItemValueResultCollection results;
            if (!StatusCode.IsGood(Device.Read(new OperationContext(), specialUnitsParameters, out results, out diagInfo)))
            {
                _Log.Error("SensorSimulationMediator::Unable to read report parameters from the xmtr");
                return 0;
            }
            if (results == null)
            {
                _Log.Error("SensorSimulationMediator::Special units collection is null");
                return 0;
            }

            if (results.Contains("BaseMassUnit"))
            {
                massStandardUnit = Convert.ToInt16(results["BaseMassUnit"].Value);
            }
            if (results.Contains("BaseTimeUnitForSpecialMassUnit"))
            {
                baseTimeUnitForSpecialMassUnit = Convert.ToInt16(results["BaseTimeUnitForSpecialMassUnit"].Value);
            }
            return MmiUtility.GetSpecialUnitMassValueInStandardUnitFormat(baseTimeUnitForSpecialMassUnit, massStandardUnit, massValue);
        }
        /// <summary>
        /// Reads both the volume and the GSV base and time units in one read. It uses the GSV pair
        /// when that feature is enabled and the volume pair otherwise. A failed read or a null
        /// result returns 0.
        /// </summary>
        public double GetSpecialUnitVolumeValue(double volumeValue)
        {
            int baseStandardVolumeUnit = 0;
            int baseTimeUnit = 0;
            ItemValueResultCollection results;
            ItemCollection specialUnitsParameters = new ItemCollection();
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseVolumeUnit"));
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseTimeUnitForSpecialVolumeUnit"));
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseGSVUnit"));
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseTimeUnitForSpecialGSVUnit"));
            DiagnosticInfoCollection diagInfo;
            if (!StatusCode.IsGood(Device.Read(new OperationContext(), specialUnitsParameters, out results, out diagInfo)))
            {
                _Log.Error("SensorSimulationMediator::Unable to read report parameters from the xmtr");
                return 0;
            }
            if (results == null)
            {
                _Log.Error("SensorSimulationMediator::Special units collection is null");
                return 0;
            }
            // The outer test passes if either name is present, but the inner lookup uses the name
            // chosen by the GSV feature, so that name must be in the results.
            if (results.Contains("BaseVolumeUnit") || results.Contains("BaseGSVUnit"))
            {
                if (!Device.IsFeatureEnabled("IsGSVEnabled"))
                {
                    baseStandardVolumeUnit = Convert.ToInt16(results["BaseVolumeUnit"].Value);
                }
                else if (Device.IsFeatureEnabled("IsGSVEnabled"))
                {
                    baseStandardVolumeUnit = Convert.ToInt16(results["BaseGSVUnit"].Value);
                }
            }
            if (results.Contains("BaseTimeUnitForSpecialVolumeUnit") || results.Contains("BaseTimeUnitForSpecialGSVUnit"))
            {
                if (!Device.IsFeatureEnabled("IsGSVEnabled"))
                {
                    baseTimeUnit = Convert.ToInt16(results["BaseTimeUnitForSpecialVolumeUnit"].Value);
                }
                else if (Device.IsFeatureEnabled("IsGSVEnabled"))
                {
                    baseTimeUnit = Convert.ToInt16(results["BaseTimeUnitForSpecialGSVUnit"].Value);
                }
            }
            //convert special volume value to standard engineering unit
            return MmiUtility.GetSpecialUnitVolumeValueInStandardUnitFormat(baseTimeUnit, baseStandardVolumeUnit, volumeValue);
        }
        /// <summary>
        /// Returns a unit code, not a converted value, built from the base mass and time units. A
        /// failed read or a null result returns 0.
        /// </summary>
        public int GetSpecialMassUnit()
        {
            int massStandardUnit = 0;
            int baseTimeUnit = 0;
            ItemCollection specialUnitsParameters = new ItemCollection();
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseMassUnit"));
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("BaseTimeUnitForSpecialMassUnit"));
            specialUnitsParameters.Add(new SOLRELIO.Data.Item("SpecialMassUnitConversionFactor"));
            DiagnosticInfoCollection diagInfo;
            ItemValueResultCollection results;
            if (!StatusCode.IsGood(Device.Read(new OperationContext(), specialUnitsParameters, out results, out diagInfo)))
            {
                _Log.Error("SensorSimulationMediator::Unable to read report parameters from the xmtr");
                return 0;
            }
            if (results == null)
            {
                _Log.Error("SensorSimulationMediator::Special units collection is null");
                return 0;
            }
            if (results.Contains("BaseMassUnit"))
            {
                massStandardUnit = Convert.ToInt16(results["BaseMassUnit"].Value);
            }
            if (results.Contains("BaseTimeUnitForSpecialMassUnit"))
            {
                baseTimeUnit = Convert.ToInt16(results["BaseTimeUnitForSpecialMassUnit"].Value);
            }
            return MmiUtility.SpecialMassUnitInStandardUnitFormat(baseTimeUnit, massStandardUnit);
        }
    }
}
