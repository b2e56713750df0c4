/*
 * Picks the calibration-complete message shown during initialization from CalibrationType. A value
 * of 2 selects the two-point text, and every other non-null value selects the three-point text.
 */
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using SOLRELIO.Common;


namespace SOLRELIO.OrionSGMBL
{
    class calibrationMessageMediator : WidgetMediatorBase
    {
        public calibrationMessageMediator(string name, IWidgetController dataConfiguration,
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
            _Log.Info("Entering : calibrationMessageMediator Initialize");
            // A null CalibrationType leaves the ELVABEXCalCompleteMsg label with its existing
            // text, and a missing label is also skipped.
            object currentValue = _DeviceWidget.GetValue("CalibrationType");
            if (currentValue != null)
            {
                int newCalVal = Convert.ToInt32(currentValue);

                StaticTextBlock tbLabel = _DeviceWidget.GetControl("ELVABEXCalCompleteMsg") as StaticTextBlock;

                if (tbLabel != null)
                {
                    // Only 2 is tested, so for example 3 or 0 both produce the three-point
                    // message.
                    if (newCalVal == 2)
                    {
                        tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_cal2pointcomplete"));
                    }
                    else
                    {
                        tbLabel.SetLabelText(_DeviceWidget.ResourceProvider.GetString("res_cal3pointcomplete"));
                    }
                }
            }

        }
    }
}
