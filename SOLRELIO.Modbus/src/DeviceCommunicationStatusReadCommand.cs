using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Data;
using System.Net.Sockets;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// This is not exactly a Modbus read command, we are overriding the Read method
    /// and returning the actual state of device
    /// </summary>
    public class DeviceCommunicationStatusReadCommand : ReadCommand
    {

        public DeviceCommunicationStatusReadCommand(IModbusDataSource dataSource, ILogger logger)
            : base(dataSource, logger)
        {

        }
        /// <summary>       
        /// Returns the current communication status of the device
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out SOLRELIO.Data.ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            ItemValueResult result = new ItemValueResult();
            result.Name = "DeviceCommunicationStatus";
            // The value comes from the data source's own status, not from a register read, so
            // nothing goes out over the bus here.
            result.Value = _DataSource.GetCommunicationStatus();
            // The status is always Good, even when the device is unreachable; the reported value
            // carries the state.
            result.StatusCode = StatusCode.Good;
            values.Add(result);
            return StatusCode.Good;
        }
    }   
}
