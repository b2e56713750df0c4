/*
 * Shows which gas calibration has just finished by setting the StartCalibrationMessage label to a
 * completion text. It reads the low, medium and high gas flags and uses the first one that is
 * true, in that order, so low takes precedence over medium and medium over high.
 */
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.Common;


namespace SOLRELIO.OrionSGMBL
{
    class calibrationSaveMsgMediator : WidgetMediatorBase
    {
        public calibrationSaveMsgMediator(string name, IWidgetController dataConfiguration,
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
            // Both the widget and its resource provider are needed to look up the texts, so
            // initialization stops early if either one is null.
            if (_DeviceWidget == null || _DeviceWidget.ResourceProvider == null)
            {
                return;
            }
            _Log.Error("Entering : calibrationSaveMsgMediator :: Initialize ");

            StaticTextBlock tbLabel = _DeviceWidget.GetControl("StartCalibrationMessage") as StaticTextBlock;

            // The flags are read even when the label was not found; a null value converts to
            // false, so an unset flag is treated as not selected.
            bool isLowGas = Convert.ToBoolean(_DeviceWidget.GetValue("CalGasLow"));
            bool isMedGas = Convert.ToBoolean(_DeviceWidget.GetValue("CalGasMed"));
            bool isHighGas = Convert.ToBoolean(_DeviceWidget.GetValue("CalGasHigh"));

            if (tbLabel != null)
            {
                // With no flag true, the label keeps whatever text it already has.
                if (isLowGas)
                {
                    tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_low_gascal_complete_label"));
                }
                else if (isMedGas)
                {
                    tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_medium_gascal_complete_label"));
                }
                else if (isHighGas)
                {
                    tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_high_gascal_complete_label"));
                }
            }
        }
    }
}
