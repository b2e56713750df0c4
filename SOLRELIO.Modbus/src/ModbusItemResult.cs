using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// The outcome of writing a Modbus item, with the request and response frames exchanged.
    /// </summary>
    public class ModbusItemResult : ModbusItem
    {
        public ModbusItemResult(ModbusCommandDefinition tag, StatusCode statusCode)
            : base(tag)
        {
            StatusCode = statusCode;
        }

        public StatusCode StatusCode { get; set; }

        public ModbusFrame RequestFrame { get; set; }

        public ModbusFrame ResponseFrame { get; set; }
    }
}
