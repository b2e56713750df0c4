/*
 * Reads the device's calibration type once when the widget is created and, in the read callback,
 * shows or hides a fixed subset of gas calibration text controls. A type value of 2 hides the
 * medium limit, K1 coefficient and K1 time period controls of sets 1 to 4, and any other value
 * shows them. A null value is only logged, and the controls stay as they were.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.OrionSGMBL
{
    /// <summary>
    /// Widget Mediator for Calibration Type
    /// </summary>
    public class CalibrationTypeMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationTypeMediator" /> class.
        /// </summary>
        /// <param name="name">Device Dialog Name</param>
        /// <param name="dataConfiguration">Reference of Widget Controller</param>
        /// <param name="widgetDefinition">Device Widget path</param>
        /// <param name="logger">ILogger reference</param>
        public CalibrationTypeMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger) :
            base(name, dataConfiguration, widgetDefinition, logger)
        {
            // The read callback logs through _Log when the calibration type comes back without a
            // value.
            _Log = logger;
        }

        /// <summary>
        /// This method is the key method which will be called
        /// when Widget created.  All initialization and item preparation
        /// should be done here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The read is asynchronous, so Initialize returns before any visibility changes. The
            // delegate runs later, when the widget or device may already be gone, and the checks
            // inside it guard against that.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("CalibrationType"));
            this._DeviceWidget.AsyncIO.ReadAsync(new OperationContext(), items, delegate(ReadResponse readResponse)
            {
                if ((null == this._DeviceWidget) || (null == this._DeviceWidget.Device) || (null == readResponse))
                {
                    return;
                }

                if (readResponse.ResultCollection["CalibrationType"].Value != null)
                {
                    // For example, a value of 2 calls EnableDisableItems(false) and hides the
                    // twelve controls, while 0 or 1 calls it with true and shows them.
                    if (Convert.ToInt16(readResponse.ResultCollection["CalibrationType"].Value) == 2)
                        EnableDisableItems(false);
                    else
                        EnableDisableItems(true);
                }
                else
                {
                    this._Log.Error("CalibrationTypeMediator :: Failed to get Calibration Type Value");
                }
            });
        }

        /// <summary>
        /// Show or Hide the items based on the Calibration Type
        /// </summary>
        private void EnableDisableItems(bool condition)
        {
            // Of these 28 names, only the twelve matched by the test below ever change; the others
            // are walked over without effect.
            string[] items = new string[] { "GasLowLimitSet1", "GasMediumLimitSet1", "GasHighLimitSet1", "Gas_K0Set1", "Gas_K1Set1", "Gas_K2Set1",
                                                 "Gas_K0Set2", "Gas_K1Set2", "Gas_K2Set2", "Gas_K0Set3", "Gas_K1Set3", "Gas_K2Set3", "Gas_K0Set4",
                                                 "Gas_K1Set4", "Gas_K2Set4", "GasLowLimitSet2", "GasMediumLimitSet2", "GasHighLimitSet2",
                                                 "GasLowLimitSet3", "GasMediumLimitSet3", "GasHighLimitSet3", "GasLowLimitSet4",
                                                 "GasMediumLimitSet4", "GasHighLimitSet4", "TimePeriodGasK1CalibrationSet1", "TimePeriodGasK1CalibrationSet2",
                                                 "TimePeriodGasK1CalibrationSet3", "TimePeriodGasK1CalibrationSet4" };

            foreach (string myItem in items)
            {
                // Returning here stops the whole loop, so later names are not processed.
                if (null == this._DeviceWidget || null == myItem)
                    return;

                // Names with no control on this widget are skipped.
                if (this._DeviceWidget.GetControl(myItem) != null)
                {
                    TextControl control = this._DeviceWidget.GetControl(myItem) as TextControl;
                    // The low and high limits and the K0 and K2 coefficients keep their visibility
                    // whatever the calibration type.
                    if (myItem == "Gas_K1Set1" || myItem == "Gas_K1Set2" || myItem == "Gas_K1Set3" || myItem == "Gas_K1Set4" ||
                        myItem == "GasMediumLimitSet1" || myItem == "GasMediumLimitSet2" || myItem == "GasMediumLimitSet3" || myItem == "GasMediumLimitSet4" ||
                        myItem == "TimePeriodGasK1CalibrationSet1" || myItem == "TimePeriodGasK1CalibrationSet2" || myItem == "TimePeriodGasK1CalibrationSet3" || myItem == "TimePeriodGasK1CalibrationSet4")
                    {
                        control.Visible = condition;
                    }
                }
            }
        }
    }
}
