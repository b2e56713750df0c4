/*
 * Shows or hides sensor-dependent controls on a density calibration widget according to the device
 * item SensorTypeCode. Whenever a device value changes or a data item is added, CheckForSensorType
 * reads SensorTypeCode asynchronously and passes the outcome to ShoworThirdFourthButton. On the
 * widget named DiagnosticVariablesTrendWidget that toggles the MeterTemp control; on any other
 * widget it toggles ThirdFourthLayout. The caller name is passed through only so the log messages
 * say which event started the read.
 */
using Client = SOLRELIO.Client;
using Common = SOLRELIO.Common;
using Data = SOLRELIO.Data;
using DeviceUI = SOLRELIO.DeviceUI;
using UI = SOLRELIO.UI;
using Util = SOLRELIO.Util;
using System.Diagnostics.CodeAnalysis;
using SOLRELIO.DeviceUI.Mediators;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Global Mediator for the Density Calibration Wizard edit control
    /// </summary>
    internal class DensityCalibrationMediator : WidgetMediatorBase
    {
        #region Constructors

        public DensityCalibrationMediator(string name, UI.IWidgetController dataConfiguration, Common.WidgetDefinition widgetDefinition,
                                      Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }
        #endregion Constructors

        #region Methods
        
        /// <summary>
        /// Device data item valued changed event.
        /// </summary>

        public override void DeviceValueChanged(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Each device change, whatever item changed, re-reads the sensor type.
            CheckForSensorType("DeviceValueChanged");
        }

        /// <summary>
        ///  Data item added event.
        /// </summary>

        public override void DataItemAdded(object sender, Client.DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            // Added items trigger the same check, so the controls are set as soon as items arrive.
            CheckForSensorType("DataItemAdded");
        }

        /// <summary>
        /// Read the sensor type code and show or hide controls accordingly
        /// </summary>
        private void CheckForSensorType(string caller)
        {
            // Logs with the caller's name and returns when there is no widget or device.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("DensityCalibrationMediator :: " + caller + " : Verification value is NULL");
                return;
            }
            Data.ItemCollection itemCol = new Data.ItemCollection();
            itemCol.Add(new Data.Item("SensorTypeCode"));

            _DeviceWidget.AsyncIO.ReadAsync(new Common.OperationContext { Priority = Common.OperationPriority.Normal, SessionID = _DeviceWidget.SessionID },
            itemCol,
            (Client.ReadResponse readResponse) =>
            {
                // A null or empty response is ignored without a log; the read status is not
                // examined here.
                if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection.Count > 0)
                {
                    if (!readResponse.ResultCollection.Contains("SensorTypeCode") || readResponse.ResultCollection["SensorTypeCode"].Value == null)
                    {
                        _Log.Error("DensityCalibrationMediator :: " + caller + " : resultCol is Null");
                        return;
                    }

                    int sensorType;
                    // The value is parsed from its string form. If parsing fails, sensorType stays
                    // 0 and takes the same path as code 0.
                    int.TryParse((readResponse.ResultCollection["SensorTypeCode"].Value).ToString(), out sensorType);
                    // Code 0 hides the controls and code 1 shows them; any other code leaves their
                    // visibility as it was.
                    switch (sensorType)
                    {
                        case 0:
                            ShoworThirdFourthButton(false);
                            break;
                        case 1:
                            ShoworThirdFourthButton(true);
                            break;

                        default:
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Show or hide the meter temperature or third/fourth point controls based on sensor type
        /// </summary>
        private void ShoworThirdFourthButton(bool condition)
        {
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                _Log.Error("DensityCalibrationMediator :: ShoworThirdFourthButton : Verification value is NULL");
                return;
            }
            // The widget's name decides which control is toggled.
            if (_DeviceWidget.Name == "DiagnosticVariablesTrendWidget")
            {                
                UI.IControl MeterTemp = _DeviceWidget.GetControl("MeterTemp");
                // A missing MeterTemp is logged, while a missing ThirdFourthLayout below is
                // skipped without a log.
                if (MeterTemp == null)
                {
                    _Log.Error("DensityCalibrationMediator :: ShoworThirdFourthButton : MeterTemp value is NULL");
                    return;
                }
                if (MeterTemp != null)
                {
                    MeterTemp.Visible = condition;
                }
            }
            else
            {
                UI.IControl thirdFourthLayout = _DeviceWidget.GetControl("ThirdFourthLayout");

                if (thirdFourthLayout != null)
                {
                    thirdFourthLayout.Visible = condition;
                }
            }
        }
        #endregion Methods
    }
}
