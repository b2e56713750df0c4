// Stands in for the identity settings and table sizes of an EtherNet/IP (CIP) device (the device itself
// is not part of the project).
namespace StandIns.Cip
{
    /// <summary>
    /// Values of the identity object (class 0x01, instance 1, attributes 1-7) and the sizes of the
    /// Modbus object's tables (class 0x44); an address at or past a size is out of range.
    /// </summary>
    public sealed class CipDeviceSettings
    {
        public ushort VendorId { get; set; }

        public ushort DeviceType { get; set; }

        public ushort ProductCode { get; set; }

        public byte MajorRevision { get; set; }

        public byte MinorRevision { get; set; }

        public ushort Status { get; set; }

        public uint SerialNumber { get; set; }

        public string ProductName { get; set; } = string.Empty;

        public int CoilCount { get; set; } = 10000;

        public int DiscreteInputCount { get; set; } = 10000;

        public int HoldingRegisterCount { get; set; } = 10000;

        public int InputRegisterCount { get; set; } = 10000;
    }
}
