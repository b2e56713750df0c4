/*
 * Shows or hides the case temperature control according to the sensor type the device reports.
 * Each device value change starts an asynchronous read of the sensor type code. The read callback
 * parses that code and calls ShowHideControl, which hides the control for a density sensor and
 * shows it for a Coriolis sensor. Any other sensor type leaves visibility unchanged.
 */
using System;
using System.Linq;
using System.Windows;

using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Controls;

using SOLRELIO.DeviceUI.Mediators;

using SOLRELIO.DTM5700DTM.Enums;


namespace SOLRELIO.DTM5700BL
{
    internal class DiagnosticMediator : SOLRELIO.DeviceUI.Mediators.WidgetMediatorBase
    {
        public DiagnosticMediator(string name, IWidgetController dataConfiguration, SOLRELIO.Common.WidgetDefinition widgetDefinition, SOLRELIO.Util.ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
            _Log = logger;
        }


        public override void DeviceValueChanged(object sender, SOLRELIO.Client.DataItemEventArgs eventArgs)
        {
            // Without a widget and device there is nothing to read from, so the handler logs and
            // stops before it builds a request.
            if (_DeviceWidget == null
                || _DeviceWidget.Device == null)
            {
                _Log.Error("DiagnosticMediator :: DeviceValueChanged : Verification value is NULL");
                return;
            }

            // The read runs whichever item changed, since eventArgs is not inspected, and it
            // requests only the sensor type code.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item(Commands.SensorTypeProps.SensorTypeCode));

            _DeviceWidget.AsyncIO.ReadAsync(new OperationContext() { Priority = 0, SessionID = _DeviceWidget.SessionID }, itemCollection,
               delegate (SOLRELIO.Client.ReadResponse readResponse)
               {
                   // The callback runs when the read completes, and a missing or empty result is
                   // ignored without logging.
                   if (readResponse != null
                   && readResponse.ResultCollection != null
                   && readResponse.ResultCollection.Count > 0)
                   {
                       if (!readResponse.ResultCollection.Contains(Commands.SensorTypeProps.SensorTypeCode)
                           || readResponse.ResultCollection[Commands.SensorTypeProps.SensorTypeCode].Value == null)
                       {
                           _Log.Error("DensityCalibrationMediator :: DeviceValueChanged : resultCol is Null");
                           return;
                       }

                       int sensorType;
                       // The TryParse result is not checked, so text that fails to parse leaves
                       // sensorType at 0. That value then matches a case only if a sensor type
                       // member equals 0.
                       Int32.TryParse(readResponse.ResultCollection[Commands.SensorTypeProps.SensorTypeCode].Value.ToString(), out sensorType);

                       // Sensor types other than density and Coriolis pass through the switch with
                       // no visibility change.
                       switch (sensorType)
                       {
                           case (int)Commands.SensorTypeProps.SensorType.Density:
                               ShowHideControl(false);
                               break;

                           case (int)Commands.SensorTypeProps.SensorType.Coriolis:
                               ShowHideControl(true);
                               break;
                       }
                   }
               });
        }

        private void ShowHideControl(bool condition)
        {
            // The widget is rechecked here because this method reads it itself instead of relying
            // on the caller's check.
            if (_DeviceWidget == null
               || _DeviceWidget.Device == null)
            {
                _Log.Error("DiagnosticMediator :: ShowHideControl : Verification value is NULL");
                return;
            }

            // The control is looked up by name on each call, and if the layout lacks it the error
            // is logged and nothing changes.
            IControl control= _DeviceWidget.GetControl("CaseTempValue");
            if (control != null)
            {
                control.Visible = condition;
            }
            else
            {
                _Log.Error("DiagnosticMediator :: ShowHideControl : CaseTempValue value is NULL");
            }
        }

        public override void AfterSubscribe(object sender, SOLRELIO.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }
    }
}
