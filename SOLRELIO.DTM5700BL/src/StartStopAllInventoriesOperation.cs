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
    internal class StartStopAllInventoriesOperation : OperationBase
    {
        /// <summary>
        /// DeviceDataConfiguration contains DTM CommDTM , Parent Window, ResourceProvider etc properties
        /// </summary>
        /// <param name="deviceDataConfiguration">DeviceDataConfiguration</param>
        /// <param name="logger">Logger to Log the messages to Log Files</param>
        public StartStopAllInventoriesOperation(IWidgetController deviceDataConfiguration, ILogger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Mapped with DTM.xml StartStopAllInventoriesOperation contains the logic to execute what is to be performed when user performs StartStopAllInventoriesOperation.
        /// </summary>
        /// <returns>True/False</returns>
        public bool Execute()
        {
            bool result = false;
            // The operation name selects both the inventory and the action, so without a
            // definition there is nothing to do; false is returned and nothing is logged.
            if (OperationDefinition == null)
            {
                return result;
            }
            var requestObjects = new ItemValueCollection();
            // Names are compared exactly and case-sensitively, so they must match the operation
            // definition names character for character. Each match adds exactly one item. Start
            // and Stop use separate items per inventory, not one item that is toggled.
            if (OperationDefinition.Name == "StartInventory1Operation")
            {
                // Start Inventory 1
                requestObjects.Add(new ItemValue("Inventory1Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory1Operation")
            {
                // Stop Inventory 1
                requestObjects.Add(new ItemValue("Inventory1Stop", true));
            }
            else if (OperationDefinition.Name == "StartInventory2Operation")
            {
                // Start Inventory 2
                requestObjects.Add(new ItemValue("Inventory2Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory2Operation")
            {
                // Stop Inventory 2
                requestObjects.Add(new ItemValue("Inventory2Stop", true));
            }
            else if (OperationDefinition.Name == "StartInventory3Operation")
            {
                // Start Inventory 3
                requestObjects.Add(new ItemValue("Inventory3Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory3Operation")
            {
                // Stop Inventory 3
                requestObjects.Add(new ItemValue("Inventory3Stop", true));
            }
            else if (OperationDefinition.Name == "StartInventory4Operation")
            {
                // Start Inventory 4
                requestObjects.Add(new ItemValue("Inventory4Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory4Operation")
            {
                // Stop Inventory 4
                requestObjects.Add(new ItemValue("Inventory4Stop", true));
            }
            else if (OperationDefinition.Name == "StartInventory5Operation")
            {
                // Start Inventory 5
                requestObjects.Add(new ItemValue("Inventory5Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory5Operation")
            {
                // Stop Inventory 5
                requestObjects.Add(new ItemValue("Inventory5Stop", true));
            }
            else if (OperationDefinition.Name == "StartInventory6Operation")
            {
                // Start Inventory 6
                requestObjects.Add(new ItemValue("Inventory6Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory6Operation")
            {
                // Stop Inventory 6
                requestObjects.Add(new ItemValue("Inventory6Stop", true));
            }
            else if (OperationDefinition.Name == "StartInventory7Operation")
            {
                // Start Inventory 7
                requestObjects.Add(new ItemValue("Inventory7Start", true));
            }
            else if (OperationDefinition.Name == "StopInventory7Operation")
            {
                // Stop Inventory 7
                requestObjects.Add(new ItemValue("Inventory7Stop", true));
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
                _Log.Error("StartStopAllInventoriesOperation :: Execute : Device is Null");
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
