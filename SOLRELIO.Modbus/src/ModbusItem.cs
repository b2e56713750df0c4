namespace SOLRELIO.Modbus
{
    /// <summary>
    /// One register run or bit of the device, described by its configured definition (address,
    /// length, table and converters).
    /// </summary>
    public class ModbusItem
    {
        public ModbusItem(ModbusCommandDefinition tag)
        {
            Tag = tag;
        }

        public ModbusCommandDefinition Tag { get; set; }
    }
}
