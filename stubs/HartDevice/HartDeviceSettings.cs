// Stands in for the settings of a HART field device (the device itself is not part of the project):
// its identity as command 0 reports it, its polling address, the command layouts it implements and
// the first values of its variables.
using System.Collections.Generic;

namespace StandIns.Hart
{
    /// <summary>
    /// Settings of the HART device stand-in. CommandConfigPath names the HART command configuration
    /// XML (commandSection) the device reads to know each command's request and reply layout.
    /// IndexedBy names, for a variable that has one value per index, the variables that select the
    /// slot: taken from the request when the request carries them, else from the device's store
    /// (e.g. "AlarmSeverityCode" indexed by "AlarmIndexCode").
    /// </summary>
    public sealed class HartDeviceSettings
    {
        public byte PollingAddress { get; set; } = 0;

        public byte ManufacturerId { get; set; } = 0x26;

        public byte DeviceType { get; set; } = 0x01;

        public int DeviceId { get; set; } = 0x000001;

        public byte UniversalRevision { get; set; } = 5;

        public byte DeviceRevision { get; set; } = 1;

        public byte SoftwareRevision { get; set; } = 1;

        public byte HardwareRevision { get; set; } = 1;

        public byte MinimumPreambles { get; set; } = 5;

        public byte ReplyPreambles { get; set; } = 5;

        public string CommandConfigPath { get; set; }

        public Dictionary<string, string[]> IndexedBy { get; } = new Dictionary<string, string[]>();

        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
    }
}
