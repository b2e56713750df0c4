using SOLRELIO.Common;

namespace SOLRELIO.Modbus
{
    /// <summary>
    /// The value read for a Modbus item: the raw bytes from the device until a converter replaces
    /// them with the host value. The status stays Good unless the read of its frame fails.
    /// </summary>
    public class ModbusItemValueResult : ModbusItemValue
    {
        public ModbusItemValueResult()
            : this(null)
        {
        }

        public ModbusItemValueResult(ModbusCommandDefinition tag)
            : base(tag)
        {
            StatusCode = StatusCode.Good;
        }

        public StatusCode StatusCode { get; set; }
    }
}
