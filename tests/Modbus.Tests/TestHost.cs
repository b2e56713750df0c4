using System.IO;
using Shared.Tests;

namespace Modbus.Tests
{
    /// <summary>
    /// The hosting application of the Modbus driver tests: the part's registry (channel types and the
    /// test device).
    /// </summary>
    internal sealed class TestHost : DriverTestHost
    {
        public static readonly string ConfigFolder = Path.Combine(BinFolder, "config", "Modbus");

        public TestHost()
            : base("Modbus.Tests", Path.Combine("config", "Modbus", "ModbusRegistry.xml"))
        {
        }
    }
}
