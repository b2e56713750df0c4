/*
 * Starts or stops one of totalizers 1 to 7 on the device, selected by the invoking operation
 * definition's name. The name is turned into one StartStopTotalizerN item with true for Start or
 * false for Stop. It is written at priority 1, and success depends only on whether the returned
 * status code is an error.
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
    internal class StartStopAllTotalizerOperation : OperationBase
    {

        public StartStopAllTotalizerOperation(UI.IWidgetController deviceDataConfiguration, Logger logger)
            : base(deviceDataConfiguration, logger)
        {

        }

        /// <summary>
        /// Returns false when the definition is missing, the name matches none of the fourteen
        /// cases, Device is null, or the write's status code is an error.
        /// </summary>
        public bool Execute()
        {
            bool status = false;

            // With no definition there is no name to map, so the method returns before building
            // anything.
            if (OperationDefinition == null)
            {
                return status;
            }

            // Exact string comparison picks the item and value. For example,
            // StartTotalizer5Operation becomes StartStopTotalizer5 = true, and
            // StopTotalizer5Operation becomes the same item with false. Only one item is ever
            // added.
            ItemValueCollection itmcol = new ItemValueCollection();
            if (OperationDefinition.Name == "StartTotalizer1Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer1", true)); }
            else if (OperationDefinition.Name == "StopTotalizer1Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer1", false)); }
            else if (OperationDefinition.Name == "StartTotalizer2Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer2", true)); }
            else if (OperationDefinition.Name == "StopTotalizer2Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer2", false)); }
            else if (OperationDefinition.Name == "StartTotalizer3Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer3", true)); }
            else if (OperationDefinition.Name == "StopTotalizer3Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer3", false)); }
            else if (OperationDefinition.Name == "StartTotalizer4Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer4", true)); }
            else if (OperationDefinition.Name == "StopTotalizer4Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer4", false)); }
            else if (OperationDefinition.Name == "StartTotalizer5Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer5", true)); }
            else if (OperationDefinition.Name == "StopTotalizer5Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer5", false)); }
            else if (OperationDefinition.Name == "StartTotalizer6Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer6", true)); }
            else if (OperationDefinition.Name == "StopTotalizer6Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer6", false)); }
            else if (OperationDefinition.Name == "StartTotalizer7Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer7", true)); }
            else if (OperationDefinition.Name == "StopTotalizer7Operation")
            { itmcol.Add(new ItemValue("StartStopTotalizer7", false)); }
            else
            {
                // Unknown names fall through to here and return false silently, before Device is
                // checked.
                return status;
            }


            // This is reached only after a valid name has been mapped, so the error log marks a
            // real write attempt that could not be made.
            if (Device == null)
            {
                _Log.Error("StartStopAllTotalizerOperation :: Execute : Device is Null");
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
