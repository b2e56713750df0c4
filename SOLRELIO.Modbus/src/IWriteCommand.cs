/*
 * Contract for writing item values over Modbus, singly or in batches, returning a StatusCode with
 * per-item results and diagnostics through out parameters.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Modbus
{
    public interface IWriteCommand
    {
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo);

        StatusCode Write(OperationContext context, ItemValueCollection itemToWrite, out ItemResultCollection result, out DiagnosticInfoCollection diagnosticInfo);

        /// <summary>
        /// Maps generic item values to their Modbus-specific form.
        /// </summary>
        ModbusItemValueCollection GetParameters(ItemValueCollection itemsToWrite);
    }
}
