// Stands in for the settings of a Modbus TCP slave device (the device itself is not part of the project).
namespace StandIns.Modbus
{
    /// <summary>
    /// Settings of the Modbus TCP slave stand-in. Port 0 lets the system pick a free port, which
    /// the slave then exposes in ModbusTcpSlave.Port. The counts size the four tables; an address
    /// at or past a count is out of range (Modbus exception 2).
    /// </summary>
    public sealed class ModbusTcpSlaveSettings
    {
        public int Port { get; set; } = 0;

        public int CoilCount { get; set; } = 10000;

        public int DiscreteInputCount { get; set; } = 10000;

        public int HoldingRegisterCount { get; set; } = 10000;

        public int InputRegisterCount { get; set; } = 10000;
    }
}
