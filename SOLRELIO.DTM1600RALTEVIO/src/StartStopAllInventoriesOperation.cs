/*
 * Starts or stops one of inventories 1 to 7 on the device, chosen by the name of the operation
 * definition that invoked it. The name is mapped to a StartStopInventoryN item and a boolean. That
 * single value is written to the device at priority 1, and the write's status code becomes the
 * result.
 */
using SOLRELIO.DeviceUI;
using SOLRELIO.UI;
using NLog;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System.Windows;
using SOLRELIO.DTM;
using System.Windows.Interop;
using SOLRELIO.Data;


namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class StartStopAllInventoriesOperation : OperationBase
    {

        public StartStopAllInventoriesOperation(UI.IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Returns false for a missing operation definition, an unrecognized name, a null Device,
        /// or an error status from the write.
        /// </summary>
        public bool Execute()
        {
            bool status = false;

            // Without a definition there is no name to map, so nothing is written.
            if (OperationDefinition == null)
            {
                return status;
            }

            // Each Start name adds true and each Stop name adds false for the matching item. For
            // example, StopInventory3Operation yields StartStopInventory3 = false. Names are
            // compared exactly, including case, and at most one item is ever added.
            ItemValueCollection itmcol = new ItemValueCollection();
            if (OperationDefinition.Name == "StartInventory1Operation")
            { itmcol.Add(new ItemValue("StartStopInventory1", true)); }
            else if (OperationDefinition.Name == "StopInventory1Operation")
            { itmcol.Add(new ItemValue("StartStopInventory1", false)); }
            else if (OperationDefinition.Name == "StartInventory2Operation")
            { itmcol.Add(new ItemValue("StartStopInventory2", true)); }
            else if (OperationDefinition.Name == "StopInventory2Operation")
            { itmcol.Add(new ItemValue("StartStopInventory2", false)); }
            else if (OperationDefinition.Name == "StartInventory3Operation")
            { itmcol.Add(new ItemValue("StartStopInventory3", true)); }
            else if (OperationDefinition.Name == "StopInventory3Operation")
            { itmcol.Add(new ItemValue("StartStopInventory3", false)); }
            else if (OperationDefinition.Name == "StartInventory4Operation")
            { itmcol.Add(new ItemValue("StartStopInventory4", true)); }
            else if (OperationDefinition.Name == "StopInventory4Operation")
            { itmcol.Add(new ItemValue("StartStopInventory4", false)); }
            else if (OperationDefinition.Name == "StartInventory5Operation")
            { itmcol.Add(new ItemValue("StartStopInventory5", true)); }
            else if (OperationDefinition.Name == "StopInventory5Operation")
            { itmcol.Add(new ItemValue("StartStopInventory5", false)); }
            else if (OperationDefinition.Name == "StartInventory6Operation")
            { itmcol.Add(new ItemValue("StartStopInventory6", true)); }
            else if (OperationDefinition.Name == "StopInventory6Operation")
            { itmcol.Add(new ItemValue("StartStopInventory6", false)); }
            else if (OperationDefinition.Name == "StartInventory7Operation")
            { itmcol.Add(new ItemValue("StartStopInventory7", true)); }
            else if (OperationDefinition.Name == "StopInventory7Operation")
            { itmcol.Add(new ItemValue("StartStopInventory7", false)); }
            else
            {
                // An unrecognized name returns false before Device is checked, so nothing is
                // logged for it.
                return status;
            }


            // The device check follows the name mapping, so a null Device is logged only for
            // recognized names.
            if (Device == null)
            {
                _Log.Error("StartStopAllInventoriesOperation :: Execute : Device is Null");
                return false;
            }

            // The single item is written at priority 1. Status is true only when the write's
            // status code is not an error.
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            status = !StatusCode.IsError(Device.Write(new OperationContext { Priority = 1 }, itmcol, out results, out diagnostics));

            return status;

        }





    }

}
