/*
 * Keeps the ActiveCalibration selector list in step with the device's calibration names. After the
 * base class handles a device value change, a change to CalibrationName1 through CalibrationName4
 * rebuilds that list's items. Any other item is left to the base class alone.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.Client;
using System.Windows;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    internal partial class ActiveCalibrationLabelMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ActiveCalibrationLabelMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }

        /// <summary>
        /// Rebuilds the ActiveCalibration list when any of the four calibration names changes, so
        /// the selector shows current names.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "CalibrationName1" || eventArgs.Item.Name == "CalibrationName2" || eventArgs.Item.Name == "CalibrationName3" || eventArgs.Item.Name == "CalibrationName4")
            {
                // With no bound widget the rebuild is skipped, so the list is not refreshed for
                // that change.
                if (_DeviceWidget != null)
                {
                    RefreshEnumItems("ActiveCalibration");
                }
            }


        }

    }
}
