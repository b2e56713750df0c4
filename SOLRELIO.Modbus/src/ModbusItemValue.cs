namespace SOLRELIO.Modbus
{
    /// <summary>
    /// A Modbus item with the host value to write to it.
    /// </summary>
    public class ModbusItemValue : ModbusItem
    {
        public ModbusItemValue(ModbusCommandDefinition tag)
            : base(tag)
        {
        }

        public ModbusItemValue(ModbusCommandDefinition tag, object value)
            : base(tag)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
