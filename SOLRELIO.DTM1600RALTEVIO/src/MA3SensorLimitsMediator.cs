/*
 * Keeps at most one of thirteen value-range layouts visible, chosen by the device's
 * SecondaryVariableCodeHART code. For some codes it also writes fixed limit and min-span values.
 * On Initialize and on every device value change, MASensorLimits reads that single item from the
 * device. The read callback hides all thirteen layouts and then shows the one that matches the
 * code's decimal text. A failed read, a missing result or an unlisted code leaves all layouts
 * hidden. Because any device change starts a fresh read, the layouts follow the code stored in the
 * device rather than the value of whichever item changed.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using NLog;
using System;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class MA3SensorLimitsMediator : DeviceUI.Mediators.WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        public MA3SensorLimitsMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, Logger logger)
            : base(name, dataConfiguration, widgetDefinition,logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Base handling and the re-read both run only when the widget and its device exist;
        /// otherwise the whole event is dropped, base call included. The changed item is never
        /// inspected, so a device change to any item starts a new read.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (_DeviceWidget != null && _DeviceWidget.Device != null)
            {
                base.DeviceValueChanged(sender, eventArgs);
                MASensorLimits();
            }
        }

        /// <summary>
        /// The first read runs after base initialization. _DeviceWidget and its Device must be set
        /// by then, because MASensorLimits starts the read without checking them.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            MASensorLimits();
        }

        /// <summary>
        /// Expects _DeviceWidget and its Device to be non-null. All layout work happens in the
        /// callback passed to ReadAsync, not in this method's own body.
        /// </summary>
        public void MASensorLimits()
        {
            // Create MA3 data item collection to get the Secondary Variable Code HART of device
            ItemCollection dataItems = new ItemCollection { new Item("SecondaryVariableCodeHART") };
            // A new OperationContext is made for each read. Results come back in ResultCollection,
            // looked up by the item's name.
            _DeviceWidget.Device.ReadAsync(new OperationContext(), dataItems, readResponse =>
            {
                // The widget and device are checked again because this callback runs when the read
                // completes. A null response skips even the hiding step, so the layouts stay as
                // they were.
                if (_DeviceWidget != null && _DeviceWidget.Device != null && readResponse != null)
                {   // initially hide all the docks
                    _DeviceWidget.HideLayout("MassFlow1");
                    _DeviceWidget.HideLayout("Temperature1");
                    _DeviceWidget.HideLayout("Density1");
                    _DeviceWidget.HideLayout("VoumeFlowRate1");
                    _DeviceWidget.HideLayout("DriveGain1");
                    _DeviceWidget.HideLayout("ExternalPressureInput1");
                    _DeviceWidget.HideLayout("EDCocentration1");
                    _DeviceWidget.HideLayout("PercentagetFill1");
                    _DeviceWidget.HideLayout("VelocityUnit1");
                    _DeviceWidget.HideLayout("PhaseFlow1");
                    _DeviceWidget.HideLayout("Baumae1");
                    _DeviceWidget.HideLayout("SpecificGravity1");
                    _DeviceWidget.HideLayout("GasVoumeFlowRate1");

                    // The status must be good and the result must hold the requested item.
                    // Otherwise the layouts just hidden stay hidden.
                    if (readResponse != null && readResponse.ResultCollection != null && StatusCode.IsGood(readResponse.Status) && readResponse.ResultCollection.Contains("SecondaryVariableCodeHART"))
                    {
                        ItemValueResult result = readResponse.ResultCollection["SecondaryVariableCodeHART"];
                        // show the layout matching the secondary variable code
                        if (result != null && result.Value != null)
                        {
                            // Matching is on the value's ToString text, so a numeric 47 matches
                            // the case "47". Text in any other form matches no case and leaves
                            // every layout hidden.
                            string condition = result.Value.ToString();
                            // Several codes share a layout: 3, 19, 21 and 193 show Density1; 5,
                            // 16, 23 and 29 show VoumeFlowRate1; 1, 20 and 55 show Temperature1; 0
                            // and 26 show MassFlow1; 15 and 47 show DriveGain1.
                            switch (condition)
                            {
                                case "0":  // Mass Flow
                                    _DeviceWidget.ShowLayout("MassFlow1");
                                    break;
                                case "1":  // Temperature
                                    _DeviceWidget.ShowLayout("Temperature1");
                                    break;
                                case "3":  // Density
                                    _DeviceWidget.ShowLayout("Density1");
                                    break;
                                case "5":  // standard volume flow rate
                                    _DeviceWidget.ShowLayout("VoumeFlowRate1");
                                    break;
                                case "47":  // Drive Gain
                                    _DeviceWidget.ShowLayout("DriveGain1");
                                    // Worked example: code 47 shows DriveGain1 and writes 1, 100
                                    // and 1 to its lower limit, upper limit and min span. Code 15
                                    // shows the same layout but writes nothing, so those fields
                                    // keep whatever they held.
                                    _DeviceWidget.SetValue("DriveGainLowerlimit", 1d);
                                    _DeviceWidget.SetValue("DriveGainUpperlimit", 100d);
                                    _DeviceWidget.SetValue("DriveGainConstantMinspan", 1d);
                                    break;
                                case "53":  // External Pressure Input
                                    _DeviceWidget.ShowLayout("ExternalPressureInput1");
                                    // Each time code 53 is read, the low limit, min span and high
                                    // limit fields are all overwritten with zero.
                                    _DeviceWidget.SetValue("ExternalPressureConstantLowLimit", 0d);
                                    _DeviceWidget.SetValue("ExternalPressureConstantMinspan", 0d);
                                    _DeviceWidget.SetValue("ExternalPressureConstantHighLimit", 0d);
                                    break;
                                case "55":  // External Temperature Input
                                    _DeviceWidget.ShowLayout("Temperature1");
                                    break;
                                case "62":  // Standard Gas Volume Flow Rate
                                    _DeviceWidget.ShowLayout("GasVoumeFlowRate1");
                                    break;
                                case "21":// Fixed Density
                                    _DeviceWidget.ShowLayout("Density1");
                                    break;
                                case "15":  // Fixed Drive Gain
                                    _DeviceWidget.ShowLayout("DriveGain1");
                                    break;
                                case "16":  // Fixed Volume Flow Rate
                                    _DeviceWidget.ShowLayout("VoumeFlowRate1");
                                    break;
                                case "19":  // Fixed Density
                                    _DeviceWidget.ShowLayout("Density1");
                                    break;
                                case "20":  // Fixed Temperature
                                    _DeviceWidget.ShowLayout("Temperature1");
                                    break;
                                case "22":  // Fixed Specific Gravity
                                    _DeviceWidget.ShowLayout("SpecificGravity1");
                                    // Only codes 22, 32, 47, 53, 56, 207, 208 and 228 write
                                    // values. Every other case only shows a layout.
                                    _DeviceWidget.SetValue("SpecificGravityConstantLowLimit", 0.00);
                                    _DeviceWidget.SetValue("SpecificGravityConstantMinspan", 1.00);
                                    _DeviceWidget.SetValue("SpecificGravityConstantHighLimit", 100.00);
                                    break;
                                case "23":  // Fixed Volume Flow Rate
                                    _DeviceWidget.ShowLayout("VoumeFlowRate1");
                                    break;
                                case "26":  // Fixed Mass Flow
                                    _DeviceWidget.ShowLayout("MassFlow1");
                                    break;
                                case "29":  // Fixed Volume Flow Rate
                                    _DeviceWidget.ShowLayout("VoumeFlowRate1");
                                    break;
                                case "32":  // Fixed EDConcentration
                                    _DeviceWidget.ShowLayout("EDCocentration1");
                                    _DeviceWidget.SetValue("CMConcentrationConstantLowLimit", 0.00);
                                    _DeviceWidget.SetValue("CMConcentrationConstantMinspan", 1.00);
                                    _DeviceWidget.SetValue("CMConcentrationConstantHighLimit", 100.00);
                                    break;
                                case "56":  // Fixed Baumae
                                    _DeviceWidget.ShowLayout("Baumae1");
                                    // This case writes only the Baumae minimum range; no low or
                                    // high limit is set for this layout.
                                    _DeviceWidget.SetValue("CMDensityFixedBaumeMinimumRange1", 0.05);
                                    break;
                                case "207":  // Fixed PercentFill
                                    _DeviceWidget.ShowLayout("PercentagetFill1");
                                    // As with codes 53, 208 and 228, all three fields are written
                                    // as zero here.
                                    _DeviceWidget.SetValue("PercentFillConstantLowLimit", 0.00);
                                    _DeviceWidget.SetValue("PercentFillConstantMinspan", 0.00);
                                    _DeviceWidget.SetValue("PercentFillConstantHighLimit", 0.00);
                                    break;
                                case "208":  // Fixed Velocity
                                    _DeviceWidget.ShowLayout("VelocityUnit1");
                                    _DeviceWidget.SetValue("VelocityConstantLowLimit", 0.00);
                                    _DeviceWidget.SetValue("VelocityConstantMinspan", 0.00);
                                    _DeviceWidget.SetValue("VelocityConstantHighLimit", 0.00);
                                    break;
                                case "228":  // Fixed Phase Flow
                                    _DeviceWidget.ShowLayout("PhaseFlow1");
                                    _DeviceWidget.SetValue("PhaseFlowSeverityConstantLowLimit", 0.00);
                                    _DeviceWidget.SetValue("PhaseFlowSeverityConstantMinspan", 0.00);
                                    _DeviceWidget.SetValue("PhaseFlowSeverityConstantHighLimit", 0.00);
                                    break;
                                // Code 193 appears only in this mediator's list, not in the
                                // mediators' show, hide or disable lists.
                                case "193":  // Fixed Density
                                    _DeviceWidget.ShowLayout("Density1");
                                    break;
                            }
                        }
                    }
                }
            });
        }
    }
}
