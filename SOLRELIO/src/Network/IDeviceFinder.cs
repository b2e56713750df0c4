using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Scans a connection for devices: Initialize takes the connection properties (e.g. the
    /// ADDRESS_SET to scan), Find runs the scan, and the devices found so far, the device being
    /// polled and the time remaining can be asked while it runs.
    /// </summary>
    public interface IDeviceFinder
    {
        NamedProperties ConnectionProperties { get; set; }

        void Initialize(NamedProperties connectionProperties);

        void Find();

        bool IsInProgress();

        void Stop();

        int GetTimeRemaining();

        string GetCurrentPollDevice();

        DeviceIdentifierList GetDeviceList();

        DiagnosticInfoCollection GetErrors();
    }
}
