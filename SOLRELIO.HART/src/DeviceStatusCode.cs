using SOLRELIO.DA;

namespace SOLRELIO.HART
{
    /// <summary>
    /// Mappings for the device status codes returned by hart commands.
    /// </summary>
    class DeviceStatusCode
    {
        /// <summary>
        /// Bit masks for the device status byte; several bits can be set at once, so test each with
        /// a bitwise AND.
        /// </summary>
        public static readonly byte DEVICE_MALFUNCTION = 0x80;
        public static readonly byte CONFIG_CHANGED = 0x40;
        public static readonly byte COLD_START = 0x20;
        public static readonly byte MORE_STATUS = 0x10;
        public static readonly byte PV_AO_FIXED = 0x08;
        public static readonly byte PV_AO_SATURATED = 0x04;
        public static readonly byte NPV_OOL = 0x02;
        public static readonly byte PV_OOL = 0x01;
    }
}
