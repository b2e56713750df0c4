using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Contains the Operation Related Code to Characterize 5700 device
    /// </summary>
    internal class StartStopAllTotalizerOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public StartStopAllTotalizerOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml StartStopAllTotalizerOperation contains the logic to execute what is to be performed when user performs StartStopAllTotalizerOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            bool result = false;
            // The operation name selects both the totalizer and the action, so without a
            // definition there is nothing to do; false is returned and nothing is logged.
            if (OperationDefinition == null)
            {
                return result;
            }
            var requestObjects = new ItemValueCollection();
            // Names are compared exactly and case-sensitively, so they must match the operation
            // definition names character for character. Each match adds exactly one item. Start
            // and Stop use separate items per totalizer, not one item that is toggled.
            if (OperationDefinition.Name == "StartTotalizer1Operation")
            {
                // Start Totalizer 1
                requestObjects.Add(new ItemValue("Totalizer1Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer1Operation")
            {
                // Stop Totalizer 1
                requestObjects.Add(new ItemValue("Totalizer1Stop", true));
            }
            else if (OperationDefinition.Name == "StartTotalizer2Operation")
            {
                // Start Totalizer 2
                requestObjects.Add(new ItemValue("Totalizer2Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer2Operation")
            {
                // Stop Totalizer 2
                requestObjects.Add(new ItemValue("Totalizer2Stop", true));
            }
            else if (OperationDefinition.Name == "StartTotalizer3Operation")
            {
                // Start Totalizer 3
                requestObjects.Add(new ItemValue("Totalizer3Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer3Operation")
            {
                // Stop Totalizer 3
                requestObjects.Add(new ItemValue("Totalizer3Stop", true));
            }
            else if (OperationDefinition.Name == "StartTotalizer4Operation")
            {
                // Start Totalizer 4
                requestObjects.Add(new ItemValue("Totalizer4Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer4Operation")
            {
                // Stop Totalizer 4
                requestObjects.Add(new ItemValue("Totalizer4Stop", true));
            }
            else if (OperationDefinition.Name == "StartTotalizer5Operation")
            {
                // Start Totalizer 5
                requestObjects.Add(new ItemValue("Totalizer5Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer5Operation")
            {
                // Stop Totalizer 5
                requestObjects.Add(new ItemValue("Totalizer5Stop", true));
            }
            else if (OperationDefinition.Name == "StartTotalizer6Operation")
            {
                // Start Totalizer 6
                requestObjects.Add(new ItemValue("Totalizer6Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer6Operation")
            {
                // Stop Totalizer 6
                requestObjects.Add(new ItemValue("Totalizer6Stop", true));
            }
            else if (OperationDefinition.Name == "StartTotalizer7Operation")
            {
                // Start Totalizer 7
                requestObjects.Add(new ItemValue("Totalizer7Start", true));
            }
            else if (OperationDefinition.Name == "StopTotalizer7Operation")
            {
                // Stop Totalizer 7
                requestObjects.Add(new ItemValue("Totalizer7Stop", true));
            }
            else
            {
                // An unrecognized name returns false before the device is checked, so nothing is
                // logged or written.
                return result;
            }
            // Checked only after a name has matched. This operation shows no confirmation dialog,
            // so a matched name is written at once.
            if (Device == null)
            {
                _Log.Error("StartStopAllTotalizerOperation :: Execute : Device is Null");
                return false;
            }
            // The single start or stop item is written at high priority. Success requires a
            // write status code that is not an error.
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            result = !StatusCode.IsError(Device.Write(new OperationContext() { Priority = OperationPriority.High }, requestObjects, out results, out diagnostics));
            return result;
        }
    }
}
