using System.IO;
using Shared.Tests;

namespace EthernetIP.Tests
{
    /// <summary>
    /// The hosting application of the EtherNet/IP driver tests: the part's channel entry.
    /// </summary>
    internal sealed class EthernetIPTestHost : DriverTestHost
    {
        public static readonly string CommandConfigPath = Path.Combine(BinFolder, "config", "EthernetIP", "EthernetIPCommands.xml");

        public EthernetIPTestHost()
            : base("EthernetIP.Tests", Path.Combine("config", "EthernetIP", "EthernetIPRegistry.xml"))
        {
        }
    }
}
