/*
 * Contract for reading data items over Modbus, singly or in batches, with GetReadCommandParameters
 * and SetReadResult converting to and from Modbus-specific collections.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.Modbus
{
    public interface IReadCommand
    {
        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// The batch form reports values and diagnostics as collections, alongside one overall
        /// StatusCode.
        /// </summary>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection);

        ModbusItemCollection GetReadCommandParameters(ItemCollection itemsToRead);

        void SetReadResult(ModbusItemValueResultCollection modbusResultcollection, DiagnosticInfoCollection readDiagInfoCollection);
    }
}
