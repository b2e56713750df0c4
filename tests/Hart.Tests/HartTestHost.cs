using System.IO;
using Shared.Tests;

namespace Hart.Tests
{
    /// <summary>
    /// The hosting application of the HART driver tests: the HART part's channel entries plus the
    /// test's device definition.
    /// </summary>
    internal sealed class HartTestHost : DriverTestHost
    {
        public static readonly string CommandConfigPath = Path.Combine(BinFolder, "config", "HART", "HartCommands.xml");

        public HartTestHost()
            : base("Hart.Tests", Path.Combine("config", "HART", "HartRegistry.xml"), "HartTestRegistry.xml")
        {
        }
    }
}
